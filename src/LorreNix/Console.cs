using System;
using UnityEngine;

namespace LorreNix
{
    /// <summary>
    /// The project's logger: a title and its details on one line, through Unity's Debug, so it is
    /// safe from worker threads. Log and LogWarning print only when <c>verbose</c> is set; errors
    /// and exceptions always print. The colour is the editor console's and is not shown here.
    /// </summary>
    public class Console
    {
        protected Console() { }

        static string Line(string title, string details) => string.IsNullOrEmpty(details) ? title : title + " - " + details;

        public static void Log(string title, string details = "", bool verbose = true)
        {
            if (verbose) Debug.Log(Line(title, details));
        }

        public static void Log(string title, string details, bool verbose, Color color) => Log(title, details, verbose);

        public static void LogWarning(string title, string details = "", bool verbose = true)
        {
            if (verbose) Debug.LogWarning(Line(title, details));
        }

        public static void LogError(string title, string details = "", bool verbose = true) => Debug.LogError(Line(title, details));

        public static void LogException(string title, Exception e, bool verbose = true) => Debug.LogError(Line(title, e.ToString()));
    }
}
