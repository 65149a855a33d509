using System;
using System.Collections.Generic;

/// <summary>
/// A dictionary that serializes as a JSON object of its keys.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
