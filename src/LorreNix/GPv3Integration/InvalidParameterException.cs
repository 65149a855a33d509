/*
 * Signals a key missing from GPv3's loaded parameter or result tables.
 */
using System;

namespace LorreNix.GPv3Integration
{
    public class InvalidParameterException : Exception
    {
        public InvalidParameterException(string message) : base(message)
        {
        }
    }
}
