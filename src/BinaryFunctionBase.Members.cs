/// <summary>The names the operator nodes use for the two children.</summary>
internal abstract partial class BinaryFunctionBase<TFirst, TSecond>
{
    /// <summary>The first child (see First).</summary>
    protected TFirst Noise
    {
        get => First;
        set => First = value;
    }

    /// <summary>The second child (see Second).</summary>
    protected TSecond Other
    {
        get => Second;
        set => Second = value;
    }
}
