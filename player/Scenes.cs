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
            // The header: the logo square on the left, the texts in the rest.
            GameObject header = Ui.Node("Header", canvas.transform);
            Image logo = Ui.Add<Image>("Logo", header.transform);
            GameObject texts = Ui.Node("Texts", header.transform);
            Text name = Ui.Text("SoftwareName", texts.transform, "");
            Text version = Ui.Text("SoftwareVersion", texts.transform, "");
            Text udi = Ui.Text("ProductUID", texts.transform, "");
            ((RectTransform)header.transform).anchorMin = new Vector2(0, 0.85f);
            header.AddComponent<AspectRatioFitterAlignLayout>().Set("_leftRect", logo.rectTransform).Set("_rightRect", (RectTransform)texts.transform);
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
                // A window that the person can drag around.
                var window = (RectTransform)panel.transform;
                window.anchorMin = window.anchorMax = new Vector2(0.5f, 0.5f);
                window.sizeDelta = new Vector2(600, 300);
                panel.AddComponent<Draggable>();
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
            menu.AddNewMenu("Files");
            BuildPatientForm(panels.transform.Find("Panel_MCT"), menu);
            BuildFilesPanel(panels.transform.Find("Panel_Files"));
            Transform pages = panels.transform.Find("Panel_Shortcuts/Pages");
            Ui.Translated("Page1", pages, "Escape: leave the exercise\nF: show or hide the frame rate",
                "Échap : quitter l'exercice\nF : afficher ou cacher la fréquence d'images");
            Ui.Translated("Page2", pages, "Keypad + / -: platform up / down (manual control)\nKeypad /: surge forward",
                "Pavé + / - : plateforme en haut / en bas (contrôle manuel)\nPavé / : translation en avant");

            // The quit button: its icon and label centred side by side.
            Button quit = Ui.Button("QuitButton", canvas.transform, "Quit", menu.QuitButton);
            var quitRect = (RectTransform)quit.transform;
            quitRect.anchorMin = quitRect.anchorMax = new Vector2(1, 0);
            quitRect.sizeDelta = new Vector2(300, 60);
            quit.gameObject.AddComponent<IconButtonLayout>().Set("_image", Ui.Add<Image>("Icon", quit.transform)).Set("_text", quit.GetComponentInChildren<Text>());
        }

        /// <summary>The MCT's patient form: height and age checked as integers, the debug auto-validation, and the start button.</summary>
        static void BuildPatientForm(Transform panel, MainMenu menu)
        {
            var gui = panel.gameObject.AddComponent<GUIBehaviour>();
            Ui.Text("HeightLabel", panel, "Height (cm)");
            InputField height = Ui.Input("Height", panel, gui.OnPatientHeightChanged, typeof(InputFieldIntegerChecker));
            height.GetComponent<InputFieldIntegerChecker>().Set("_min", 100).Set("_max", 230);
            Ui.Text("AgeLabel", panel, "Age (years)");
            InputField age = Ui.Input("Age", panel, gui.OnPatientAgeChanged, typeof(InputFieldIntegerChecker));
            age.GetComponent<InputFieldIntegerChecker>().Set("_min", 18).Set("_max", 110);
            Ui.Toggle("Autovalidation", panel, "Auto-validation (debug)", gui.OnAutovalidationChanged);
            Button start = Ui.Button("StartButton", panel, "Start", () => menu.StartButton(SceneManagerLast()));
            panel.gameObject.AddComponent<CheckerManager>().Set("_selectableElements", new List<Selectable> { start });

            // The launcher exchange: the MCT module's patient parameters are these two fields. Opening
            // the MCT tab imports the launcher's values, an edited field is written back to Input.json.
            var handler = panel.gameObject.AddComponent<CommunicationManagerHandler>();
            var module = new CommunicationModule("Motor Control Test");
            foreach (var field in new[] { (height, "Taille du patient", "Patient height"), (age, "Âge du patient", "Patient age") })
            {
                var parameter = new CommunicationParameter(new DictionaryStringString { { "French", field.Item2 }, { "English", field.Item3 } },
                    uiComponents: new List<UnityEngine.Object> { field.Item1 }, suffix: field.Item1 == height ? "cm" : "");
                module.Parameters[parameter.Id] = parameter;
                field.Item1.onEndEdit.AddPersistentListener(new UnityEngine.Events.UnityAction<string>(_ => handler.RefreshInputFile()));
            }
            handler.CommunicationModules = new List<CommunicationModule> { module };
            menu.content_button.Find("Button_MCT").GetComponent<Button>().onClick.AddPersistentListener(new UnityEngine.Events.UnityAction(handler.ImportInputValuesToModule));
        }

        static int SceneManagerLast() => UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings - 1;
    }
}
