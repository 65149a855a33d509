using System;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

namespace LorreNix.Parameters
{
    /// <summary>
    /// Reads and writes the files exchanged with the launcher: the session's input settings
    /// (Input.json) and the output settings with the results (Output.json), as JSON.
    /// </summary>
    public class CommunicationManager
    {
        public bool DebugMode { get; set; }

        public CommunicationSettings InputSettings { get; set; }

        public CommunicationSettings OutputSettings { get; set; }

        public static CommunicationManager CreateInstance()
        {
            return new CommunicationManager();
        }

        public static string ReadDataFromFile(string path)
        {
            return File.ReadAllText(path);
        }

        /// <summary>
        /// Reads a file into an object of <paramref name="type"/>: null when the file is missing, unless
        /// <paramref name="createIfMissing"/> asks for a new object.
        /// </summary>
        public static object ImportClass(string path, Type type, bool createIfMissing)
        {
            if (!File.Exists(path))
                return createIfMissing ? Activator.CreateInstance(type) : null;
            return JsonConvert.DeserializeObject(ReadDataFromFile(path), type);
        }

        public void DeserializeInputSettings(string data)
        {
            InputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(data);
            if (DebugMode)
                Debug.Log("[CommunicationManager] Input settings read, module " + InputSettings?.SelectedModule);
        }

        public void SerializeInputSettings(string path)
        {
            Write(InputSettings, path);
        }

        public void SerializeOutputSettings(string path)
        {
            Write(OutputSettings, path);
        }

        private void Write(CommunicationSettings settings, string path)
        {
            File.WriteAllText(path, JsonConvert.SerializeObject(settings, Formatting.Indented));
            if (DebugMode)
                Debug.Log("[CommunicationManager] " + Path.GetFileName(path) + " written, " + (settings?.Settings.SessionParametersManager.ParameterManager.Parameters.Count ?? 0) + " parameters");
        }
    }
}
