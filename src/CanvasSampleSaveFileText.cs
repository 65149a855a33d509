/*
 * Writes a fixed sample string to a file chosen in the native save dialog each time the button is
 * clicked; Start registers the click handler.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SFB;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileText : MonoBehaviour, IPointerDownHandler
{
    //Define in inspector
    public string Title = "";
    public string Directory = "";
    public string FileName = "";
    public string Extension = "";
    
    string _data = "Example text created by StandaloneFileBrowser";

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    private void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(this.OnClick);
    }
    
    public void OnClick()
    {
        var path = StandaloneFileBrowser.SaveFilePanel(Title, Directory, FileName, Extension);
        // Cancelling the dialog gives an empty path, which skips the write; otherwise any existing
        // file is replaced.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllText(path, _data);
        }
    }
}
