/*
 * A named group of CommunicationParameter entries, keyed by string, that the handler selects by
 * Name. The constructors and Clone copy entries into a new dictionary but share the parameter
 * objects themselves, and a null name becomes "".
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CommunicationModule
{
    public string Name;

    public DictionaryStringCommunicationParameter Parameters;
    public CommunicationModule()
    {
        Name = "";
        Parameters = new DictionaryStringCommunicationParameter();
    }
    public CommunicationModule(string name, DictionaryStringCommunicationParameter parameters = null)
    {
        Name = name?.Clone() as string ?? "";
        // Each constructor builds its own dictionary, so Parameters is never null right after
        // construction, even when no parameters are passed.
        Parameters = new DictionaryStringCommunicationParameter();
        if (parameters != null)
            foreach (KeyValuePair<string, CommunicationParameter> p in parameters)
            {
                // Assigning by key means a duplicate key in the source keeps its last value
                // instead of throwing.
                Parameters[p.Key] = p.Value;
            }
    }
    public CommunicationModule(CommunicationModule other)
    {
        Name = other.Name?.Clone() as string ?? "";
        Parameters = new DictionaryStringCommunicationParameter();
        if (other.Parameters != null)
            foreach (KeyValuePair<string, CommunicationParameter> p in other.Parameters)
            {
                Parameters[p.Key] = p.Value;
            }
    }
    public CommunicationModule Clone()
    {
        return new CommunicationModule(this);
    }
}
