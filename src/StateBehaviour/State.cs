/*
 * Declares a state-machine step with Enter, Exit, and Process returning a State.
 */
using MotionSystems;

namespace StateBehaviour
{
    //------------------------------------------------------------------------------
    public interface State
    {
        void Enter();
        State Process();
        void Exit();
    }
}
