namespace MilaRo.Tasks
{
    /// <summary>
    /// The state of the action operation.
    /// </summary>
    public enum ActionState
    {
        /// <summary>
        /// Starting at 1 leaves 0 as an unset value.
        /// </summary>
        Waiting = 1,
        Working,
        Completed,
        Failed
    }
}
