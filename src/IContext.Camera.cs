internal sealed partial class IContext
{
    /// <summary>Runs the domain's deferred work on the calling thread, once per frame.</summary>
    public void Update()
    {
        TryUnregister();
    }
}
