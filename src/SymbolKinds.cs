using System;

/// <summary>Flags of a material texture map: extra map, clamping and mirroring per axis.</summary>
[Flags]
internal enum SymbolKinds
{
    None = 0,
    Extra = 1,
    ClampU = 2,
    ClampV = 4,
    MirrorU = 8,
    MirrorV = 16
}
