/*
 * Moves parameter values between on-screen controls and one shared CommunicationManager, whose
 * input and output settings are stored in Input.json and Output.json in the folder above
 * Application.dataPath. RefreshDataFromLocalSettings reads the selected module's controls, or the
 * export methods on its scripts, into a settings object. ImportInputValuesToModule goes the other
 * way and pushes imported values back into those controls or import methods. Both methods find the
 * module by the part of SelectedModule before the first ';' and match parameters by their "French"
 * name. The file-based entry points act only while a gp.lock file exists in that same folder, and
 * Start must run first because it creates the static manager and loads Input.json.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using System;
using System.Reflection;
using Newtonsoft.Json;
using LorreNix.Parameters;

public class CommunicationManagerHandler : MonoBehaviour
{
    /// <summary>
    /// The modules the user can select, each holding its parameters keyed by string. Start replaces
    /// a null list with an empty one.
    /// </summary>
    public List<CommunicationModule> CommunicationModules;

    /// <summary>
    /// Optional. When set, the checked toggle under its first panel, or its first dropdown, adds a
    /// ";suffix" to the module name stored in the settings.
    /// </summary>
    public ModuleSettingsChecker ModuleSettingsChecker;

    /// <summary>
    /// Static, so every handler shares one manager. Start creates it only while it is still null.
    /// </summary>
    public static CommunicationManager CommunicationManagerInstance { get; private set; }

    /// <summary>
    /// Rafraîchie les paramètres donnés avec les valeurs actuelles de l'application
    /// </summary>
    void RefreshDataFromLocalSettings(CommunicationSettings settings, bool refreshSelectedModuleName = true)
    {
        // Returns without changes when there are no modules or no settings. Otherwise it rebuilds
        // the settings' parameter table from the chosen module. Each parameter with a "French"
        // name gets a fresh AParameter, and its Content is then read from the matching UI control
        // or from the script's export method.
        if(CommunicationModules == null || settings == null)
        {
            return;
        }
        // Only the text before the first ';' names the module, so "Gait;Easy" gives "Gait". A null
        // SelectedModule leaves the name null.
        string selectedModuleName = settings.SelectedModule?.Split(';')[0];

        CommunicationModule settingsSelectedModule = CommunicationModules.Find(x => x.Name == selectedModuleName);
        // An unknown or missing module name falls back to the first module in the list, and that
        // name is also the one written back below.
        if (settingsSelectedModule == null && CommunicationModules != null && CommunicationModules.Count > 0)
        {
            selectedModuleName = CommunicationModules[0].Name;
            settingsSelectedModule = CommunicationModules.Find(x => x.Name == selectedModuleName);
            if(settingsSelectedModule == null)
            {
                return;
            }
        }
        if (settingsSelectedModule == null)
        {
            return;
        }
        // RefreshOutputFile passes false, so the output keeps the module string copied from the
        // input file.
        if(refreshSelectedModuleName)
        {
            string panel = "";
            if (ModuleSettingsChecker != null)
            {
                if (ModuleSettingsChecker.panels.Length > 0)
                {
                    // Every child whose Toggle is on overwrites panel, so the last checked child
                    // in hierarchy order wins.
                    foreach (Transform t in ModuleSettingsChecker.panels[0].transform)
                    {
                        Debug.Log(t.name + " " + t.GetComponent<Toggle>()?.isOn);
                        if (t.GetComponent<Toggle>() != null && t.GetComponent<Toggle>().isOn)
                        {
                            panel = ";" + t.gameObject.name;
                        }
                    }
                }
                // A dropdown, when there is one, overrides any toggle choice with its selected
                // index. For example, module "Gait" with index 2 is stored as "Gait;2".
                if (ModuleSettingsChecker.dropdowns.Length > 0)
                {
                    panel = ";" + ModuleSettingsChecker.dropdowns[0].GetComponent<Dropdown>().value;
                }
            }
            settings.SelectedModule = selectedModuleName?.Clone() as string + panel;

        }
        // The table is cleared first, so it ends up holding only this module's parameters. Entries
        // left by an earlier module or an earlier call do not survive.
        settings.Settings.SessionParametersManager.ParameterManager.Parameters.Clear();

        SessionParametersManager target = settings.Settings.SessionParametersManager;

        foreach (KeyValuePair<string, CommunicationParameter> p in settingsSelectedModule.Parameters)
        {
            CommunicationParameter cp = p.Value;
            if (cp == null)
                continue;

            // The localized names are copied, so the stored AParameter gets its own dictionary
            // instead of sharing the module's.
            DictionaryStringString newName = new DictionaryStringString();
            foreach (KeyValuePair<string, string> pName in cp.Name)
            {
                newName.Add(pName.Key.Clone() as string, pName.Value.Clone() as string);
            }

            // The French name is the table key, and the import side matches on it too, so
            // parameters without one are skipped entirely. A later parameter with the same French
            // name replaces an earlier one.
            if (cp.Name.ContainsKey("French"))
            {
                target.ParameterManager.Parameters[p.Value.Name["French"]] = new AParameter(newName, null, p.Value.Visibility, p.Value.ParamType, p.Value.Suffix, p.Value.Prefix, p.Value.IsDirector);
            }
            else
            {
                continue;
            }

            // The AParameter starts with null Content. Each branch below fills it only when its
            // control is present, so a missing control leaves Content null.
            switch (cp.StatusType)
            {
                case ParameterStatusType.UI_COMPONENT:
                    ParameterUIComponentType type = cp.UIType;
                    switch (type)
                    {
                        case ParameterUIComponentType.INPUTFIELD:
                            // UIComponents is indexed by the enum's integer value.
                            // CommunicationParameter pads that list with nulls so that every such
                            // index exists.
                            InputField inputField = cp.UIComponents[(int)ParameterUIComponentType.INPUTFIELD] as InputField;
                            if (inputField != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                // An empty comfort-rating field removes that entry instead of
                                // storing an empty string. The continue then moves on to the next
                                // module parameter.
                                if (inputField.text == "" && p.Value.Name["French"] == "Note de confort")
                                {
                                    target.ParameterManager.Parameters.Remove("Note de confort");
                                    continue;
                                }
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = inputField.text;
                            }
                            break;
                        case ParameterUIComponentType.TEXT:
                            Text text = cp.UIComponents[(int)ParameterUIComponentType.TEXT] as Text;
                            if (text != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = text.text;
                            }
                            break;
                        case ParameterUIComponentType.DROPDOWN:
                            Dropdown dropdown = cp.UIComponents[(int)ParameterUIComponentType.DROPDOWN] as Dropdown;
                            if (dropdown != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                // The option texts are stored together with the selected index, so
                                // the exported value can be read without the control.
                                List<string> options = new List<string>();
                                for (int i = 0; i < dropdown.options.Count; i++)
                                {
                                    options.Add(dropdown.options[i].text);
                                }
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new DropdownInfo(dropdown.value, options);
                            }
                            break;
                        case ParameterUIComponentType.TOGGLE:
                            Toggle toggle = cp.UIComponents[(int)ParameterUIComponentType.TOGGLE] as Toggle;
                            if (toggle != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = toggle.isOn;
                            }
                            break;
                        case ParameterUIComponentType.SWITCH:
                            Switch switchComponent = cp.UIComponents[(int)ParameterUIComponentType.SWITCH] as Switch;
                            if (switchComponent != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = switchComponent.isOn;
                            }
                            break;
                        case ParameterUIComponentType.SLIDER:
                            Slider slider = cp.UIComponents[(int)ParameterUIComponentType.SLIDER] as Slider;
                            if (slider != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new SliderInfo(slider.minValue, slider.maxValue, slider.value, slider.wholeNumbers);
                            }
                            break;
                        case ParameterUIComponentType.SLIDERBLOCK_Value:
                            SliderBlock sliderBlock = cp.SliderBlock;
                            if (sliderBlock != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                // The range and value come from the SliderBlock's getters, while
                                // the whole-number flag comes from its attached Unity Slider.
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new SliderInfo(sliderBlock.GetMinValue(), sliderBlock.GetMaxValue(), sliderBlock.GetValue(), sliderBlock.Slider_AttachedSlider.wholeNumbers);
                            }
                            break;
                        case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                            SliderBlock percentageSliderBlock = cp.SliderBlock;
                            if (percentageSliderBlock != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                // Same as the value block, but in the block's percentage scale.
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new SliderInfo(percentageSliderBlock.GetMinPercentageValue(), percentageSliderBlock.GetMaxPercentageValue(), percentageSliderBlock.GetPercentage(), percentageSliderBlock.Slider_AttachedSlider.wholeNumbers);
                            }
                            else
                            {
                                Debug.LogError("Can't create " + p.Value.Name["French"] + " : null = " + (percentageSliderBlock == null).ToString());
                            }
                            break;
                        case ParameterUIComponentType.SLIDERBLOCK_V2:
                            SliderBlockV2 sliderBlockV2 = cp.SliderBlockV2;
                            if (sliderBlockV2 != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new SliderInfo(sliderBlockV2.Min, sliderBlockV2.Max, sliderBlockV2.Value, sliderBlockV2.UseDiscreteSteps);
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case ParameterStatusType.MONOBEHAVIOUR:
                    {
                        // This uses UnityEngine.Object's bool conversion, which is false both for
                        // null and for a destroyed object.
                        if (cp.ScriptReference)
                        {
                            // Looks up a public instance method named ExportMethodName with return
                            // type object, through the GetMethods extension. Whatever that method
                            // returns becomes Content unchanged.
                            MethodInfo methodInfo = GetMethodInfoFromName(cp.ScriptReference, cp.ExportMethodName, typeof(object), null, BindingFlags.Instance | BindingFlags.Public);

                            if (methodInfo != null)
                            {

                                // The method is called with no arguments. When no such method is
                                // found, Content stays null.
                                object returnVal = methodInfo.Invoke(cp.ScriptReference, new object[] { });
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = returnVal;
                            }

                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Writes the current UI values into the shared input settings, including the selected module
    /// and panel suffix, and saves them to Input.json. Does nothing without gp.lock.
    /// </summary>
    public void RefreshInputFile()
    {
        if (File.Exists(Application.dataPath + "/../gp.lock"))
        {
            RefreshDataFromLocalSettings(CommunicationManagerInstance.InputSettings);
            CommunicationManagerInstance.SerializeInputSettings(Application.dataPath + "/../Input.json");
        }
    }

    /// <summary>
    /// Rereads Input.json and builds a fresh output settings object that copies only the selected
    /// module and patient strings from it. It then fills that object's parameters from the UI and
    /// saves it as Output.json.
    /// </summary>
    public void RefreshOutputFile()
    {
        if (File.Exists(Application.dataPath + "/../gp.lock"))
        {
            // The input is reloaded from disk, so the output starts from the file's module and
            // patient and not from values held in memory.
            CommunicationManagerInstance.InputSettings = CommunicationManager.ImportClass(Application.dataPath + "/../Input.json", typeof(CommunicationSettings), false) as CommunicationSettings;
            CommunicationManagerInstance.OutputSettings = new CommunicationSettings();
            // A null module or patient string becomes "" in the output.
            CommunicationManagerInstance.OutputSettings.SelectedModule = CommunicationManagerInstance.InputSettings.SelectedModule != null ? CommunicationManagerInstance.InputSettings.SelectedModule.Clone() as string : "";
            CommunicationManagerInstance.OutputSettings.SelectedPatient = CommunicationManagerInstance.InputSettings.SelectedPatient != null ? CommunicationManagerInstance.InputSettings.SelectedPatient.Clone() as string : "";
            RefreshDataFromLocalSettings(CommunicationManagerInstance.OutputSettings, false);
            CommunicationManagerInstance.SerializeOutputSettings(Application.dataPath + "/../Output.json");
        }
    }

    /// <summary>
    /// Leaves the signature filtering to the GetMethods extension on MonoBehaviour. Returns the
    /// first method whose name matches, or null when none does.
    /// </summary>
    public MethodInfo GetMethodInfoFromName(MonoBehaviour scriptReference, string methodName, Type returnType, Type[] paramTypes, BindingFlags flags)
    {
        return scriptReference.GetMethods(returnType, paramTypes, flags).Find(x => x.Name == methodName);
    }

    /// <summary>
    /// Importe les valeurs contenues dans l'instance CommunicationManager Input dans le module correspondant
    /// </summary>
    public void ImportInputValuesToModule()
    {
        // Needs gp.lock, a module list, the manager and its input settings. If any of these is
        // missing, nothing is changed.
        if (!File.Exists(Application.dataPath + "/../gp.lock") || CommunicationModules == null || CommunicationManagerInstance == null || CommunicationManagerInstance.InputSettings == null)
        {
            return;
        }

        CommunicationModule selectedModule = null;

        // Picks the first module whose name equals the SelectedModule text before ';', so any
        // panel suffix is ignored here. With no match, nothing is imported.
        for (int i = 0; i < CommunicationModules.Count; i++)
        {
            Debug.Log(CommunicationModules[i].Name + " X " + CommunicationManagerInstance.InputSettings.SelectedModule);
            if (CommunicationModules[i].Name == CommunicationManagerInstance.InputSettings.SelectedModule?.Split(';')[0])
            {
                selectedModule = CommunicationModules[i];
                break;
            }
        }

        if (selectedModule == null)
        {
            return;
        }
        Debug.Log("Import values");
        // Every imported parameter is compared against every module parameter, so one value
        // reaches each module parameter that shares its French name.
        foreach (KeyValuePair<string, AParameter> p in CommunicationManagerInstance.InputSettings.Settings.SessionParametersManager.ParameterManager.Parameters)
        {
            foreach (KeyValuePair<string, CommunicationParameter> cp in selectedModule.Parameters)
            {
                // Parameters pair up by French name only; the dictionary keys on either side are
                // never compared.
                if (cp.Value?.Name["French"] != p.Value.Name["French"])
                    continue;

                CommunicationParameter dst = cp.Value;
                if (dst == null)
                    continue;

                switch (dst.StatusType)
                {
                    case ParameterStatusType.UI_COMPONENT:
                        ParameterUIComponentType type = dst.UIType;
                        switch (type)
                        {
                            case ParameterUIComponentType.INPUTFIELD:
                                InputField inputField = dst.UIComponents[(int)ParameterUIComponentType.INPUTFIELD] as InputField;
                                if (inputField != null)
                                {
                                    // Content of any other type leaves the field's current text
                                    // unchanged. The same keep-on-wrong-type rule applies to Text,
                                    // Toggle and Switch below.
                                    inputField.text = p.Value.Content is string ? p.Value.Content as string : inputField.text;
                                }
                                break;
                            case ParameterUIComponentType.TEXT:
                                Text text = dst.UIComponents[(int)ParameterUIComponentType.TEXT] as Text;
                                if (text != null)
                                {
                                    text.text = p.Value.Content is string ? p.Value.Content as string : text.text;
                                }
                                break;
                            case ParameterUIComponentType.DROPDOWN:
                                Dropdown dropdown = dst.UIComponents[(int)ParameterUIComponentType.DROPDOWN] as Dropdown;
                                // Composite values read back through Json.NET arrive as JObject,
                                // so they are converted to DropdownInfo here. Only the selected
                                // index is applied, not the stored option list.
                                if ((p.Value.Content as JObject) != null)
                                {
                                    DropdownInfo dropdownInfo = ((JObject)p.Value.Content).ToObject<DropdownInfo>();
                                    if (dropdownInfo != null && dropdown != null)
                                    {
                                        dropdown.value = dropdownInfo.IndexSelected;
                                    }
                                }
                                break;
                            case ParameterUIComponentType.TOGGLE:
                                Toggle toggle = dst.UIComponents[(int)ParameterUIComponentType.TOGGLE] as Toggle;
                                if (toggle != null)
                                {
                                    toggle.isOn = p.Value.Content is bool ? (bool)p.Value.Content : toggle.isOn;
                                }
                                break;
                            case ParameterUIComponentType.SWITCH:
                                Switch switchComponent = dst.UIComponents[(int)ParameterUIComponentType.SWITCH] as Switch;
                                if (switchComponent != null)
                                {
                                    switchComponent.isOn = p.Value.Content is bool ? (bool)p.Value.Content : switchComponent.isOn;
                                }
                                break;
                            case ParameterUIComponentType.SLIDER:
                                Slider slider = dst.UIComponents[(int)ParameterUIComponentType.SLIDER] as Slider;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>();
                                    if (sliderInfo != null && slider != null)
                                    {
                                        // Maps the stored value onto the slider's 0–1 range. For
                                        // example, BeginValue 0, EndValue 10 and DefaultValue 2.5
                                        // give 0.25. The slider's own min and max are left as they
                                        // are.
                                        slider.normalizedValue = (sliderInfo.DefaultValue - sliderInfo.BeginValue) / (sliderInfo.EndValue - sliderInfo.BeginValue);
                                        slider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // A plain string is parsed as a float using the current
                                        // culture. Non-string content sets 0, and a parse failure
                                        // is swallowed, so the slider keeps its value.
                                        slider.value = p.Value.Content is string ? float.Parse(p.Value.Content as string) : 0f;
                                    }
                                    catch
                                    {

                                    }
                                }
                                break;
                            case ParameterUIComponentType.SLIDERBLOCK_Value:
                                SliderBlock sliderBlock = dst.SliderBlock;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>();
                                    if (sliderInfo != null && sliderBlock != null)
                                    {
                                        // The attached slider's limits are reset from the block's
                                        // own getters before the value is set. The imported
                                        // BeginValue and EndValue are not used for this.
                                        sliderBlock.Slider_AttachedSlider.minValue = sliderBlock.GetMinValue();
                                        sliderBlock.Slider_AttachedSlider.maxValue = sliderBlock.GetMaxValue();
                                        Debug.Log(sliderBlock.name + " :" + sliderBlock.Slider_AttachedSlider.minValue + "--/" + sliderBlock.Slider_AttachedSlider.maxValue);
                                        Debug.Log(p.Key);
                                        // A JObject that contains "IndexSelected" was saved as
                                        // dropdown data. In that case the selected option's text
                                        // is parsed as the value after any degree sign is removed,
                                        // so options ["30°","45°"] with index 1 give 45.
                                        if (!p.Value.Content.ToString().Contains("IndexSelected"))
                                        {
                                            sliderBlock.SetValue(sliderInfo.DefaultValue);
                                        }
                                        else
                                        {
                                            sliderBlock.SetValue(float.Parse((((JObject)p.Value.Content).ToObject<DropdownInfo>().Options[((JObject)p.Value.Content).ToObject<DropdownInfo>().IndexSelected]).Replace("°", "")));
                                        }
                                        sliderBlock.Slider_AttachedSlider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        // Without a JObject, a string is parsed and set. Any
                                        // exception in this block, including one from the parse
                                        // inside the log line, ends the block silently.
                                        sliderBlock.Slider_AttachedSlider.minValue = sliderBlock.GetMinValue();
                                        sliderBlock.Slider_AttachedSlider.maxValue = sliderBlock.GetMaxValue();
                                        Debug.Log(sliderBlock.name + " :" + sliderBlock.Slider_AttachedSlider.minValue + "--/" + sliderBlock.Slider_AttachedSlider.maxValue);
                                        sliderBlock.SetValue(p.Value.Content is string ? float.Parse(p.Value.Content as string) : 0f);
                                        Debug.Log("Value of slider block" + sliderBlock.name + " :" + float.Parse(p.Value.Content as string) + " -> " + sliderBlock.GetValue());

                                    }
                                    catch
                                    {

                                    }
                                }
                                break;
                            case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                                SliderBlock percentageSliderBlock = dst.SliderBlock;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>();
                                    if (sliderInfo != null && percentageSliderBlock != null)
                                    {
                                        // Percentage blocks take their range and value straight
                                        // from the imported SliderInfo, in this order: minimum,
                                        // maximum, then percentage.
                                        percentageSliderBlock.SetMinPercentageValue(sliderInfo.BeginValue);
                                        percentageSliderBlock.SetMaxPercentageValue(sliderInfo.EndValue);
                                        percentageSliderBlock.SetPercentage(sliderInfo.DefaultValue);
                                        percentageSliderBlock.Slider_AttachedSlider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                break;
                            case ParameterUIComponentType.SLIDERBLOCK_V2:
                                SliderBlockV2 sliderBlockV2 = dst.SliderBlockV2;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>();
                                    if (sliderInfo != null && sliderBlockV2 != null)
                                    {
                                        // All four fields come from the imported SliderInfo, and
                                        // RawValue is assigned after the range.
                                        sliderBlockV2.Min = sliderInfo.BeginValue;
                                        sliderBlockV2.Max = sliderInfo.EndValue;
                                        sliderBlockV2.RawValue = sliderInfo.DefaultValue;
                                        sliderBlockV2.UseDiscreteSteps = sliderInfo.MovePlain;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        break;
                    case ParameterStatusType.MONOBEHAVIOUR:
                        {
                            if (dst.ScriptReference != null)
                            {
                                // The import method must be a public instance method that returns
                                // void and takes one object. It receives Content unconverted, so a
                                // composite value read from JSON is passed as a JObject.
                                MethodInfo methodInfo = GetMethodInfoFromName(dst.ScriptReference, dst.ImportMethodName, typeof(void), new Type[] { typeof(object) }, BindingFlags.Instance | BindingFlags.Public);

                                if (methodInfo != null)
                                {

                                    object returnVal = methodInfo.Invoke(dst.ScriptReference, new object[] { p.Value.Content });
                                }

                            }
                        }
                        break;
                    default:
                        break;
                }

            }
        }
    }

    /// <summary>
    /// Ajoute le module entré en argument à la liste des modules sélectionnables
    /// </summary>
    public void AddCommunicationModule(CommunicationModule module)
    {
        // Appends without checking for an existing name. Lookups by name use the first module that
        // matches.
        CommunicationModules.Add(module);
    }

    /// <summary>
    /// Unity calls this once for the component. Only the first handler to start creates the
    /// manager, with DebugMode on.
    /// </summary>
    private void Start()
    {
        if (CommunicationModules == null)
        {
            CommunicationModules = new List<CommunicationModule>();
        }

        if (CommunicationManagerInstance == null)
        {
            CommunicationManagerInstance = CommunicationManager.CreateInstance();
            CommunicationManagerInstance.DebugMode = true;
            // Input settings are loaded whenever Input.json exists, whether or not gp.lock is
            // present.
            if (File.Exists(Application.dataPath + "/../Input.json"))
            {
                CommunicationManagerInstance.DeserializeInputSettings(CommunicationManager.ReadDataFromFile(Application.dataPath + "/../Input.json"));
            }
        }
    }
}
