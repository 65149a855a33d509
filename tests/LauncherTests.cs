/*
 * Tests the files the launcher shares with the program in the working folder, which EngineTest
 * sets to the test's folder. A gp.lock file there switches launcher mode on. In that mode, opening
 * the MCT tab reads the patient from Input.json, edited fields are written back to it, and
 * quitting saves images and lists them in Output.json. The constructor clears the static
 * CommunicationManagerHandler instance so each test behaves as a new run. The last tests check
 * CommunicationParameter hashing and Clone, and GPv3's typed values, errors, change callback and
 * French names read from a copied SolviraData tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LorreNix.GPv3Integration;
using LorreNix.GPv3Integration.Settings;
using LorreNix.Parameters;
using MCT;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The exchange with the launcher (gp.lock, Input.json, Output.json) and the GPv3 values.</summary>
    public class LauncherTests : EngineTest
    {
        const string Form = "Menu/Panels/Panel_MCT/";

        public LauncherTests()
        {
            // One handler instance per application run: each test is a new run.
            typeof(CommunicationManagerHandler).GetProperty(nameof(CommunicationManagerHandler.CommunicationManagerInstance)).SetValue(null, null);
        }

        /// <summary>
        /// Writes an Input.json for patient P1 in the Motor Control Test module. The height and age
        /// are set as the Content of parameters keyed by their French names, each with French and
        /// English display names.
        /// </summary>
        void WriteInput(string height, string age)
        {
            File.WriteAllText(Folder + "/Input.json", new JObject
            {
                ["SelectedModule"] = "Motor Control Test",
                ["SelectedPatient"] = "P1",
                ["Settings"] = JObject.Parse("{'SessionParametersManager':{'ParameterManager':{'Parameters':{" +
                    "'Taille du patient':{'Name':{'French':'Taille du patient','English':'Patient height'},'Content':'" + height + "'}," +
                    "'Âge du patient':{'Name':{'French':'Âge du patient','English':'Patient age'},'Content':'" + age + "'}}}}}"),
            }.ToString());
        }

        /// <summary>
        /// Reads the Parameters object nested under Settings, SessionParametersManager and
        /// ParameterManager in the named file.
        /// </summary>
        JObject Parameters(string file) => (JObject)JObject.Parse(File.ReadAllText(Folder + "/" + file))["Settings"]["SessionParametersManager"]["ParameterManager"]["Parameters"];

        [Fact]
        public void OpeningTheMctTabImportsThePatientFromInputJsonOnlyWhenStartedByTheLauncher()
        {
            WriteInput("172", "67");
            Load(Player.Scenes.Menu);
            Person("click Menu/Tabs/Button_MCT");
            // Without gp.lock, Input.json is present but ignored, so the form stays empty.
            Assert.Equal("", Find<InputField>(Form + "Height").text);

            File.WriteAllText(Folder + "/gp.lock", "");
            Person("click Menu/Tabs/Button_MCT");
            Assert.Equal("172", Find<InputField>(Form + "Height").text);
            Assert.Equal("67", Find<InputField>(Form + "Age").text);
            Assert.Equal(172f, Variables.Instance.PatientHeight);
            // Age 67 falls in the 60 to 69 range.
            Assert.Equal(AgeRange.From60To69, Variables.Instance.AgeRange);
            // With both values imported, the start button is enabled.
            Assert.True(Find<Button>(Form + "StartButton").interactable);
        }

        [Fact]
        public void AnEditedFieldIsWrittenBackToInputJson()
        {
            File.WriteAllText(Folder + "/gp.lock", "");
            WriteInput("172", "67");
            Load(Player.Scenes.Menu);
            // The module's variant is the toggled child of its first settings panel; a child without a toggle is passed over.
            var checker = Find<CommunicationManagerHandler>("Menu/Panels/Panel_MCT").ModuleSettingsChecker = new GameObject("Checker").AddComponent<ModuleSettingsChecker>();
            checker.panels = new[] { new GameObject("Variants") };
            new GameObject("Title").transform.SetParent(checker.panels[0].transform);
            var standard = new GameObject("Standard").AddComponent<Toggle>();
            standard.transform.SetParent(checker.panels[0].transform);
            standard.isOn = true;

            // Typing in the age field writes Input.json again. The module name gains ";Standard",
            // the age becomes 81, the height gains its "cm" suffix and the patient is kept.
            Person("type " + Form + "Age 81");
            JObject parameters = Parameters("Input.json");
            Assert.Equal("Motor Control Test;Standard", (string)JObject.Parse(File.ReadAllText(Folder + "/Input.json"))["SelectedModule"]);
            Assert.Equal("81", (string)parameters["Âge du patient"]["Content"]);
            Assert.Equal("cm", (string)parameters["Taille du patient"]["Suffix"]);
            Assert.Equal("P1", (string)JObject.Parse(File.ReadAllText(Folder + "/Input.json"))["SelectedPatient"]);
        }

        [Fact]
        public void QuittingInGpModeSavesTheImagesAndListsThemInOutputJson()
        {
            File.WriteAllText(Folder + "/gp.lock", "");
            WriteInput("172", "67");
            LoadExercise();
            Frames(2);
            Quit();

            JObject parameters = Parameters("Output.json");
            // Output.json lists exactly two images, in this order.
            Assert.Equal(new[] { "Tableau", "Graphiques" }, parameters.Properties().Select(p => p.Name).ToArray());
            // The Windows-style image folder ends up inside the test folder, the working
            // directory, so the test builds the same path there.
            string images = Folder + "/C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData/Images/";
            foreach (JProperty image in parameters.Properties())
            {
                // Each entry is a result parameter whose Content is the image's file name.
                Assert.Equal((int)AParameter.Type.RESULTPARAMETER, (int)image.Value["ParamType"]);
                Assert.True(File.Exists(images + (string)image.Value["Content"]), (string)image.Value["Content"]);
            }
            Assert.Equal("P1", (string)JObject.Parse(File.ReadAllText(Folder + "/Output.json"))["SelectedPatient"]);
        }

        [Fact]
        public void AParameterHashesWithoutItsOptionalPartsAndItsCopyKeepsThem()
        {
            // A parameter with none of its optional parts set can still be hashed and found in a
            // HashSet.
            var parameter = new CommunicationParameter();
            Assert.Contains(parameter, new HashSet<CommunicationParameter> { parameter });

            parameter.SliderBlockV2 = new GameObject("Slider").AddComponent<SliderBlockV2>();
            // Clone keeps the same SliderBlockV2 reference rather than a new component.
            Assert.Same(parameter.SliderBlockV2, parameter.Clone().SliderBlockV2);
        }

        [Fact]
        public void GPv3ReadsTypedValuesRefusesWrongTypesAndUnknownKeysAndNamesInFrench()
        {
            // Copies the SolviraData tree into the test folder, keeping each file's relative path.
            foreach (string file in Directory.GetFiles(StandIns.Repository + "/src/SolviraData", "*", SearchOption.AllDirectories))
            {
                string copy = Folder + "/SolviraData" + file.Substring((StandIns.Repository + "/src/SolviraData").Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            Directory.CreateDirectory(DataFolder);
            // The language fr in common.settings makes GetName return French names.
            File.WriteAllText(DataFolder + "/common.settings", "{\"localization\":{\"language\":\"fr\",\"dateFormat\":\"dmy\",\"unitSystem\":\"metric\"}}");
            // GPv3's tables start empty, as in a new run: a name or a unit asked first reads the files too.
            typeof(GPv3).TypeInitializer.Invoke(null, null);
            Assert.Equal("Temps de réaction", GPv3.GetName("reaction_time"));
            typeof(GPv3).TypeInitializer.Invoke(null, null);
            Assert.Equal(Units.Time_m, GPv3.GetUnit("sessionDuration"));

            Assert.False(GPv3.GetValue<bool>("limitedDuration"));
            Assert.Equal(10, GPv3.GetValue<int>("sessionDuration"));
            // sessionDuration holds an int, so reading it as a float throws, and the unknown key
            // duration throws a different exception.
            Assert.Throws<InvalidTypeException>(() => GPv3.GetValue<float>("sessionDuration"));
            Assert.Throws<InvalidParameterException>(() => GPv3.GetValue<int>("duration"));

            string changed = null;
            // The callback receives the key of each value changed through SetValue.
            GPv3.OnParameterValueChanged = key => changed = key;
            GPv3.SetValue("sessionDuration", 25);
            Assert.Equal("sessionDuration", changed);
            Assert.Equal(25, GPv3.GetValue<int>("sessionDuration"));

            // The name is read again after the change and is still in French.
            Assert.Equal("Durée de la session", GPv3.GetName("sessionDuration"));
        }
    }
}
