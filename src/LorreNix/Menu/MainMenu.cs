/*
 * Drives a main-menu header that runs in the editor as well as in play. It fills the software
 * name, logo, version and product identifier from a SoftwareInformations component, in French when
 * the I2 localization language is "French" and in English otherwise. Update repeats this every
 * frame, so a language change shows at once. Menus are kept as three parallel lists of names,
 * buttons and panels. The add and remove methods keep these aligned by index. Button handlers load
 * a scene or quit.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using I2.Loc;

namespace LorreNix.Menu
{
    /// <summary>
    /// Makes Start and Update run in edit mode too, so the header refreshes in the scene view.
    /// </summary>
    [Serializable]
    [ExecuteInEditMode]
    public class MainMenu : MonoBehaviour
    {
        [SerializeField]
        public SoftwareInformations softwareInformations;

        [Header("Links")]
        [SerializeField] public Image sprite_logo;
        [SerializeField] public Text text_softwareName;
        [SerializeField] public Text text_softwareVersion;
        [SerializeField] public Text text_productUID;
        [SerializeField] public Transform content_button;
        [SerializeField] public Transform content_panel;
        [SerializeField] public GameObject template_button;
        [SerializeField] public GameObject template_panel;
        [SerializeField] public GameObject template_panelShotcuts;

        /// <summary>
        /// Index i in each of these three lists belongs to the same menu, and every add or remove
        /// touches all three together.
        /// </summary>
        [SerializeField] private List<string> menus;
        [SerializeField] private List<GameObject> menus_buttons;
        [SerializeField] private List<GameObject> menus_panels;

        // Start is called before the first frame update
        void Start()
        {
            // Falls back to the first SoftwareInformations found in loaded scenes when none is
            // assigned.
            if (softwareInformations == null)
            {
                softwareInformations = FindObjectOfType<SoftwareInformations>();
            }

            if (menus == null)
            {
                menus = new List<string>();
            }

            if (menus_buttons == null)
            {
                menus_buttons = new List<GameObject>();
            }


            if (menus_panels == null)
            {
                menus_panels = new List<GameObject>();
            }

            // The language must equal "French" exactly; any other language, including other
            // spellings, takes the English name and logo.
            text_softwareName.text = LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareName_FR : softwareInformations.softwareName_EN;
            text_softwareVersion.text = "Version " + softwareInformations.softwareVersion;
            sprite_logo.sprite = LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareLogo_FR : softwareInformations.softwareLogo_EN;
        }

        // Update is called once per frame
        void Update()
        {
            if (softwareInformations == null)
            {
                softwareInformations = FindObjectOfType<SoftwareInformations>();
            }

            text_softwareName.text = LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareName_FR : softwareInformations.softwareName_EN;
            text_softwareVersion.text = "Version " + softwareInformations.softwareVersion;
            sprite_logo.sprite = LocalizationManager.CurrentLanguage == "French" ? softwareInformations.softwareLogo_FR : softwareInformations.softwareLogo_EN;
            // The product identifier line is written only in Update. The prefix depends on the
            // language, giving "<prefix><productID> - v<version>".
            text_productUID.text = (LocalizationManager.CurrentLanguage == "French" ? "IUD : " : "UDI : ") + softwareInformations.productID + " - v"+ softwareInformations.softwareVersion;
        }

        public List<string> GetMenus()
        {
            return menus;
        }

        public void AddNewMenu(string menu)
        {
            menus.Add(menu);

            GameObject button = Instantiate(template_button, content_button);
            GameObject panel = Instantiate(template_panel, content_panel);
            button.name = "Button_" + menu;
            panel.name = "Panel_" + menu;
            // The button template must have a Text on its first child, which receives the menu
            // name.
            button.transform.GetChild(0).GetComponent<Text>().text = menu;

            menus_buttons.Add(button);
            menus_panels.Add(panel);
        }

        public void AddNewShortcuts(string menu)
        {
            menus.Add(menu);

            GameObject button = Instantiate(template_button, content_button);
            // Same as AddNewMenu except that the panel comes from the shortcuts template.
            GameObject panel = Instantiate(template_panelShotcuts, content_panel);
            button.name = "Button_" + menu;
            panel.name = "Panel_" + menu;
            button.transform.GetChild(0).GetComponent<Text>().text = menu;

            menus_buttons.Add(button);
            menus_panels.Add(panel);
        }

        public void RemoveMenu(string menu)
        {
            // IndexOf finds the first menu with that name, so only that one is removed from
            // duplicates. An unknown name gives −1, and the list indexers then throw
            // ArgumentOutOfRangeException.
            int menuIndex = menus.IndexOf(menu);

            // DestroyImmediate removes the objects at once, which also works in edit mode.
            DestroyImmediate(menus_buttons[menuIndex]);
            DestroyImmediate(menus_panels[menuIndex]);

            // Removes the same index from all three lists to keep them aligned.
            menus.RemoveAt(menuIndex);
            menus_buttons.RemoveAt(menuIndex);
            menus_panels.RemoveAt(menuIndex);
        }

        // Fonctions pour les boutons du menu
        public void StartButton(string sceneName)
        {
            // Loads by scene name, or by build index in the overload below; both replace the
            // current scenes.
            SceneManager.LoadScene(sceneName);
        }
        public void StartButton(int sceneIndex)
        {
            SceneManager.LoadScene(sceneIndex);
        }
        public void QuitButton()
        {
            // Has no effect inside the editor's play mode.
            Application.Quit();
        }
    }
}
