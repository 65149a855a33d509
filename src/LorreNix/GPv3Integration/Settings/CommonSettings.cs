/*
 * Holds the user's localization choices (language, date format and unit system) as strings that
 * come from JSON and are parsed into enums on every read. One shared instance is reached through
 * Singleton, which on first access tries FileLoader's import and otherwise builds defaults. The
 * static getters all go through Singleton, so any read can trigger that load. SetI2Language pushes
 * the chosen language into I2's LocalizationManager. Before that, when IsStartedFromGPv2 is set,
 * it first overrides the language from the operating system's language.
 */
using I2.Loc;
using AssetProvider;
using Newtonsoft.Json;
using System;
using System.Threading;
using LorreNix.GPv3Integration.Settings;
using UnityEngine;
using System.Globalization;

namespace LorreNix.GPv3Integration.Settings
{
    [Serializable]
    public class CommonSettings
    {
        [NonSerialized]
        private static CommonSettings _singleton = null;

        /// <summary>
        /// Current CommonSettings singleton. It will be automatically created with default values if it does not exist. 
        /// This singleton will update itself by importing headsetGP/common_settings.json file.
        /// This singleton will automatically refresh itself if a headsetGP/common_settings.json is added in Solvira-Data or it's parent folders.
        /// </summary>
        public static CommonSettings Singleton
        {
            get
            {
                // Lazy creation. A successful import must already have assigned _singleton through
                // the setter, because the log on the next line reads it.
                if (_singleton == null)
                {
                    if (FileLoader.ImportCommonSettings(false))
                    {
                        Console.Log("[CommonSettings] Settings imported !", _singleton.ToString());
                    }
                    else
                    {
                        // Defaults come from the constructor and, unlike in DeviceSettings, are
                        // not saved back to a file.
                        _singleton = new CommonSettings();
                        Debug.LogWarning(
                            "[CommonSettings] Settings created from default !" +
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

        [SerializeField]
        [JsonProperty]
        public Localization localization = null;

        /// <summary>
        /// Each call parses the stored string again, so a change to a localization field takes
        /// effect on the next call.
        /// </summary>
        public static Language GetLanguage() => Singleton.localization.GetLanguage();
        public static DateFormat GetDateFormat() => Singleton.localization.GetDateFormat();
        public static UnitSystem GetUnitSystem() => Singleton.localization.GetUnitSystem();

        public CommonSettings()
        {
            localization = new Localization();
        }

        public static void SetI2Language()
        {
            // Always set current culture to english to prevent potential issues.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

            // The override writes into the singleton's settings, so later GetLanguage calls
            // everywhere see it, not just this method.
            if (FileLoader.IsStartedFromGPv2)
            { // Localization is disabled, we force it to GPv2 behaviour.
                if (Application.systemLanguage == SystemLanguage.French)
                {
                    Singleton.localization.language = "fr";
                }
                else
                {
                    Singleton.localization.language = "en";
                }
                Console.LogWarning("[CommonSettings] Overrided language form GPv2 auto-detection");
            }

            Language lang = GetLanguage();

            // Every Language value other than FR selects I2's "English".
            switch (lang)
            {
                case Language.FR:
                    LocalizationManager.CurrentLanguage = "French";
                    break;
                case Language.EN:
                default:
                    LocalizationManager.CurrentLanguage = "English";
                    break;
            }
        }

        public override string ToString()
        {
            return
                $" - Language: {GetLanguage().ToString()}\n" +
                $" - DateFormat: {GetDateFormat().ToString()}\n" +
                $" - UnitSystem: {GetUnitSystem().ToString()}";
        }

        [Serializable]
        public class Localization
        {
            /// <summary>
            /// [JsonRequired] makes Newtonsoft throw when the key is absent from the JSON, so a
            /// partial file fails to deserialize instead of keeping these defaults.
            /// </summary>
            [SerializeField]
            [JsonProperty]
            [JsonRequired]
            public string language = "en";

            [SerializeField]
            [JsonProperty]
            [JsonRequired]
            public string dateFormat = "dmy";

            [SerializeField]
            [JsonProperty]
            [JsonRequired]
            public string unitSystem = "metric";

            public Localization()
            {
                // Applies the same rule as SetI2Language at construction, so a default-built
                // instance already carries "fr"; otherwise the field keeps "en".
                if (FileLoader.IsStartedFromGPv2 && Application.systemLanguage == SystemLanguage.French)
                { // Localization is disabled, we force it to GPv2 behaviour.
                    language = "fr";
                }
            }

            /// <summary>
            /// Parsed through EnumParser with the listed enum member supplied as the default.
            /// </summary>
            public Language GetLanguage() => EnumParser.Parse(language, Language.EN);
            public DateFormat GetDateFormat() => EnumParser.Parse(dateFormat, DateFormat.DMY);
            public UnitSystem GetUnitSystem() => EnumParser.Parse(unitSystem, UnitSystem.METRIC);
        }
    }
}
