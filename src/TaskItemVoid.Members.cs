internal abstract partial class TaskItemVoid
{
    /// <summary>Waits for the task and rethrows its failure when throwing is set (see <see cref="Finish"/>).</summary>
    public void Wait(bool throwing = true) => Finish(throwing);
}
