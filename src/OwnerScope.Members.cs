using System;

internal sealed partial class OwnerScope
{
    /// <summary>An annotated field owns its value (it takes ownership of its initializer).</summary>
    public bool IsOwning => IsAnnotated;
}
