/*
 * Holds the session's parameter manager, created empty with every instance.
 */
using System;

namespace LorreNix.Parameters
{
    [Serializable]
    public class SessionParametersManager
    {
        public ParameterManager ParameterManager = new ParameterManager();
    }
}
