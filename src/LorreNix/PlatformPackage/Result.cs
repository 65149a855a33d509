/*
 * How a device state machine ended, given as the Stop or Quit state's ID: a lost device stops as
 * Disconnected, a closure that timed out quits as Closed.
 */
namespace LorreNix.PlatformPackage
{
    public enum Result
    {
        LostDevice = State.Disconnected,
        Timeout = State.Closed
    }
}
