partial class EffectBinding
{
    private readonly nint nativeHandle;
    private readonly Mode2 stage;

    public EffectBinding(nint nativeHandle, Mode2 stage)
    {
        this.nativeHandle = nativeHandle;
        this.stage = stage;
    }
}
