namespace MCT.StateMachine
{
    /// <summary>
    /// A step of the exercise. The driver enters it, calls Process every frame, and when Process
    /// returns another state, exits this one before entering the next.
    /// </summary>
    public abstract class State
    {
        protected SharedData _sharedData;

        protected State(SharedData sharedData)
        {
            _sharedData = sharedData;
        }

        public abstract void Enter();

        public abstract State Process();

        public abstract void Exit();
    }
}
