using System;

/// <summary>
/// A parameter exchanged with the launcher: its names by language and its content (text, bool,
/// dropdown or slider information, or what a script exports).
/// </summary>
[Serializable]
public class AParameter
{
    public enum Type
    {
        String,
        RESULTPARAMETER,
    }

    public DictionaryStringString Name;
    public object Content;
    public bool Visibility;
    public Type ParamType;
    public string Suffix;
    public string Prefix;
    public bool IsDirector;

    public AParameter(DictionaryStringString name, object content, bool visibility, Type paramType, string suffix, string prefix, bool isDirector)
    {
        Name = name;
        Content = content;
        Visibility = visibility;
        ParamType = paramType;
        Suffix = suffix;
        Prefix = prefix;
        IsDirector = isDirector;
    }
}
