/*
 * Saves a fixed image to a path the user picks. Awake draws a solid red 100×100 picture once and
 * keeps only its PNG bytes; Start hooks the button so that each click opens the save dialog and
 * writes those same bytes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using SFB;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class CanvasSampleSaveFileImage : MonoBehaviour, IPointerDownHandler
{
    //Define in inspector
    public string Title = "";
    public string Directory = "";
    public string FileName = "";
    public string Extension = "";
    
    private byte[] _textureBytes;

    private void Awake()
    {
        int width = 100;
        int height = 100;
        var texture = new Texture2D(width, height, TextureFormat.RGB24, false);

        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                texture.SetPixel(x, y, Color.red);
            }
        }
        texture.Apply();
        // The encoded bytes are all that later clicks need, so the texture is destroyed right
        // after encoding.
        _textureBytes = texture.EncodeToPNG();
        Destroy(texture);
    }
    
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
        // An empty path means the dialog was cancelled, so nothing is written; a file already at
        // the path is overwritten.
        if (!string.IsNullOrEmpty(path))
        {
            File.WriteAllBytes(path, _textureBytes);
        }
    }
}
