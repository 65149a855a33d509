/*
 * Base for device-loop states; it casts each state's integer ID to State.
 */
namespace LorreNix.PlatformPackage
{
    public abstract class StaticVRState : StateMachine.State
    {
        public virtual State GetState()
        {
            return (State)GetStateID();
        }
    }
}
