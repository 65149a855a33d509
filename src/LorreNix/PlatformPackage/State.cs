/*
 * Platform connection lifecycle states, numbered implicitly from Disabled = 0 up to EmergencyStop
 * = 8.
 */
namespace LorreNix.PlatformPackage
{
    /// <summary>
    /// Enum defining different state platform packet can undergo
    /// </summary>
    public enum State
    {
        Disabled = 0,
        Disconnected,
        Searching,
        Initialization,
        Running,
        ConnectionLost,
        Closing,
        Closed,
        EmergencyStop
    }
}
