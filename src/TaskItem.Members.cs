internal abstract partial class TaskItem
{
    public bool IsCompleted => IsDone;

    /// <summary>Waits up to timeout milliseconds (0 polls) and tells whether the task is done (WaitUntilDone).</summary>
    public bool Wait(int timeout) => WaitUntilDone(timeout);

    /// <summary>Lets go of the task: clearing its lock ends the waits of a persistent worker on its holders.</summary>
    public void Dispose()
    {
        lockObj = null;
    }
}

internal abstract partial class TaskItemResult<T0>
{
    /// <summary>The task's result; with throwing set a failed task throws its error (Finish).</summary>
    public T0 GetResult(bool throwing) => Finish(throwing);
}
