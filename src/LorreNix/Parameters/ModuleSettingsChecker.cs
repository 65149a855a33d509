using UnityEngine;

namespace LorreNix.Parameters
{
    /// <summary>
    /// The settings panels of a module: the toggles of the first panel, or the first dropdown, tell
    /// which variant of the module is selected.
    /// </summary>
    public class ModuleSettingsChecker : MonoBehaviour
    {
        public GameObject[] panels = new GameObject[0];
        public GameObject[] dropdowns = new GameObject[0];
    }
}
