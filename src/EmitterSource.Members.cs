internal sealed partial class EmitterSource
{
    /// <summary>The pixel node that renders the brush's colors.</summary>
    private ISelector emitter;

    internal EmitterSource(ISelector emitter)
    {
        this.emitter = emitter;
    }
}
