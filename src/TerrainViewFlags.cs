using System;

/// <summary>
/// What a terrain view draws and which of its state is frozen.
/// </summary>
[Flags]
internal enum TerrainViewFlags
{
    None = 0,
    Objects = 1,
    Attachments = 2,
    Primitives = 4,
    Wireframe = 8,
    GridLines = 16,
    DistanceLimit = 32,
    FrozenView = 64,
    FrozenEnvironment = 128,
    ShadowBounds = 256,
    ObjectBounds = 512,
    AttachmentBounds = 1024,
}
