/*
 * Holds the parameter and result tables, plus a translation table, as a static registry that is
 * loaded lazily on first use. Every public and internal entry point calls Initialize, which loads
 * params.json, results.json and the translation file for the configured language through
 * FileLoader. Values are read with type and null checks, converted with System.Convert, and
 * written only when they differ, in which case a change event fires with the key. A parameter
 * keeps its live value in its value field, while a result keeps its value in its default field.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.GPv3Integration
{
    /// <summary>
    /// This class enumerates all the available parameters from GPv3.
    /// </summary>
    public static class GPv3
    {
        //
        // Public methods
        //

        /// <summary>
        /// Gets a parameter's value.
        /// </summary>
        /// <param name="key">The key of the parameter.</param>
        /// <returns>The value of the parameter.</returns>
        public static T GetValue<T>(string key)
        {
            // Only keys from the parameter table are readable here. A key that exists only as a
            // result throws.
            Initialize();

            if (!ExistsAsParameter(key))
            {
                throw new InvalidParameterException("The key " + key + " doesn't exist.");
            }

            Type t = typeof(T);
            // GetType(key) returns the runtime type of the stored Parameter or Result entry, and
            // it must equal typeof(T) exactly.
            if (GetType(key) != t)
            {
                throw new InvalidTypeException(key + " can't be converted as " + t + " from " + GetType(key));
            }

            object value = GetParameterAsObject(key);
            // A null value is allowed only when T is a reference type or a Nullable<T>, as decided
            // by IsNullable.
            if (value == null && !IsNullable<T>())
            {
                throw new NullReferenceException("Value extracted from " + key + " is NULL and can't be converted to " + t);
            }

            return Convert<T>(value);
        }

        /// <summary>
        /// Sets a parameter's value.
        /// </summary>
        /// <param name="key">The key of the parameter.</param>
        /// <param name="value">The new value of the parameter.</param>
        public static void SetValue<T>(string key, T value)
        {
            // The type and null checks run before the existence check. GetType still throws
            // InvalidParameterException for an unknown key.
            Initialize();

            Type t = typeof(T);
            if (GetType(key) != t)
            {
                throw new InvalidTypeException(key + " can't be converted as " + t + " from " + GetType(key));
            }

            if (value == null && !IsNullable<T>())
            {
                throw new NullReferenceException("Value extracted from " + key + " is NULL and can't be converted to " + t);
            }

            // When a key exists in both tables, the parameter wins and the result is not touched.
            if (ExistsAsParameter(key))
            {
                SetParameterAsObject(key, value);
            }
            else if (ExistsAsResult(key))
            {
                SetResultAsObject(key, value);
            }
            else
            {
                throw new InvalidParameterException("The key " + key + " doesn't exist.");
            }
        }

        /// <summary>
        /// Falls back to the key when there is no display name, or when the translation of the name
        /// is empty.
        /// </summary>
        public static string GetName(string key)
        {
            Initialize();
            string displayname = null;
            if (ExistsAsParameter(key))
            {
                displayname = s_parameters[key].displayName;
            } else if (ExistsAsResult(key))
            {
                displayname = s_result[key].displayName;
            }
            else
            {
                throw new InvalidParameterException("The key " + key + " doesn't exist.");
            }
            if (string.IsNullOrEmpty(displayname))
            {
                return key;
            }
            // Display names are themselves the lookup keys in the translation table. With "en" the
            // table is empty, so the display name is returned unchanged.
            if (s_translations.ContainsKey(displayname))
            {
                displayname = s_translations[displayname];
            }

            if (string.IsNullOrEmpty(displayname))
            {
                return key;
            }

            return displayname;
        }

        /// <summary>
        /// Like GetName, this looks in the parameter table before the result table.
        /// </summary>
        public static Units GetUnit(string key)
        {
            Initialize();
            if (ExistsAsParameter(key))
            {
                return s_parameters[key].GetUnit();
            }
            else if (ExistsAsResult(key))
            {
                return s_result[key].GetUnit();
            }
            else
            {
                throw new InvalidParameterException("The key " + key + " doesn't exist.");
            }
        }

        //
        // Internal methods
        //

        internal static void OnReceivedParameterValues(Dictionary<string, object> dictionary)
        {
            // Each entry is applied on its own: an unknown key logs its exception, and the
            // remaining entries are still set.
            Initialize();

            foreach (KeyValuePair<string, object> pair in dictionary)
            {
                try
                {
                    SetParameterAsObject(pair.Key, pair.Value);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }

        internal static KeyValuePair<string, object> GetParameterTuple(string parameterKey)
        {
            Initialize();

            if (!ExistsAsParameter(parameterKey))
            {
                throw new InvalidParameterException("The key " + parameterKey + " doesn't exist.");
            }

            // Returns the parameter's default, not its current value; GetParameterTuples returns
            // current values.
            return new KeyValuePair<string, object>(parameterKey, s_parameters[parameterKey].@default);
        }

        internal static KeyValuePair<string, object> GetResultTuple(string resultKey)
        {
            Initialize();

            if (!ExistsAsResult(resultKey))
            {
                throw new InvalidParameterException("The key " + resultKey + " doesn't exist.");
            }

            return new KeyValuePair<string, object>(resultKey, s_result[resultKey].@default);
        }

        internal static Dictionary<string, object> GetParameterTuples()
        {
            Initialize();

            // Snapshots each parameter's current value into a new dictionary. Keys are unique
            // because they come from a dictionary.
            IEnumerable<KeyValuePair<string, object>> kvps = s_parameters.ToList().Select(x => new KeyValuePair<string, object>(x.Key, x.Value.value));
            Dictionary<string, object> kvpsDico = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> c in kvps)
            {
                kvpsDico.Add(c.Key, c.Value);
            }
            return kvpsDico;
        }

        internal static Dictionary<string, object> GetResultTuples()
        {
            Initialize();
            // For results, the default field holds the live value, because SetResultAsObject
            // writes there.
            IEnumerable<KeyValuePair<string, object>> kvps = s_result.ToList().Select(x => new KeyValuePair<string, object>(x.Key, x.Value.@default));
            Dictionary<string, object> kvpsDico = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> c in kvps)
            {
                kvpsDico.Add(c.Key, c.Value);
            }
            return kvpsDico;
        }

        //
        // Private methods
        //

        private static void Initialize()
        {
            // The flag is set even when a file failed to load, so loading is not retried and the
            // missing table stays empty.
            if (!s_isInitialized)
            {
                LoadParametersFromFile();
                LoadResultsFromFile();
                LoadTranslation();

                s_isInitialized = true;
            }
        }

        private static void LoadParametersFromFile()
        {
            // The imported table is copied into a new dictionary. If the import returned null, the
            // previous table, empty at start-up, is kept.
            Dictionary<string, Parameter> importedParameters = FileLoader.ImportParametersFile();
            if (importedParameters == null)
            {
                Debug.LogError("<b>[GPv3]</b> Can't load parameters file");
                return;
            }
            s_parameters = new Dictionary<string, Parameter>(importedParameters);
        }

        private static void LoadResultsFromFile()
        {
            Dictionary<string, Result> importedResults = FileLoader.ImportResultsFile();
            if (importedResults == null)
            {
                Debug.LogError("<b>[GPv3]</b> Can't load results file");
                return;
            }
            s_result = new Dictionary<string, Result>(importedResults);
        }

        private static void LoadTranslation()
        {
            // CommonSettings.Singleton must be loaded before the first GPv3 call. Otherwise this
            // line throws, the flag stays unset, and the next call tries again.
            s_translations = new Dictionary<string, string>(FileLoader.ImportTranslationFile(CommonSettings.Singleton.localization.language));
        }

        /// <summary>
        /// Checks that the commonly expected parameter keys are present, logging a warning for each
        /// one that is missing or named differently.
        /// </summary>
        private static void CheckCommonParameters()
        {
            CheckCommonParameter("limitedDuration", "Durée limitée", "Compte à rebours");
            CheckCommonParameter("sessionDuration", "Durée de la session", "Durée session", "Durée", "Durée prévue");
            CheckCommonParameter("advancedSettings", "Réglages avancés", "Paramètres avancés");
            CheckCommonParameter("screenMode");
        }

        /// <summary>
        /// Checks in order: the exact key, then a key that differs only in case or spaces, then any
        /// of the older names. It stops at the first match and only logs a warning.
        /// </summary>
        private static void CheckCommonParameter(string officialName, params string[] possibleNames)
        {
            if (ExistsAsParameter(officialName))
            {
                return; // No problem
            }

            string misspelledKey = null;
            // Check if corresponding parameter has a misspelled key
            if ((misspelledKey = s_parameters.Keys.ToList().Find(x => FormattedKey(x) == FormattedKey(officialName))) != null)
            {
                Debug.LogWarning("<b>[GPv3]</b> Malformed parameter key " + misspelledKey + " must be " + officialName + ". Please correct this mistake.");
                return;
            }

            // Check if corresponding parameter has been named by one of ancient names
            foreach (string possibleName in possibleNames)
            {
                if ((misspelledKey = s_parameters.Keys.ToList().Find(x => FormattedKey(x) == FormattedKey(possibleName))) != null)
                {
                    Debug.LogWarning("<b>[GPv3]</b> Malformed parameter key " + misspelledKey + " must be " + officialName + ". Please correct this mistake.");
                    return;
                }
            }

            Debug.LogWarning("<b>[GPv3]</b> Cannot found the parameter key " + officialName + ". Please add it if there is a mistake.");
        }

        /// <summary>
        /// Normalises a key for loose matching, e.g. "Session Duration" becomes "sessionduration",
        /// which matches "sessionDuration".
        /// </summary>
        private static string FormattedKey(string key)
        {
            return key.ToLowerInvariant().Replace(" ", "");
        }

        private static object GetParameterAsObject(string parameterKey)
        {
            if (!ExistsAsParameter(parameterKey))
            {
                throw new InvalidParameterException("The key " + parameterKey + " doesn't exist.");
            }

            return s_parameters[parameterKey].value;
        }

        private static void SetParameterAsObject(string parameterKey, object value)
        {
            if (!ExistsAsParameter(parameterKey))
            {
                throw new InvalidParameterException("The key " + parameterKey + " doesn't exist.");
            }

            // The static Equals compares boxed values, so a boxed long 3 is not equal to a boxed
            // int 3; storing it replaces the value and fires the event.
            if (!Equals(s_parameters[parameterKey].value, value))
            {
                s_parameters[parameterKey].value = value;
                OnParameterValueChanged?.Invoke(parameterKey);
            }
        }

        private static void SetResultAsObject(string resultKey, object value)
        {
            if (!ExistsAsResult(resultKey))
            {
                throw new InvalidParameterException("The key " + resultKey + " doesn't exist.");
            }

            // Results store their value in the default field, and OnResultValueChanged fires only
            // on a real change.
            if (!Equals(s_result[resultKey].@default, value))
            {
                s_result[resultKey].@default = value;
                OnResultValueChanged?.Invoke(resultKey);
            }
        }

        /// <summary>
        /// Parameters are searched before results. An unknown key throws rather than returning
        /// null.
        /// </summary>
        private static Type GetType(string key)
        {
            if (ExistsAsParameter(key))
            {
                return s_parameters[key].GetType();
            } else if (ExistsAsResult(key))
            {
                return s_result[key].GetType();
            }
            throw new InvalidParameterException("The key " + key + " doesn't exist.");
        }

        /// <summary>
        /// The tables start as empty dictionaries, so these lookups never meet a null table, even
        /// when loading failed.
        /// </summary>
        private static bool ExistsAsParameter(string parameterKey)
        {
            return s_parameters.ContainsKey(parameterKey);
        }

        private static bool ExistsAsResult(string resultKey)
        {
            return s_result.ContainsKey(resultKey);
        }

        /// <summary>
        /// Converts an <see cref="object"/> into another type.
        /// </summary>
        /// <typeparam name="T">The type to convert.</typeparam>
        /// <param name="value">The <see cref="object"/> to convert.</param>
        /// <returns>Value converted.</returns>
        private static dynamic Convert<T>(dynamic value)
        {
            // A null value becomes default(T). Otherwise ChangeType converts through IConvertible,
            // e.g. a boxed long 5 becomes int 5, and an out-of-range value throws
            // OverflowException.
            if (value == null)
            {
                return default(T);
            }

            return System.Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// string returns true because it is a reference type, int? returns true because it has an
        /// underlying type, and int returns false.
        /// </summary>
        private static bool IsNullable<T>()
        {
            Type t = typeof(T);

            // Is Reference type
            if (!t.IsValueType)
            {
                return true;
            }

            // Is Nullable value type
            if (Nullable.GetUnderlyingType(t) != null)
            {
                return true;
            }

            return false;
        }

        //
        // Properties
        //

        /// <summary>
        /// Triggers when a local parameter changes.
        /// </summary>
        public static Action<string> OnParameterValueChanged = null;
        /// <summary>
        /// Receives the key of a result whose stored value changed through SetValue.
        /// </summary>
        public static Action<string> OnResultValueChanged = null;

        //
        // Fields
        //

        private static bool s_isInitialized = false;
        /// <summary>
        /// Parameter entries, keyed by parameter key, as loaded from params.json.
        /// </summary>
        private static Dictionary<string, Parameter> s_parameters = new Dictionary<string, Parameter>();
        /// <summary>
        /// Result entries, keyed by result key, as loaded from results.json.
        /// </summary>
        private static Dictionary<string, Result> s_result = new Dictionary<string, Result>();
        /// <summary>
        /// Maps display names to translated names for the current language.
        /// </summary>
        private static Dictionary<string, string> s_translations = new Dictionary<string, string>();
    }
}
