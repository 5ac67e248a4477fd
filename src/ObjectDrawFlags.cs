using System;

/// <summary>How a placed object is drawn and used: the passes it is drawn in and its options.</summary>
[Flags]
internal enum ObjectDrawFlags : int
{
    None = 0,
    /// <summary>Drawn in the main (camera) pass.</summary>
    MainPass = 1,
    /// <summary>Drawn into the shadow maps.</summary>
    ShadowPass = 2,
    /// <summary>Lit; without it the object is drawn unshaded.</summary>
    Shaded = 4,
    DoubleSided = 8,
    /// <summary>Casts shadows even when the pass has shadows off.</summary>
    ForceShadow = 16,
    /// <summary>Never casts shadows; wins over ForceShadow.</summary>
    NoShadow = 32,
    Highlighted = 64,
    ShowBounds = 128,
    /// <summary>Takes part in collision queries.</summary>
    Collidable = 256,
}
