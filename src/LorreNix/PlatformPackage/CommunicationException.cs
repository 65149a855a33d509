using System;

namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// A message could not be sent to a device.
    /// </summary>
    public class CommunicationException : Exception
    {
        public CommunicationException(string message) : base(message)
        {
        }
    }
}
