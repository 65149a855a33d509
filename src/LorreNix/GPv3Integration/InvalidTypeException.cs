/*
 * Thrown by GPv3.GetValue and SetValue when a key's stored type differs from the requested type.
 */
using System;

namespace LorreNix.GPv3Integration
{
    public class InvalidTypeException : Exception
    {
        public InvalidTypeException(string message) : base(message)
        {
        }
    }
}
