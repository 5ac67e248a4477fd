internal sealed partial class ScalarParameter
{
    /// <summary>Values are kept inside the parameter's range.</summary>
    protected override float Canonicalize(float val)
    {
        return _range.Clamp(val);
    }
}
