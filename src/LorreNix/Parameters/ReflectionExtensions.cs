using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace LorreNix.Parameters
{
    public static class ReflectionExtensions
    {
        /// <summary>
        /// The script's methods that return <paramref name="returnType"/> and take exactly
        /// <paramref name="paramTypes"/> (no parameter when null).
        /// </summary>
        public static List<MethodInfo> GetMethods(this MonoBehaviour script, Type returnType, Type[] paramTypes, BindingFlags flags)
        {
            Type[] expected = paramTypes ?? Type.EmptyTypes;
            return script.GetType().GetMethods(flags)
                .Where(method => method.ReturnType == returnType && method.GetParameters().Select(p => p.ParameterType).SequenceEqual(expected))
                .ToList();
        }
    }
}
