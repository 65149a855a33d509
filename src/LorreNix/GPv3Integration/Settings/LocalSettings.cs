/*
 * Holds machine-local paths behind a lazily created singleton. On first access it tries
 * FileLoader's import and otherwise starts from defaults without saving them.
 */
using UnityEngine;
using AssetProvider;
using Newtonsoft.Json;
using System;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.GPv3Integration.Settings
{
    [Serializable]
    public class LocalSettings
    {
        [Serializable]
        public class Paths
        {
            /// <summary>
            /// Empty by default. ToString prints it next to FileLoader.SolviraDataFolder, so the
            /// stored setting and the loader's folder appear side by side.
            /// </summary>
            public string solviraData = "";
        }

        [NonSerialized]
        private static LocalSettings _singleton = null;

        /// <summary>
        /// Current LocalSettings singleton. It will be automatically created with default values if it does not exist. 
        /// This singleton will update itself by importing headsetGP/local_settings.json file.
        /// This singleton will automatically refresh itself if a headsetGP/local_settings.json is added in Solvira-Data or it's parent folders.
        /// </summary>
        public static LocalSettings Singleton
        {
            get
            {
                if (_singleton == null)
                {
                    // A successful import must already have assigned _singleton through the
                    // setter, because the next line reads it.
                    if (FileLoader.ImportLocalSettings(true))
                    {
                        Console.Log("[LocalSettings] Settings imported !", _singleton.ToString());
                    }
                    else
                    {
                        // Defaults are not written back to a file, in contrast to DeviceSettings.
                        _singleton = new LocalSettings();
                        Debug.LogWarning(
                            "[LocalSettings] Settings created from default !" +
                            $"\n{_singleton.ToString()}"
                        );
                    }
                }

                return _singleton;
            }

            set
            {
                _singleton = value;
            }
        }

        public Paths paths = null;

        public LocalSettings()
        {
            paths = new Paths();
        }

        public override string ToString()
        {
            return
                $" - SolviraDataPath: \"{paths.solviraData}\" -> \"{FileLoader.SolviraDataFolder}\"";
        }
    }
}
