using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace LorreNix.PlatformPackage
{
    [ExecuteInEditMode]
    /// <summary>
    /// Change in French or English the text depending on the current UI language.
    /// </summary>
    public class TranslateText : MonoBehaviour
    {
        /// <summary>
        /// English text var
        /// </summary>
        [TextArea(3, 10)]
        public string EnglishText;

        /// <summary>
        /// French text var
        /// </summary>
        [TextArea(3, 10)]
        public string FrenchText;

        private void Start()
        {
            GetComponent<Text>().text = LocalizationManager.CurrentLanguage == "French" ? FrenchText : EnglishText;
        }

        private void Update()
        {
            
        }

        /// <summary>
        /// Static function that translate a variable
        /// </summary>
        /// <param name="EN">English string</param>
        /// <param name="FR">French string</param>
        /// <returns></returns>
        public static string GetTranslation(string EN, string FR)
        {
            return LocalizationManager.CurrentLanguage == "French" ? FR : EN;
        }
    }
}
