using System;

[Serializable]
public class DictionaryStringString : SerializableDictionary<string, string>
{
}
