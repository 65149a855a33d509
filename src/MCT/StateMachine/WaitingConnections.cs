/*
 * Polls each frame until MotionVRPlus reports ready and the StaticVR manager is in the Running
 * state, then hands over to ConditionChoice; Enter and Exit do nothing.
 */
using LorreNix.PlatformPackage;

namespace MCT.StateMachine
{
    public class WaitingConnections : State
    {
        public WaitingConnections(SharedData data) : base(data)
        {
        }

        public override void Enter()
        {
        }

        public override void Exit()
        {
        }

        public override State Process()
        {
            if (MotionVRPlusIsRunning() && StaticVRAreRunning())
            {
                return new ConditionChoice(_sharedData);
            }

            return this;
        }

        bool MotionVRPlusIsRunning()
        {
            return MotionVRPlus.IsReady();
        }

        bool StaticVRAreRunning()
        {
            return StaticVR_Manager.GetState() == LorreNix.PlatformPackage.State.Running;
        }
    }
}
