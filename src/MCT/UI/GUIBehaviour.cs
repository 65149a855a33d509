/*
 * Handlers for patient setup fields that write parsed values into the shared Variables instance.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using LorreNix;


namespace MCT.UI
{
    public class GUIBehaviour : MonoBehaviour
    {
        public void OnPatientHeightChanged(string patientHeightStr)
        {
            // Text that does not parse as an integer is ignored and the previous height stays. No
            // range is checked.
            if (int.TryParse(patientHeightStr, out int patientHeight))
            {
                Variables.Instance.PatientHeight = patientHeight;
            }
        }

        public void OnPatientAgeChanged(string patientAgeStr)
        {
            if (int.TryParse(patientAgeStr, out int patientAge))
            {
                if (patientAge <= 0) // incorrect value
                {
                    return;
                }
                // The age is stored only as the range that AgeRangeUtilities maps it to.
                var patientAgeRange = AgeRangeUtilities.AgeToAgeRange(patientAge);
                Variables.Instance.AgeRange = patientAgeRange;
            }
        }
        
        public void OnAutovalidationChanged(bool autovalidation)
        {
                Variables.Instance.Autovalidation = autovalidation;
        }
    }
}
