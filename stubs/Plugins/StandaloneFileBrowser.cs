/*
 * Stand-in for StandaloneFileBrowser (SFB): the native open/save dialogs. The person answers in
 * the player: the next input line is the chosen path, an empty line cancels. ChoosePath is the
 * host's hook for reading that line (standard input by default).
 */
using System;

namespace SFB
{
    public struct ExtensionFilter
    {
        public string Name;
        public string[] Extensions;

        public ExtensionFilter(string filterName, params string[] filterExtensions)
        {
            Name = filterName;
            Extensions = filterExtensions;
        }
    }

    public static class StandaloneFileBrowser
    {
        /// <summary>Takes the dialog's prompt, returns the line the person typed.</summary>
        public static Func<string, string> ChoosePath = prompt =>
        {
            UnityEngine.Debug.Log(prompt);
            return Console.In.ReadLine() ?? "";
        };

        static string Ask(string kind, string title, string directory, string defaultName, string extensions)
        {
            string answer = ChoosePath("[File dialog] " + kind + " \"" + title + "\" (" + extensions + ")" +
                (string.IsNullOrEmpty(defaultName) ? "" : " default name " + defaultName) +
                (string.IsNullOrEmpty(directory) ? "" : " in " + directory) + ": type a path, or an empty line to cancel");
            return (answer ?? "").Trim();
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string path = Ask("Open", title, directory, "", extension);
            return path.Length == 0 ? new string[0] : new[] { path };
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) =>
            Ask("Save", title, directory, defaultName, extension);

        public static string SaveFilePanel(string title, string directory, string defaultName, ExtensionFilter[] extensions)
        {
            var names = new System.Collections.Generic.List<string>();
            foreach (ExtensionFilter filter in extensions) names.Add(filter.Name + ": " + string.Join(",", filter.Extensions));
            return Ask("Save", title, directory, defaultName, string.Join("; ", names));
        }
    }
}
