internal sealed partial class ValueNode2
{
    /// <summary>
    /// True for a property whose accessors are all plain (automatic): the generated C++ reads and
    /// writes it under its own name instead of through Get and Set methods.
    /// </summary>
    public bool IsPlainAccessor
    {
        get
        {
            return (LeftBinding.IsDefault || LeftBinding.Target.IsDocumented.StoredValue)
                && (RightBinding.IsDefault || RightBinding.Target.IsDocumented.StoredValue);
        }
    }

    /// <summary>
    /// Same as <see cref="IsPlainAccessor"/>, under the name the C++ writers use.
    /// </summary>
    public bool IsSimple => IsPlainAccessor;

    public bool IsDirectAccess => IsPlainAccessor;
}
