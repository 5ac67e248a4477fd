/// <summary>
/// Work run by a <see cref="Job"/> thread: Prepare before it starts, Execute on the thread, Begin
/// when a stop is requested.
/// </summary>
internal interface IWorkItem : Disposable
{
    void Prepare();

    void Execute(RunContext context);

    void Begin();
}
