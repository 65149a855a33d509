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
    public List<CommunicationModule> CommunicationModules;

    public ModuleSettingsChecker ModuleSettingsChecker;

    public static CommunicationManager CommunicationManagerInstance { get; private set; }

    /// <summary>
    /// Rafraîchie les paramètres donnés avec les valeurs actuelles de l'application
    /// </summary>
    void _RefreshDataFromLocalSettings(CommunicationSettings settings, bool refreshSelectedModuleName = true)
    {
        if(CommunicationModules == null || settings == null)
        {
            return;
        }
        string selectedModuleName = settings.SelectedModule?.Split(';')[0];

        CommunicationModule settingsSelectedModule = CommunicationModules.Find(x => x.Name == selectedModuleName);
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
        if(refreshSelectedModuleName)
        {
            string panel = "";
            if (ModuleSettingsChecker != null)
            {
                if (ModuleSettingsChecker.panels.Length > 0)
                {
                    foreach (Transform t in ModuleSettingsChecker.panels[0].transform)
                    {
                        Debug.Log(t.name + " " + t.GetComponent<Toggle>()?.isOn);
                        if (t.GetComponent<Toggle>() != null && t.GetComponent<Toggle>().isOn)
                        {
                            panel = ";" + t.gameObject.name;
                        }
                    }
                }
                if (ModuleSettingsChecker.dropdowns.Length > 0)
                {
                    panel = ";" + ModuleSettingsChecker.dropdowns[0].GetComponent<Dropdown>().value;
                }
            }
            settings.SelectedModule = selectedModuleName?.Clone() as string + panel;

        }
        settings.Settings.SessionParametersManager.ParameterManager.Parameters.Clear();

        SessionParametersManager target = settings.Settings.SessionParametersManager;

        foreach (KeyValuePair<string, CommunicationParameter> p in settingsSelectedModule.Parameters)
        {
            CommunicationParameter cp = p.Value;
            if (cp == null)
                continue;

            DictionaryStringString newName = new DictionaryStringString();
            foreach (KeyValuePair<string, string> pName in cp.Name)
            {
                newName.Add(pName.Key.Clone() as string, pName.Value.Clone() as string);
            }

            if (cp.Name.ContainsKey("French"))
            {
                target.ParameterManager.Parameters[p.Value.Name["French"]] = new AParameter(newName, null, p.Value.Visibility, p.Value.ParamType, p.Value.Suffix, p.Value.Prefix, p.Value.IsDirector);
            }
            else
            {
                continue;
            }

            switch (cp.StatusType)
            {
                case ParameterStatusType.UI_COMPONENT:
                    ParameterUIComponentType type = cp.UIType;
                    switch (type)
                    {
                        case ParameterUIComponentType.INPUTFIELD:
                            InputField inputField = cp.UIComponents[(int)ParameterUIComponentType.INPUTFIELD] as InputField;
                            if (inputField != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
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
                            Switch switch2 = cp.UIComponents[(int)ParameterUIComponentType.SWITCH] as Switch;
                            if (switch2 != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = switch2.isOn;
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
                            SliderBlock slider_2 = cp.SliderBlock;
                            if (slider_2 != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new SliderInfo(slider_2.GetMinValue(), slider_2.GetMaxValue(), slider_2.GetValue(), slider_2.Slider_AttachedSlider.wholeNumbers);
                            }
                            break;
                        case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                            SliderBlock sliderB_2 = cp.SliderBlock;
                            if (sliderB_2 != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new SliderInfo(sliderB_2.GetMinPercentageValue(), sliderB_2.GetMaxPercentageValue(), sliderB_2.GetPercentage(), sliderB_2.Slider_AttachedSlider.wholeNumbers);
                            }
                            else
                            {
                                Debug.LogError("Can't create " + p.Value.Name["French"] + " : null = " + (sliderB_2 == null).ToString());
                            }
                            break;
                        case ParameterUIComponentType.SLIDERBLOCK_V2:
                            SliderBlockV2 sliderbv2 = cp.SliderBlockV2;
                            if (sliderbv2 != null && target.ParameterManager.Parameters.ContainsKey(p.Value.Name["French"]))
                            {
                                target.ParameterManager.Parameters[p.Value.Name["French"]].Content = new SliderInfo(sliderbv2.Min, sliderbv2.Max, sliderbv2.Value, sliderbv2.UseDiscreteSteps);
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                case ParameterStatusType.MONOBEHAVIOUR:
                    {
                        if (cp.ScriptReference)
                        {
                            MethodInfo minfo = GetMethodInfoFromName(cp.ScriptReference, cp.ExportMethodName, typeof(object), null, BindingFlags.Instance | BindingFlags.Public);

                            if (minfo != null)
                            {

                                object returnVal = minfo.Invoke(cp.ScriptReference, new object[] { });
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

    public void RefreshInputFile()
    {
        if (File.Exists(Application.dataPath + "/../gp.lock"))
        {
            _RefreshDataFromLocalSettings(CommunicationManagerInstance.InputSettings);
            CommunicationManagerInstance.SerializeInputSettings(Application.dataPath + "/../Input.json");
        }
    }

    public void RefreshOutputFile()
    {
        if (File.Exists(Application.dataPath + "/../gp.lock"))
        {
            CommunicationManagerInstance.InputSettings = CommunicationManager.ImportClass(Application.dataPath + "/../Input.json", typeof(CommunicationSettings), false) as CommunicationSettings;
            CommunicationManagerInstance.OutputSettings = new CommunicationSettings();
            CommunicationManagerInstance.OutputSettings.SelectedModule = CommunicationManagerInstance.InputSettings.SelectedModule != null ? CommunicationManagerInstance.InputSettings.SelectedModule.Clone() as string : "";
            CommunicationManagerInstance.OutputSettings.SelectedPatient = CommunicationManagerInstance.InputSettings.SelectedPatient != null ? CommunicationManagerInstance.InputSettings.SelectedPatient.Clone() as string : "";
            _RefreshDataFromLocalSettings(CommunicationManagerInstance.OutputSettings, false);
            CommunicationManagerInstance.SerializeOutputSettings(Application.dataPath + "/../Output.json");
        }
    }

    public MethodInfo GetMethodInfoFromName(MonoBehaviour scriptReference, string methodName, Type returnType, Type[] paramTypes, BindingFlags flags)
    {
        return scriptReference.GetMethods(returnType, paramTypes, flags).Find(x => x.Name == methodName);
    }

    /// <summary>
    /// Importe les valeurs contenues dans l'instance CommunicationManager Input dans le module correspondant
    /// </summary>
    public void ImportInputValuesToModule()
    {
        if (!File.Exists(Application.dataPath + "/../gp.lock") || CommunicationModules == null || CommunicationManagerInstance == null || CommunicationManagerInstance.InputSettings == null)
        {
            return;
        }

        CommunicationModule selectedModule = null;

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
        foreach (KeyValuePair<string, AParameter> p in CommunicationManagerInstance.InputSettings.Settings.SessionParametersManager.ParameterManager.Parameters)
        {
            foreach (KeyValuePair<string, CommunicationParameter> cp in selectedModule.Parameters)
            {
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
                                Switch switch2 = dst.UIComponents[(int)ParameterUIComponentType.SWITCH] as Switch;
                                if (switch2 != null)
                                {
                                    switch2.isOn = p.Value.Content is bool ? (bool)p.Value.Content : switch2.isOn;
                                }
                                break;
                            case ParameterUIComponentType.SLIDER:
                                Slider slider = dst.UIComponents[(int)ParameterUIComponentType.SLIDER] as Slider;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>() as SliderInfo;
                                    if (sliderInfo != null && slider != null)
                                    {
                                        slider.normalizedValue = (sliderInfo.DefaultValue - sliderInfo.BeginValue) / (sliderInfo.EndValue - sliderInfo.BeginValue);
                                        slider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        slider.value = p.Value.Content is string ? float.Parse(p.Value.Content as string) : 0f;
                                    }
                                    catch
                                    {

                                    }
                                }
                                break;
                            case ParameterUIComponentType.SLIDERBLOCK_Value:
                                SliderBlock sliderB = dst.SliderBlock;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>() as SliderInfo;
                                    if (sliderInfo != null && sliderB != null)
                                    {
                                        sliderB.Slider_AttachedSlider.minValue = sliderB.GetMinValue();
                                        sliderB.Slider_AttachedSlider.maxValue = sliderB.GetMaxValue();
                                        Debug.Log(sliderB.name + " :" + sliderB.Slider_AttachedSlider.minValue + "--/" + sliderB.Slider_AttachedSlider.maxValue);
                                        Debug.Log(p.Key);
                                        if (!p.Value.Content.ToString().Contains("IndexSelected"))
                                        {
                                            sliderB.SetValue(sliderInfo.DefaultValue);
                                        }
                                        else
                                        {
                                            sliderB.SetValue(float.Parse((((JObject)p.Value.Content).ToObject<DropdownInfo>().Options[((JObject)p.Value.Content).ToObject<DropdownInfo>().IndexSelected]).Replace("°", "")));
                                        }
                                        sliderB.Slider_AttachedSlider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        sliderB.Slider_AttachedSlider.minValue = sliderB.GetMinValue();
                                        sliderB.Slider_AttachedSlider.maxValue = sliderB.GetMaxValue();
                                        Debug.Log(sliderB.name + " :" + sliderB.Slider_AttachedSlider.minValue + "--/" + sliderB.Slider_AttachedSlider.maxValue);
                                        sliderB.SetValue(p.Value.Content is string ? float.Parse(p.Value.Content as string) : 0f);
                                        Debug.Log("Value of slider block" + sliderB.name + " :" + float.Parse(p.Value.Content as string) + " -> " + sliderB.GetValue());

                                    }
                                    catch
                                    {

                                    }
                                }
                                break;
                            case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                                SliderBlock sliderB2 = dst.SliderBlock;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>() as SliderInfo;
                                    if (sliderInfo != null && sliderB2 != null)
                                    {
                                        sliderB2.SetMinPercentageValue(sliderInfo.BeginValue);
                                        sliderB2.SetMaxPercentageValue(sliderInfo.EndValue);
                                        sliderB2.SetPercentage(sliderInfo.DefaultValue);
                                        sliderB2.Slider_AttachedSlider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                break;
                            case ParameterUIComponentType.SLIDERBLOCK_V2:
                                SliderBlockV2 sliderB3 = dst.SliderBlockV2;
                                if ((p.Value.Content as JObject) != null)
                                {
                                    SliderInfo sliderInfo = ((JObject)p.Value.Content).ToObject<SliderInfo>() as SliderInfo;
                                    if (sliderInfo != null && sliderB3 != null)
                                    {
                                        sliderB3.Min = sliderInfo.BeginValue;
                                        sliderB3.Max = sliderInfo.EndValue;
                                        sliderB3.RawValue = sliderInfo.DefaultValue;
                                        sliderB3.UseDiscreteSteps = sliderInfo.MovePlain;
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
                                MethodInfo minfo = GetMethodInfoFromName(dst.ScriptReference, dst.ImportMethodName, typeof(void), new Type[] { typeof(object) }, BindingFlags.Instance | BindingFlags.Public);

                                if (minfo != null)
                                {

                                    object returnVal = minfo.Invoke(dst.ScriptReference, new object[] { p.Value.Content });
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
        CommunicationModules.Add(module);
    }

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
            if (File.Exists(Application.dataPath + "/../Input.json"))
            {
                CommunicationManagerInstance.DeserializeInputSettings(CommunicationManager.ReadDataFromFile(Application.dataPath + "/../Input.json"));
            }
        }
    }
}
