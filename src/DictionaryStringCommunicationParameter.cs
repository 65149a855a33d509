/*
 * Concrete serializable string-to-CommunicationParameter dictionary used for module parameter
 * tables.
 */
using System;

[Serializable]
public class DictionaryStringCommunicationParameter : SerializableDictionary<string, CommunicationParameter>
{
    public DictionaryStringCommunicationParameter() :
        base()
    {

    }
}
