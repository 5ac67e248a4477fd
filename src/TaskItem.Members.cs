internal abstract partial class TaskItem
{
    public bool IsCompleted => IsDone;

    /// <summary>Waits up to timeout milliseconds (0 polls) and tells whether the task is done (WaitUntilDone).</summary>
    public bool Wait(int timeout) => WaitUntilDone(timeout);
}

internal abstract partial class TaskItemResult<T0>
{
    /// <summary>The task's result; with throwing set a failed task throws its error (Finish).</summary>
    public T0 GetResult(bool throwing) => Finish(throwing);
}
