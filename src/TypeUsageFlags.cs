using System;

/// <summary>Where a type symbol occurs.</summary>
[Flags]
internal enum TypeUsageFlags
{
    None = 0,
    TypeArgument = 1,
    LiteralType = 2,
    InSignature = 4,
    DefaultType = 8,
    DeclaredType = 16,
    CreatedType = 32,
    CastType = 64,
}
