/*
 * Lets a button pick a file through the native open dialog and show its contents as text. Start
 * hooks the click handler; the click opens the panel and, when a path comes back, starts a
 * coroutine that loads the file and writes the loaded text into the output label.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SFB;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Button))]
public class CanvasSampleOpenFileText : MonoBehaviour, IPointerDownHandler
{
    //Define in inspector
    public string Title = "";
    public string FileName = "";
    public string Directory = "";
    public string Extension = "";
    public bool Multiselect = false;

    public Text output;

    public void OnPointerDown(PointerEventData eventData)
    {

    }

    [Obsolete]
    private void Start()
    {
        this.GetComponent<Button>().onClick.AddListener(this.OnClick);
    }

    [Obsolete]
    private void OnClick()
    {
        var paths = StandaloneFileBrowser.OpenFilePanel(Title, Directory, Extension, Multiselect);
        // An empty array means the dialog was cancelled, so nothing is loaded.
        if (paths.Length > 0)
        {
            // Only the first path is used, even with Multiselect on; the local path becomes an
            // absolute file URI because WWW loads by URL.
            StartCoroutine(OutputRoutine(new System.Uri(paths[0]).AbsoluteUri));
        }
    }

    [Obsolete]
    private IEnumerator OutputRoutine(string url)
    {
        var loader = new WWW(url);
        yield return loader;
        output.text = loader.text;
    }
}
