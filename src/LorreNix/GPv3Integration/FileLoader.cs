/*
 * Loads and saves the program's settings, translation, parameter and result files as JSON, and
 * resolves the folders they live in. The settings importers read a file through
 * ImportSerializable, which tries the main file and then its ".tmp" and ".old" copies;
 * ImportFromFile parses strictly first and then leniently. ExportSerializable writes through a
 * ".tmp" copy and keeps an ".old" copy while the main file is swapped, so an interrupted write
 * leaves one of the copies the importer looks for. On export, a converter stamps a "__TYPE__" name
 * on each nested object, and the importer strips those names again before deserializing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.GPv3Integration
{
    /// <summary>
    /// Utility class to import and export settings.
    /// </summary>
    public class FileLoader
    {
        /// <summary>
        /// Outcome of one read: SUCESS means the strict parse matched every member, INCOMPLETE
        /// means only the lenient fallback worked and the caller should rewrite the file, and ERROR
        /// means nothing usable was read.
        /// </summary>
        public enum ImportationResult
        {
            SUCESS,
            ERROR,
            INCOMPLETE
        }

        /// <summary>
        /// Roaming application-data folder for per-machine files. The folder is created on every
        /// read of this property if it is missing.
        /// </summary>
        public static string SolviraLocalFolder
        {
            get
            {
                return CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "/Solvira/SolviraGPv3");
            }
        }

        /// <summary>
        /// "Low" is appended straight to the folder name, so on Windows a path ending in "\Local"
        /// becomes "...\LocalLow/Solvira/SolviraData".
        /// </summary>
        private static string DefaultSolviraDataFolder
        {
            get
            {
                return CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "Low/Solvira/SolviraData");
            }
        }
        /// <summary>
        /// Uses the solviraData path from the loaded local settings when it is non-empty, and the
        /// default folder otherwise. ImportLocalSettings must therefore run before
        /// ImportCommonSettings for a custom path to take effect.
        /// </summary>
        public static string SolviraDataFolder
        {
            get
            {
                return CreateDirectory((!string.IsNullOrEmpty(LocalSettings.Singleton?.paths?.solviraData)) ? LocalSettings.Singleton?.paths?.solviraData :
                    DefaultSolviraDataFolder);
            }
        }

        /// <summary>
        /// True when a "gp.lock" file sits in the parent of the Unity data folder.
        /// </summary>
        public static bool IsStartedFromGPv2
        {
            get
            {
                return File.Exists(Application.dataPath + "/../gp.lock");
            }
        }

        /// <summary>
        /// Imports and replaces local settings by settings contained in the generic file.
        /// </summary>
        /// <returns>True if the import has succeded.</returns>
        public static bool ImportLocalSettings(bool createDefault = false)
        {
            ImportationResult importationResult;
            // Local settings are stored unencrypted, unlike common settings.
            LocalSettings importedSettings = ImportSerializable<LocalSettings>(SolviraLocalFolder + "/local.settings", out importationResult, false);
            if (importedSettings != null)
            {
                LocalSettings.Singleton = importedSettings;
                // The lenient parse filled the missing members with defaults, so the file is
                // rewritten to hold the complete member set.
                if (importationResult == ImportationResult.INCOMPLETE)
                {
                    ExportSerializable(LocalSettings.Singleton, SolviraLocalFolder + "/local.settings", false);
                }
                return true;
            }
            else if (createDefault)
            {
                // With createDefault, a missing or unreadable file is replaced by a freshly
                // written default instance.
                LocalSettings.Singleton = new LocalSettings();
                ExportSerializable(LocalSettings.Singleton, SolviraLocalFolder + "/local.settings", false);
                return true;
            }
            // Nothing could be read and no default was requested, so the existing singleton is
            // left as it was.
            return false;
        }

        /// <summary>
        /// Imports and replaces device settings by settings contained in the generic file.
        /// </summary>
        /// <returns>True if the import has succeded.</returns>
        public static bool ImportDeviceSettings(bool createDefault = false)
        {
            ImportationResult importationResult;
            // Follows the same read, rewrite and default steps as ImportLocalSettings, using
            // devices.settings.
            DeviceSettings importedSettings = ImportSerializable<DeviceSettings>(SolviraLocalFolder + "/devices.settings", out importationResult, false);
            if (importedSettings != null)
            {
                DeviceSettings.Singleton = importedSettings;
                if (importationResult == ImportationResult.INCOMPLETE)
                {
                    ExportSerializable(DeviceSettings.Singleton, SolviraLocalFolder + "/devices.settings", false);
                }
                return true;
            }
            else if (createDefault)
            {
                DeviceSettings.Singleton = new DeviceSettings();
                ExportSerializable(DeviceSettings.Singleton, SolviraLocalFolder + "/devices.settings", false);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing until device settings have been imported or created, because the singleton
        /// is still null then.
        /// </summary>
        public static void SaveDeviceSettings()
        {
            if (DeviceSettings.Singleton != null)
            {
                ExportSerializable(DeviceSettings.Singleton, SolviraLocalFolder + "/devices.settings", false);
            }
        }

        /// <summary>
        /// Imports and replaces common settings by settings contained in the generic file.
        /// </summary>
        /// <returns>True if the import has succeded.</returns>
        public static bool ImportCommonSettings(bool createDefault = false)
        {
            ImportationResult importationResult;
            // Common settings live in the data folder and use the default encryption on both read
            // and write.
            CommonSettings importedSettings = ImportSerializable<CommonSettings>(SolviraDataFolder + "/common.settings", out importationResult);
            if (importedSettings != null)
            {
                CommonSettings.Singleton = importedSettings;
                if (importationResult == ImportationResult.INCOMPLETE)
                {
                    ExportSerializable(CommonSettings.Singleton, SolviraDataFolder + "/common.settings");
                }
                return true;
            }
            else if (createDefault)
            {
                CommonSettings.Singleton = new CommonSettings();
                ExportSerializable(CommonSettings.Singleton, SolviraDataFolder + "/common.settings");
                return true;
            }
            return false;
        }

        public static Dictionary<string, string> ImportTranslationFile(string languageKey, bool encryption = true)
        {
            // Translations are looked up relative to the Unity data folder, not to
            // SolviraDataFolder.
            string importPath = Application.dataPath + "/../SolviraData/translations/" + languageKey + ".js";

            // "en" yields an empty table, so GPv3.GetName shows the untranslated display names.
            if (languageKey == "en")
            {
                return new Dictionary<string, string>();
            }
            else if (!File.Exists(importPath))
            {
                Debug.LogError("Unable to load translation file : " + importPath);
                return new Dictionary<string, string>();
            }

            string jsonString = File.ReadAllText(importPath);
            // JS translation file are padded with function code
            if (!jsonString.StartsWith("export default"))
                jsonString = Encryption.Decrypt(jsonString);
            // Drops everything before the first brace, e.g. the "export default " prefix, so only
            // the JSON object is parsed.
            int leftMostIndex = jsonString.IndexOf('{');
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonString.Substring(leftMostIndex, jsonString.Length - leftMostIndex));
        }

        /// <summary>
        /// params.json and results.json are passed through Encryption.Decrypt, because
        /// ImportDictionary encrypts by default.
        /// </summary>
        public static Dictionary<string, Parameter> ImportParametersFile()
        {
            return ImportDictionary<string, Parameter>(Application.dataPath + "/../SolviraData/params.json");
        }

        public static Dictionary<string, Result> ImportResultsFile()
        {
            return ImportDictionary<string, Result>(Application.dataPath + "/../SolviraData/results.json");
        }

        /// <summary>
        /// Tries path, then path.tmp, then path.old, and returns the first one that is not ERROR. A
        /// recovered copy is moved into place so the next read finds the main file.
        /// </summary>
        private static T ImportSerializable<T>(string path, out ImportationResult resultCode, bool encryption = true)
        {
            try
            {
                T importable;
                resultCode = ImportFromFile(path, out importable, encryption);
                if (resultCode != ImportationResult.ERROR)
                {
                    return importable;
                }

                // A ".tmp" copy is the newer one, left by an export that stopped before the swap,
                // so it is tried before ".old".
                resultCode = ImportFromFile(path + ".tmp", out importable, encryption);
                if (resultCode != ImportationResult.ERROR)
                {
                    try
                    {
                        // The main file is deleted first because File.Move will not overwrite an
                        // existing file. If the move fails, the data is still returned.
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        File.Move(path + ".tmp", path);
                    }
                    catch (Exception)
                    {
                    }
                    Debug.LogWarning("[FileLoader] File " + path + " imported from tmp file");
                    return importable;
                }
                // An ".old" copy holds the previous contents, saved during an export that was
                // interrupted before the new file landed.
                resultCode = ImportFromFile(path + ".old", out importable, encryption);
                if (resultCode != ImportationResult.ERROR)
                {
                    try
                    {
                        if (File.Exists(path))
                        {
                            File.Delete(path);
                        }
                        File.Move(path + ".old", path);
                    }
                    catch (Exception)
                    {
                    }
                    Debug.LogWarning("[FileLoader] File " + path + " imported from old file");
                    return importable;
                }

            }
            catch (Exception)
            {

            }
            // All three files were missing or unreadable, or an exception escaped; the caller
            // receives default(T) and ERROR.
            Debug.LogWarning("Unabled to import file form " + path);
            resultCode = ImportationResult.ERROR;
            return default(T);
        }

        /// <summary>
        /// A missing file returns ERROR without logging, which lets ImportSerializable move quietly
        /// on to the backup copies.
        /// </summary>
        private static ImportationResult ImportFromFile<T>(string path, out T result, bool encryption = true)
        {
            string jsonString = "";
            result = default(T);
            if (!File.Exists(path))
            {
                return ImportationResult.ERROR;
            }

            // Backup import
            try
            {
                string encrypted = File.ReadAllText(path);
                // Removes the "__TYPE__" markers written by CustomGPv3Converter_ExportOnly, so the
                // strict parse does not reject them as unknown members.
                jsonString = IgnoreJSONProperties(encryption ? Encryption.Decrypt(encrypted) : encrypted, new string[] { "__TYPE__" });

                JsonSerializerSettings settings = new JsonSerializerSettings();
                // Strict mode: an unknown JSON property throws, and the resolver below also makes
                // a missing member or a null value throw.
                settings.MissingMemberHandling = MissingMemberHandling.Error;
                settings.ContractResolver = new RequireObjectPropertiesContractResolver();

                result = JsonConvert.DeserializeObject<T>(jsonString, settings);

                return ImportationResult.SUCESS;
            } catch (JsonSerializationException e)
            {
                Debug.LogError("Malformed JSON found : " + e.Message);
                try
                {
                    // Unity's JsonUtility accepts absent and extra fields, so an outdated file
                    // still loads with default values and is reported as INCOMPLETE.
                    result = JsonUtility.FromJson<T>(jsonString);
                    return ImportationResult.INCOMPLETE;
                } catch (Exception)
                {
                    Debug.LogError("Unable to load a partial JSON file.");
                }
            } catch(Exception ex)
            {
                // Any other failure, such as text that JObject.Parse cannot read, ends up here and
                // returns ERROR.
                Debug.LogException(ex);
            }
            result = default(T);
            return ImportationResult.ERROR;
        }

        /// <summary>
        /// Writes in four steps: clear stale copies, write path.tmp, rename path to path.old, then
        /// rename path.tmp to path. A crash after the second rename leaves both copies, and
        /// ImportSerializable recovers the ".tmp" one first.
        /// </summary>
        private static void ExportSerializable(System.Object serializable, string path, bool encryption = true)
        {
            if (serializable == null)
            {
                Debug.LogError("Can't export null as " + path);
                return;
            }

            try
            {
                // Backup cleanup
                if (File.Exists(path + ".old"))
                {
                    File.Delete(path + ".old");
                }
                if (File.Exists(path + ".tmp"))
                {
                    File.Delete(path + ".tmp");
                }

                // Backup write
                string jsonString = JsonConvert.SerializeObject(serializable, Formatting.Indented, new CustomGPv3Converter_ExportOnly());
                // The new contents go to ".tmp" first, so the existing file stays untouched until
                // the write has finished.
                File.WriteAllText(path + ".tmp", encryption ? Encryption.Encrypt(jsonString) : jsonString);

                // Backup replace
                if (File.Exists(path))
                {
                    // The current file is kept as ".old" until the new one is in place.
                    File.Move(path, path + ".old");
                }
                if (File.Exists(path + ".tmp"))
                {
                    File.Move(path + ".tmp", path);
                }
                if (File.Exists(path + ".old"))
                {
                    // The ".old" copy is removed only after a successful swap.
                    File.Delete(path + ".old");
                }
            }
            catch (Exception e)
            {
                // Failures are logged, not thrown, so callers cannot tell that an export failed.
                Debug.LogError("Can't export file as " + path + " : " + e.Message);
            }
        }

        /// <summary>
        /// Returns the same path it was given, which lets the folder properties create and return
        /// the folder in one expression.
        /// </summary>
        private static string CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        /// <summary>
        /// Returns null when the file is missing, and GPv3 checks for that. Malformed content
        /// throws from JsonConvert instead.
        /// </summary>
        private static Dictionary<TKey, TValue> ImportDictionary<TKey, TValue>(string path, bool encryption = true)
        {
            if (!File.Exists(path))
            {
                Debug.LogError("Unable to load JSON file : " + path);
                return null;
            }

            string text = File.ReadAllText(path);
            return JsonConvert.DeserializeObject<Dictionary<TKey, TValue>>(encryption ? Encryption.Decrypt(text) : text);
        }

        /// <summary>
        /// Marks every member of every object contract as Required.Always, unless a type or
        /// attribute has already set ItemRequired. A missing or null member then makes
        /// deserialization throw.
        /// </summary>
        class RequireObjectPropertiesContractResolver : DefaultContractResolver
        {
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                var contract = base.CreateObjectContract(objectType);
                if (contract.ItemRequired == Required.Default)
                {
                    contract.ItemRequired = Required.Always;
                }
                return contract;
            }
        }

        /// <summary>
        /// Applies to every type, because CanConvert always returns true. ReadJson throws, so this
        /// converter must only be passed to serialization calls.
        /// </summary>
        public class CustomGPv3Converter_ExportOnly : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return true;
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                throw new NotSupportedException("This converter is used for export only.");
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // JToken.FromObject builds the tree without the serializer passed in, so this
                // converter is not applied again to the nested values.
                JToken token = JToken.FromObject(value);

                if (token.Type == JTokenType.Object)
                {
                    JObject jObject = (JObject)token;
                    jObject = AddTypeRecursively(jObject, value.GetType());
                    jObject.WriteTo(writer);
                }
                else
                {
                    token.WriteTo(writer);
                }
            }

            /// <summary>
            /// Descends only into properties whose value is a JSON object, finding each child's
            /// type through the public field named like the key. Arrays are left as they are.
            /// </summary>
            private JObject AddTypeRecursively(JObject jObject, Type type)
            {
                foreach (KeyValuePair<string, JToken> t in jObject)
                {
                    string key = t.Key;
                    JObject value = t.Value as JObject;

                    if (value != null)
                    {
                        value = AddTypeRecursively(value, type.GetField(key).FieldType);
                    }
                }

                // The marker is added after the loop, so the object is not changed while it is
                // being enumerated. AddFirst makes "__TYPE__" the first property of each object.
                jObject.AddFirst(new JProperty("__TYPE__", type.Name));
                return jObject;
            }
        }

        /// <summary>
        /// JObject.Parse requires an object at the root. A null result becomes an empty string.
        /// </summary>
        private static string IgnoreJSONProperties(string json, string[] ignoredNames)
        {
            JObject jObject = JObject.Parse(json);
            string ret = IgnoreJObjectProperties(jObject, ignoredNames)?.ToString();
            return ret ?? "";
        }

        private static JObject IgnoreJObjectProperties(JObject jObject, string[] ignoredNames)
        {
            foreach (string ignoredName in ignoredNames)
            {
                jObject.Remove(ignoredName);
            }
            // Only nested objects are searched, so markers inside arrays are not removed.
            foreach (KeyValuePair<string, JToken> property in jObject)
            {
                JObject child = property.Value as JObject;
                if (child != null)
                {
                    child = IgnoreJObjectProperties(child, ignoredNames);
                }
            }
            return jObject;
        }
    }
}
