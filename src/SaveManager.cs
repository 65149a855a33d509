/*
 * Encodes result textures as PNG and writes them to one of two places. In GP mode they go to a
 * fixed images folder, and each file name is registered as a result parameter in the first
 * communication module. Otherwise they go to a session folder under the user's documents. Awake
 * picks the mode once, from whether a lock file exists beside the application's data folder.
 * SaveImageResults clones the configured objects into their rendering canvases and hides the
 * listed elements. It then waits two end-of-frame points before extracting, post-processing and
 * saving each texture, and finally restores what it hid and runs the callback. Start adds the
 * module that GP-mode saves reach at index 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using LorreNix;
using LorreNix.PlatformPackage;

/// <summary>
///     Manages all save operations of exercices.
/// </summary>
public class SaveManager : Singleton<SaveManager>
{
    /// <summary>
    /// Prefixes every file name and names the client folder; with underscores turned into spaces it
    /// also becomes the communication module's name.
    /// </summary>
    [Header("General informations")] [SerializeField]
    private string _exerciceName = "Motor Control Test";

    [Header("Tabular")]
    [SerializeField]
    [Tooltip("The informations to render the tabular.")]
    private ImageRenderInfo _tabularRenderInfo;

    [Header("Graph")]
    [SerializeField]
    [Tooltip("The informations to render the graphs.")]
    private ImageRenderInfo _graphRenderInfo;

    [Header("Elements to hide")] [SerializeField]
    private List<GameObject> _elementsToHide = new List<GameObject>();

    /// <summary>
    /// Includes the current user name; the trailing slash lets file names be appended directly.
    /// </summary>
    private readonly string GP_Images_Path = $"C:/Users/{Environment.UserName}/AppData/LocalLow/Solvira/GPData/Images/";

    [Header("Communication Manager Handler - Output")]
    public CommunicationManagerHandler communicationManagerOutput;

    public static SaveManager instance;

    /// <summary>
    /// Set once in Awake; it chooses between the two save paths for every later call.
    /// </summary>
    private bool _usingGP = false;

    /// <summary>
    /// Documents path plus exercise name, ending in a slash; each session gets its own subfolder
    /// beneath it.
    /// </summary>
    private string userSavesDirectory;

    protected override void Awake()
    {
        this._usingGP = File.Exists(UnityEngine.Application.dataPath + "/../gp.lock");
        this.userSavesDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + "/Solvira/Images " + this._exerciceName + "/";
    }

	private void Start()
    {
        // GP-mode saves add their result parameters to this module through index 0 of the
        // handler's module list.
        CommunicationModule communicationModule = new CommunicationModule(this._exerciceName.Replace("_", " "), null);
        this.communicationManagerOutput.AddCommunicationModule(communicationModule);
    }

    /// <summary>
    /// For example, exercise "Motor Control Test", prefix "_X_" and name "Graph" give "Motor
    /// Control Test_X_Graph.png". The name has no folder, so the same string is stored as the
    /// result value.
    /// </summary>
    public string GetImageNameForGP(string imagePrefix, string nameEnglish)
    {
        return this._exerciceName + imagePrefix + nameEnglish + ".png";
    }

    public void SaveTextureAsPNGResults(Texture2D texture, string imagePrefix, string nameEnglish, string nameFrench, string dateString)
    {
        if(texture == null)
        {
            throw new ArgumentNullException("texture", "texture was expected to be non-null.");
        }
        // Encodes to PNG bytes and hands them to the byte overload, dropping the name or path that
        // overload returns.
        this.SaveTextureAsPNGResults(texture.EncodeToPNG(), imagePrefix, nameEnglish, nameFrench, dateString);
    }

    public string SaveTextureAsPNGResults(byte[] textureBytes, string imagePrefix, string nameEnglish, string nameFrench, string dateString)
    {
        // An empty array is rejected before any folder is created or file written.
        if(textureBytes.Length == 0)
        {
            throw new ArgumentException("textureBytes was expected to be an array of bytes with at least one value.", "textureBytes");
        }

        // GP mode returns only the file name, while client mode returns the full path.
        if(this._usingGP)
        {
            return this.SaveTextureAsPNGForGP(textureBytes, imagePrefix, nameEnglish, nameFrench);
        }
        else
        {
            return this.SaveTextureAsPNGForClient(textureBytes, imagePrefix, nameEnglish, nameFrench, dateString);
        }
    }

    private string SaveTextureAsPNGForGP(byte[] textureBytes, string imagePrefix, string nameEnglish, string nameFrench)
    {
        // Directory checks
        try
        {
            // The folder is created only when missing; an IOException is logged and rethrown, so
            // nothing is written or registered.
            if(!Directory.Exists(this.GP_Images_Path))
            {
                Directory.CreateDirectory(this.GP_Images_Path);
            }
        }
        catch(IOException ex)
        {
            Debug.LogError(ex.Message);
            throw ex;
        }

        //Save image
        string filename = this.GetImageNameForGP(imagePrefix, nameEnglish);

        // WriteAllBytes replaces an existing file, so a second save with the same prefix and name
        // in the same minute overwrites the first before the result is registered.
        File.WriteAllBytes(this.GP_Images_Path + filename, textureBytes);

        // Add result to communication handler
        this.AddResultToHandler(this.communicationManagerOutput.CommunicationModules[0], nameFrench, nameEnglish, filename, "");

        return filename;
    }

    private string SaveTextureAsPNGForClient(byte[] textureBytes, string imagePrefix, string nameEnglish, string nameFrench, string dateString)
    {
        // Directory checks
        try
        {
            if (!Directory.Exists(this.userSavesDirectory))
            {
                Directory.CreateDirectory(this.userSavesDirectory);
            }
        }
        catch (IOException ex)
        {
            Debug.LogError("Could not create \"" + this.userSavesDirectory + "\" for saving result image.");
            Debug.LogError(ex.Message);
            throw ex;
        }

        // dateString names the session subfolder, so every image from one SaveImageResults call
        // lands in the same folder.
        string userSaveSessionDirectory = this.userSavesDirectory + dateString + "/";
        try
        {
            if (!Directory.Exists(userSaveSessionDirectory))
            {
                Directory.CreateDirectory(userSaveSessionDirectory);
            }
        }
        catch (IOException ex)
        {
            Debug.LogError("Could not create specific session directory \"" + userSaveSessionDirectory + "\" for saving result image.");
            Debug.LogError(ex.Message);
            throw ex;
        }

        //Save image
        string filepath = userSaveSessionDirectory + this._exerciceName + imagePrefix + (I2.Loc.LocalizationManager.CurrentLanguage == "English" ? nameEnglish : nameFrench) + ".png";
            // The file name uses the English name only when the localization manager's current
            // language is "English", and the French name otherwise.
            File.WriteAllBytes(filepath, textureBytes);

        return filepath;
    }

    /// <summary>
    /// Add the result image to the handler module.
    /// </summary>
    /// <param name="communicationModule"></param>
    /// <param name="nameFR"></param>
    /// <param name="nameEN"></param>
    /// <param name="result"></param>
    /// <param name="suffix"></param>
    private void AddResultToHandler(CommunicationModule communicationModule, string nameFR, string nameEN, string result, string suffix, bool visible = false)
    {
        // The text component holds the file name and fills the second slot of the parameter's UI
        // component list; the other slots stay null, and the created object is not destroyed here.
        GameObject go = new GameObject();
        Text text = go.AddComponent<Text>();
        text.text = result;

        DictionaryStringString availableValues = new DictionaryStringString();

        string fsmStringName = "none";

        string importMethodName = "";
        string exportMethodName = "";
        List<UnityEngine.Object> uiComponents = new List<UnityEngine.Object>()
            {
                null,
                text,
                null,
                null,
                null,
                null,
                null
            };


        // Registered as a text-type result parameter, hidden unless visible is passed, with no
        // import or export method names and the given suffix.
        CommunicationParameter communication = new CommunicationParameter(availableValues, ParameterStatusType.UI_COMPONENT,
            ParameterUIComponentType.TEXT,
            fsmStringName, null, importMethodName, exportMethodName, uiComponents, null, visible,
            AParameter.Type.RESULTPARAMETER, "", suffix, false, 100
        );

        // Display names are stored per language key, so the English and French names can differ.
        communication.Name["French"] = nameFR;
        communication.Name["English"] = nameEN;

        // Indexing by Id adds the parameter, or replaces one already stored under the same Id.
        communicationModule.Parameters[communication.Id] = communication;
        Debug.Log(communicationModule.Parameters[communication.Id]);
    }
    
    /// <summary>
    /// Clears every child in <c>renderingCanvas</c> and sets <c>objectToRender</c> as its sole child.
    /// </summary>
    /// <param name="objectToRender">The object to clone in the rendering canvas.</param>
    /// <param name="renderingCanvas">The canvas holding the rendering camera.</param>
    private void PrepareCanvasRendering(GameObject objectToRender, Canvas renderingCanvas)
    {
        // Destroy only takes effect at the end of the frame, so old children still exist while the
        // clone is added; the caller's two frame waits cover this.
        foreach(Transform obj in renderingCanvas.transform)
        {
            Destroy(obj.gameObject);
        }
        // worldPositionStays false keeps the clone's local layout under the canvas, and it is
        // activated in case the source object is inactive.
        GameObject go = Instantiate(objectToRender, renderingCanvas.transform, false);
        go.SetActive(true);
    }

    private IEnumerator SaveImageResults_Coroutine(Action onSaveEnd)
    {
        List<ImageRenderInfo> imageRenderingInfos = new List<ImageRenderInfo>()
        {
            this._tabularRenderInfo,
            this._graphRenderInfo
        };

        // Only entries with both a container and an object to clone are prepared here, but every
        // entry is still read and saved below.
        foreach (var imageRenderInfo in imageRenderingInfos.Where(el => el.Container != null && el.ObjectToClone != null))
        {
            this.PrepareCanvasRendering(imageRenderInfo.ObjectToClone, imageRenderInfo.Container);
        }

        var goToReactivate = new List<GameObject>();
        // Only elements that are active now are hidden and remembered, so elements that were
        // already hidden stay hidden afterwards.
        foreach(var go in this._elementsToHide)
        {
            if(go.activeSelf)
            {
                goToReactivate.Add(go);    
                go.SetActive(false);
            }
        }

        // The two end-of-frame waits let the clones and the hidden elements be drawn into the
        // render textures before they are read.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        //Date & Time
        var dateforFile = DateTime.Now.ToString("yyyy-MM-dd-HH-mm");
        // The timestamp has minute resolution and serves both as the session folder name and,
        // between underscores, inside each file name.
        var imagePrefix = "_" + dateforFile + "_";

        //Save images
        foreach (ImageRenderInfo imageRenderInfo in imageRenderingInfos)
        {
            // Whitening runs before cropping, so transparent areas become white and can then be
            // trimmed as edges.
            Texture2D texture = TextureUtilities.ExtractTexture2DFromRenderTexture(imageRenderInfo.RenderTexture);
            if (imageRenderInfo.WhiteBackground)
            {
                texture.ApplyPixelOperation(PixelOperation.WhitenTransparency);
            }
            if(imageRenderInfo.DeleteWhiteEdges)
            {
                texture.DeleteWhiteEdges();
            }
            this.SaveTextureAsPNGResults(texture, imagePrefix, imageRenderInfo.EnglishName, imageRenderInfo.FrenchName, dateforFile);
            // Each extracted texture is a new object, so it is destroyed once its PNG has been
            // written.
            Destroy(texture);
        }

        UnityEngine.Debug.Log("Results images saved in \"" + (this._usingGP ? this.GP_Images_Path : this.userSavesDirectory) + "\"");

        foreach(var go in goToReactivate)
        {
            go.SetActive(true);
        }
        // Reached only when every save succeeds; an exception from a save ends the coroutine
        // before the hidden elements are restored and before the callback runs.
        onSaveEnd();
        yield break;
    }

    /// <summary>
    /// Saves all rendered images.
    /// </summary>
    /// <param name="onSaveEnd">Action to execute when the save operation has finished.</param>
    public void SaveImageResults(Action onSaveEnd)
    {
        // Returns at once; the work spans at least two frames and ends by calling onSaveEnd.
        StartCoroutine(this.SaveImageResults_Coroutine(onSaveEnd));
    }

}
