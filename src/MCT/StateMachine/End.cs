namespace MCT.StateMachine
{
    /// <summary>
    /// After the last trial: the validation popup shows the end of the assessment (there is no next
    /// translation), from which the person can redo the last trial or quit.
    /// </summary>
    public class End : Validation
    {
        public End(SharedData sharedData) : base(sharedData)
        {
        }

        public override State Process()
        {
            State next = base.Process();
            return next is ConditionChoice && !_sharedData.RedoTrial ? this : next;
        }
    }
}
