internal abstract partial class DataCache
{
    public void Enter() => EnterLock();

    public void Exit() => ExitLock();
}
