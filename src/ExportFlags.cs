using System;

/// <summary>
/// How terrain data is exported to the renderer; VertexBlend blends layers per vertex.
/// </summary>
[Flags]
internal enum ExportFlags
{
    None = 0,
    Default = None,
    VertexBlend = 1,
}
