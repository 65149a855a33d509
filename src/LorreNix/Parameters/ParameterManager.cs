using System;

namespace LorreNix.Parameters
{
    /// <summary>
    /// The session's parameters, by the name they are given (their French name).
    /// </summary>
    [Serializable]
    public class ParameterManager
    {
        public SerializableDictionary<string, AParameter> Parameters = new SerializableDictionary<string, AParameter>();
    }
}
