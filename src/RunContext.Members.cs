internal sealed partial class RunContext
{
    /// <summary>True once the owning job was asked to stop; the work should return soon.</summary>
    public bool IsCancelled => Owner.IsStopRequested;

    public bool QuitRequested => IsCancelled;

    public Job Job => Owner;

    public object Argument => State;
}
