/*
 * Describes one exercise input (Parameter) and one exercise output (Result) as loaded data: a type
 * string, a unit string, a display name and a default. Parameter adds a range, a step and options,
 * plus a value that falls back to the default until it is set. Both map their type string to a C#
 * Type and their unit string to the Units enum that Conversion's methods take.
 */
using System;
using UnityEngine;
using LorreNix.GPv3Integration.Settings;

namespace LorreNix.GPv3Integration
{
    [Serializable]
    public class Parameter
    {
        [Serializable]
        public class GPv2
        {
            public string key;
            public int parameterType;
        }

        public GPv2 gpv2;
        public string type;
        public object @default = null;
        public float min = 0;
        public float max;
        public string unit;
        public string displayName;
        public float step;
        public System.Collections.Generic.Dictionary<string, string> options;

        private object _value = null;

        public object value
        {
            // Reading returns _value when it is set and @default otherwise, so assigning null
            // restores the default.
            get { return _value ?? @default; }
            set { _value = value; }
        }

        /// <summary>
        /// Declared without override, this hides object.GetType, so a call through an object
        /// reference still returns the runtime type.
        /// </summary>
        public Type GetType()
        {
            // Only "int", "float" and "bool" are recognised; any other string logs an error and
            // yields typeof(object).
            switch (this.type)
            {
                case "int":
                    return typeof(int);
                case "float":
                    return typeof(float);
                case "bool":
                    return typeof(bool);
                default:
                    Debug.LogError("Cannot convert " + type + " to a standard C# type, please add a new option.");
                    return typeof(object);
            }
        }

        public Units GetUnit()
        {
            // Maps the unit string through EnumParser, with Custom supplied as the default.
            return EnumParser.Parse(unit, Units.Custom);
        }

        public override string ToString()
        {
            // Prints the effective value, the type string and the mapped Type, e.g. "5 as
            // int(System.Int32)".
            return value + " as " + type + "(" + GetType() + ")";
        }
    }

    [Serializable]
    public class Result
    {
        public string type;
        public object @default = null;
        public string unit;
        public string displayName;

        public Type GetType()
        {
            switch (this.type)
            {
                case "int":
                    return typeof(int);
                case "float":
                    return typeof(float);
                case "bool":
                    return typeof(bool);
                default:
                    Debug.LogError("Cannot convert " + type + " to a standard C# type, please add a new option.");
                    return typeof(object);
            }
        }

        public Units GetUnit()
        {
            return EnumParser.Parse(unit, Units.Custom);
        }

        public override string ToString()
        {
            // Result holds no value of its own, so the default is printed.
            return @default + " as " + type + "(" + GetType() + ")";
        }
    }
}
