using System.Collections.Generic;
using LorreNix.Menu;
using LorreNix.PlatformPackage;
using MCT;
using MCT.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The build's scenes as builder methods: 0 the main menu with the patient form, the last one the
    /// MCT exercise.
    /// </summary>
    public static partial class Scenes
    {
        public const int Menu = 0;
        public const int Exercise = 1;

        public static void Register()
        {
            Engine.RegisterScene("Menu", BuildMenu);
            Engine.RegisterScene("Exercise", BuildExercise);
        }

        static void BuildMenu()
        {
            var informations = new GameObject("SoftwareInformations").AddComponent<SoftwareInformations>();
            informations.softwareName_FR = "Plateforme d'équilibre";
            informations.softwareName_EN = "Balance Platform";
            informations.softwareVersion = "1.0.0";
            informations.productID = "0000000000001";
            informations.softwareLogo_FR = Ui.BlankSprite();
            informations.softwareLogo_EN = Ui.BlankSprite();

            new GameObject("Variables").AddComponent<Variables>();

            GameObject canvas = Ui.Canvas("Menu");
            GameObject header = Ui.Node("Header", canvas.transform);
            Image logo = Ui.Add<Image>("Logo", header.transform);
            Text name = Ui.Text("SoftwareName", header.transform, "");
            Text version = Ui.Text("SoftwareVersion", header.transform, "");
            Text udi = Ui.Text("ProductUID", header.transform, "");
            // The tab bar finds its panels as its parent's third child.
            GameObject tabs = Ui.Node("Tabs", canvas.transform, typeof(UI_LeftPanel));
            GameObject panels = Ui.Node("Panels", canvas.transform);

            GameObject tabTemplate = Engine.CreatePrefab(() =>
            {
                Button button = Ui.Button("TabButton", null, "");
                var tab = button.gameObject.AddComponent<UI_Button>();
                tab.color = new Color32(230, 230, 230, 255);
                tab.colorHover = new Color32(200, 200, 200, 255);
                tab.colorActive = new Color32(31, 164, 222, 255);
                button.onClick.AddPersistentListener(new UnityEngine.Events.UnityAction(tab.SetClick));
                return button.gameObject;
            });
            GameObject panelTemplate = Engine.CreatePrefab(() => Ui.Node("Panel", null));
            GameObject shortcutsTemplate = Engine.CreatePrefab(() =>
            {
                GameObject panel = Ui.Node("PanelShortcuts", null);
                var carousel = panel.AddComponent<UI_Raccourcis>();
                carousel.content = Ui.Node("Pages", panel.transform);
                carousel.leftArrow = Ui.Button("LeftArrow", panel.transform, "<", carousel.Previous).gameObject;
                carousel.rightArrow = Ui.Button("RightArrow", panel.transform, ">", carousel.Next).gameObject;
                return panel;
            });

            MainMenu menu = canvas.AddComponent<MainMenu>();
            menu.softwareInformations = informations;
            menu.sprite_logo = logo;
            menu.text_softwareName = name;
            menu.text_softwareVersion = version;
            menu.text_productUID = udi;
            menu.content_button = tabs.transform;
            menu.content_panel = panels.transform;
            menu.template_button = tabTemplate;
            menu.template_panel = panelTemplate;
            menu.template_panelShotcuts = shortcutsTemplate;
            menu.Set("menus", new List<string>()).Set("menus_buttons", new List<GameObject>()).Set("menus_panels", new List<GameObject>());

            // The menus the scene declares, made through the menu's own calls.
            menu.AddNewMenu("MCT");
            menu.AddNewShortcuts("Shortcuts");
            BuildPatientForm(panels.transform.Find("Panel_MCT"), menu);
            Transform pages = panels.transform.Find("Panel_Shortcuts/Pages");
            Ui.Translated("Page1", pages, "Escape: leave the exercise\nF: show or hide the frame rate",
                "Échap : quitter l'exercice\nF : afficher ou cacher la fréquence d'images");
            Ui.Translated("Page2", pages, "Keypad + / -: platform up / down (manual control)\nKeypad /: surge forward",
                "Pavé + / - : plateforme en haut / en bas (contrôle manuel)\nPavé / : translation en avant");

            Ui.Button("QuitButton", canvas.transform, "Quit", menu.QuitButton);
        }

        /// <summary>The MCT's patient form: height and age checked as integers, the debug auto-validation, and the start button.</summary>
        static void BuildPatientForm(Transform panel, MainMenu menu)
        {
            var gui = panel.gameObject.AddComponent<GUIBehaviour>();
            Ui.Text("HeightLabel", panel, "Height (cm)");
            Ui.Input("Height", panel, gui.OnPatientHeightChanged, typeof(InputFieldIntegerChecker))
                .GetComponent<InputFieldIntegerChecker>().Set("_min", 100).Set("_max", 230);
            Ui.Text("AgeLabel", panel, "Age (years)");
            Ui.Input("Age", panel, gui.OnPatientAgeChanged, typeof(InputFieldIntegerChecker))
                .GetComponent<InputFieldIntegerChecker>().Set("_min", 18).Set("_max", 110);
            Ui.Toggle("Autovalidation", panel, "Auto-validation (debug)", gui.OnAutovalidationChanged);
            Button start = Ui.Button("StartButton", panel, "Start", () => menu.StartButton(SceneManagerLast()));
            panel.gameObject.AddComponent<CheckerManager>().Set("_selectableElements", new List<Selectable> { start });
        }

        static int SceneManagerLast() => UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings - 1;
    }
}
