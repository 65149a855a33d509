/*
 * Checks the menu scene as the player loads it. The header texts follow the language chosen in
 * common.settings, and the patient form gates the start button and fills Variables. Other tests
 * cover the mapping of ages to the norms' ranges and the reading of devices.settings when only its
 * .tmp copy is complete.
 */
using System.IO;
using LorreNix.GPv3Integration.Settings;
using MCT;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>The main menu and the patient form, as the player starts them.</summary>
    public class MenuTests : EngineTest
    {
        [Fact]
        public void MenuShowsNameVersionAndUdiInTheLanguageOfTheCommonSettings()
        {
            string data = DataFolder;
            Directory.CreateDirectory(data);
            // The language must come from this file before the scene loads, so SetI2Language runs
            // first.
            File.WriteAllText(data + "/common.settings",
                "{\"localization\":{\"language\":\"fr\",\"dateFormat\":\"dmy\",\"unitSystem\":\"metric\"}}");
            CommonSettings.SetI2Language();

            Load(Player.Scenes.Menu);

            Assert.Equal("Plateforme d'équilibre", Find<Text>("Menu/Header/Texts/SoftwareName").text);
            Assert.Equal("Version 1.0.0", Find<Text>("Menu/Header/Texts/SoftwareVersion").text);
            Assert.Equal("IUD : 0000000000001 - v1.0.0", Find<Text>("Menu/Header/Texts/ProductUID").text);
        }

        [Fact]
        public void StartIsEnabledOnlyWhenHeightAndAgeAreValidAndTheyReachVariables()
        {
            Load(Player.Scenes.Menu);
            Button start = Find<Button>("Menu/Panels/Panel_MCT/StartButton");
            Assert.False(start.interactable);

            // An out-of-range height keeps Start disabled even with a valid age.
            Person("type Menu/Panels/Panel_MCT/Height 999");
            Person("type Menu/Panels/Panel_MCT/Age 65");
            Assert.False(start.interactable);

            Person("type Menu/Panels/Panel_MCT/Height 182");
            Assert.True(start.interactable);
            // A valid pair reaches Variables at once: 182 as the height and 65 as its age range.
            Assert.Equal(182f, Variables.Instance.PatientHeight);
            Assert.Equal(AgeRange.From60To69, Variables.Instance.AgeRange);

            // Clearing the age disables Start again.
            Person("type Menu/Panels/Panel_MCT/Age ");
            Assert.False(start.interactable);
        }

        [Fact]
        public void AgesMapToTheRangesOfTheNorms()
        {
            // 59 is the last age of 20–59 and 60 the first of 60–69. 85 still maps to 70–79, so
            // the top range has no upper bound here.
            Assert.Equal(AgeRange.From20To59, AgeRangeUtilities.AgeToAgeRange(35));
            Assert.Equal(AgeRange.From20To59, AgeRangeUtilities.AgeToAgeRange(59));
            Assert.Equal(AgeRange.From60To69, AgeRangeUtilities.AgeToAgeRange(60));
            Assert.Equal(AgeRange.From70To79, AgeRangeUtilities.AgeToAgeRange(70));
            Assert.Equal(AgeRange.From70To79, AgeRangeUtilities.AgeToAgeRange(85));
        }

        [Fact]
        public void SettingsWhoseMainCopyIsDamagedAreRecoveredFromTheTmpCopy()
        {
            Directory.CreateDirectory(LocalFolder);
            // The main copy is cut off mid-document and cannot be parsed, while the .tmp copy is
            // complete.
            File.WriteAllText(LocalFolder + "/devices.settings", "{\"devices\": {\"forcePl");
            File.WriteAllText(LocalFolder + "/devices.settings.tmp",
                "{\"devices\":{\"steeringWheel\":\"thrustmaster_t150\",\"forcePlate\":\"amti_plate\",\"dynamicPlatform\":\"motionsystem\"}," +
                "\"KFORCE\":{\"leftBaseline\":{\"frontLeft\":1,\"frontRight\":2,\"rearLeft\":3,\"rearRight\":4},\"rightBaseline\":{\"frontLeft\":0,\"frontRight\":0,\"rearLeft\":0,\"rearRight\":0}}," +
                "\"room\":{\"ceilingHeight\":2.5},\"research\":{\"researchImpulsionDevice\":\"\"}}");

            // Reading the settings takes the .tmp values, such as leftBaseline rearLeft 3. The
            // .tmp file is then removed and its content written over the main copy.
            Assert.Equal(ForcePlateDevice.AMTI_PLATE, DeviceSettings.GetForcePlateDevice());
            Assert.Equal(DynamicPlatformDevice.MOTIONSYSTEM, DeviceSettings.GetDynamicPlatformDevice());
            Assert.Equal(3f, DeviceSettings.Singleton.KFORCE.leftBaseline.rearLeft);
            Assert.False(File.Exists(LocalFolder + "/devices.settings.tmp"));
            Assert.Contains("amti_plate", File.ReadAllText(LocalFolder + "/devices.settings"));
        }
    }
}
