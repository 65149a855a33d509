/*
 * Describes one exchangeable parameter: its localized names, where its value comes from (a UI
 * control, a SliderBlock, a SliderBlockV2 or script methods found by name), and the metadata
 * copied into an AParameter. Every constructor gives the instance a new GUID Id, copies included,
 * and equality compares only that Id. Every constructor also pads UIComponents with nulls so it
 * can be indexed by any ParameterUIComponentType value.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.Parameters;

[Serializable]
public class CommunicationParameter
{
    /// <summary>
    /// A random GUID in "N" format (32 hex digits, no hyphens), regenerated by each constructor.
    /// Equals compares nothing else.
    /// </summary>
    public string Id;

    /// <summary>
    /// Keyed by language. The handler uses the "French" entry as the parameter's key in both
    /// directions.
    /// </summary>
    public DictionaryStringString Name;

    /// <summary>
    /// Chooses between reading a UI control, selected by UIType, and calling methods on
    /// ScriptReference.
    /// </summary>
    public ParameterStatusType StatusType;

    //Type de méthode que fait le paramètre --
    //Split in 1/ module & business /1
    //Status Type
    public ParameterUIComponentType UIType;

    public string FSMStringName;

    public MonoBehaviour ScriptReference;
    /// <summary>
    /// The handler looks this up as a public instance method that returns void and takes one
    /// object.
    /// </summary>
    public string ImportMethodName;
    /// <summary>
    /// The handler looks this up as a public instance method with return type object and no
    /// arguments.
    /// </summary>
    public string ExportMethodName;

    //Paramètre d'affichage de la description --
    //UI Content
    public List<UnityEngine.Object> UIComponents;

    //Special (SliderBlock)
    public SliderBlock SliderBlock;
    //Special (SliderBlockV2)
    public SliderBlockV2 SliderBlockV2;

    //Paramètre d'import --
    //Required parameter &&
    //Value
    public bool Visibility;

    public AParameter.Type ParamType;
    public string Prefix;
    public string Suffix;

    public bool IsDirector;

    public int Order;

    public CommunicationParameter()
    {
        Id = Guid.NewGuid().ToString("N");

        Name = new DictionaryStringString();

        StatusType = ParameterStatusType.UI_COMPONENT;
        UIType = ParameterUIComponentType.INPUTFIELD;

        FSMStringName = "";

        ScriptReference = null;
        ImportMethodName = null;
        ExportMethodName = null;

        UIComponents = new List<UnityEngine.Object>();
        // Loops up to and including the highest enum value, so if that value were 7 the list would
        // get 8 slots, indices 0 to 7.
        for (int counter = 0; counter <= Enum.GetValues(typeof(ParameterUIComponentType)).Cast<int>().Max(); counter++)
        {
            UIComponents.Add(null);
        }

        SliderBlock = null;

        Visibility = true;
        ParamType = AParameter.Type.String;
        Prefix = "";
        Suffix = "";

        IsDirector = false;

        Order = 100;
    }

    public CommunicationParameter(
        DictionaryStringString name,
        ParameterStatusType statusType = ParameterStatusType.UI_COMPONENT,
        ParameterUIComponentType uiType = ParameterUIComponentType.INPUTFIELD,
        string fsmStringName = "",
        MonoBehaviour scriptReference = null,
        string importMethodName = "",
        string exportMethodName = "",
        List<UnityEngine.Object> uiComponents = null,
        SliderBlock special = null,
        bool visibility = true,
        AParameter.Type paramType = AParameter.Type.String,
        string prefix = "",
        string suffix = "",
        bool isDirector = false,
        int order = 100)
    {
        Id = Guid.NewGuid().ToString("N");

        Name = new DictionaryStringString();
        if (name != null)
            foreach (KeyValuePair<string, string> p in name)
            {
                Name.Add(p.Key.Clone() as string, p.Value.Clone() as string);
            }

        StatusType = statusType;
        UIType = uiType;

        FSMStringName = fsmStringName?.Clone() as string ?? "";

        ScriptReference = scriptReference;
        ImportMethodName = importMethodName?.Clone() as string ?? "";
        ExportMethodName = exportMethodName?.Clone() as string ?? "";

        // The caller's list is copied, not kept. The padding loop below only appends, so a longer
        // list keeps its extra entries and a shorter one is padded.
        UIComponents = uiComponents != null ? new List<UnityEngine.Object>(uiComponents) : new List<UnityEngine.Object>();
        // The special argument fills SliderBlock only; this constructor does not set
        // SliderBlockV2.
        SliderBlock = special;

        Visibility = visibility;
        ParamType = paramType;
        Prefix = prefix?.Clone() as string ?? "";
        Suffix = suffix?.Clone() as string ?? "";

        IsDirector = isDirector;

        Order = order;

        for (int counter = UIComponents.Count; counter <= Enum.GetValues(typeof(ParameterUIComponentType)).Cast<int>().Max(); counter++)
        {
            UIComponents.Add(null);
        }
    }

    /// <summary>
    /// Copy Constructor
    /// </summary> 
    public CommunicationParameter(CommunicationParameter other)
    {
        // A copy gets its own Id, so it never compares equal to its source.
        Id = Guid.NewGuid().ToString("N");

        Name = new DictionaryStringString();
        if (other.Name != null)
            foreach (KeyValuePair<string, string> p in other.Name)
            {
                // Name entries go into a new dictionary. Scene references such as ScriptReference,
                // both slider blocks and the elements of UIComponents stay shared with the source.
                Name.Add(p.Key.Clone() as string, p.Value.Clone() as string);
            }

        StatusType = other.StatusType;
        UIType = other.UIType;

        FSMStringName = other.FSMStringName?.Clone() as string ?? "";

        ScriptReference = other.ScriptReference;
        ImportMethodName = other.ImportMethodName?.Clone() as string ?? "";
        ExportMethodName = other.ExportMethodName?.Clone() as string ?? "";

        UIComponents = other.UIComponents != null ? new List<UnityEngine.Object>(other.UIComponents) : new List<UnityEngine.Object>();
        SliderBlock = other.SliderBlock;
        SliderBlockV2 = other.SliderBlockV2;

        Visibility = other.Visibility;
        ParamType = other.ParamType;
        Prefix = other.Prefix?.Clone() as string ?? "";
        Suffix = other.Suffix?.Clone() as string ?? "";

        IsDirector = other.IsDirector;

        Order = other.Order;

        for (int counter = UIComponents.Count; counter <= Enum.GetValues(typeof(ParameterUIComponentType)).Cast<int>().Max(); counter++)
        {
            UIComponents.Add(null);
        }
    }

    public CommunicationParameter Clone()
    {
        return new CommunicationParameter(this);
    }

    public static bool operator ==(CommunicationParameter parameter, CommunicationParameter other)
    {
        // Casting to object compares references directly instead of calling this operator again.
        // Two nulls are equal; one null and one instance are not.
        if ((object)parameter == null)
            return ((object)other == null);
        return parameter.Equals(other);
    }
    public static bool operator !=(CommunicationParameter parameter, CommunicationParameter other)
    {
        return !(parameter == other);
    }

    /// <summary>
    /// Two parameters are equal when they have the same runtime type and the same Id, whatever
    /// their other fields hold.
    /// </summary>
    public override bool Equals(object obj)
    {
        // If parameter is null or of another type return false.
        if (obj == null || GetType() != obj.GetType())
        {
            return false;
        }

        CommunicationParameter cp = obj as CommunicationParameter;

        return Id == cp.Id;
    }

    public override int GetHashCode()
    {
        // XORs the field hashes, with null references counting as 0. Name and UIComponents
        // contribute their own object hash codes, not their contents.
        return Id.GetHashCode() ^
            Name.GetHashCode() ^
            StatusType.GetHashCode() ^
            UIType.GetHashCode() ^
            FSMStringName.GetHashCode() ^
            (ScriptReference?.GetHashCode() ?? 0) ^
            (ImportMethodName?.GetHashCode() ?? 0) ^
            (ExportMethodName?.GetHashCode() ?? 0) ^
            UIComponents.GetHashCode() ^
            (SliderBlock?.GetHashCode() ?? 0) ^
            Visibility.GetHashCode() ^
            ParamType.GetHashCode() ^
            Prefix.GetHashCode() ^
            Suffix.GetHashCode() ^
            IsDirector.GetHashCode() ^
            Order.GetHashCode();
    }
}
