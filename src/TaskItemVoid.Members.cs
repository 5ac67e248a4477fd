internal abstract partial class TaskItemVoid
{
    /// <summary>Waits for the task and rethrows its failure when throwing is set (see <see cref="Finish"/>).</summary>
    public void __n56a9bff1966bb2640c87a1d7(bool throwing = true) => Finish(throwing);
}
