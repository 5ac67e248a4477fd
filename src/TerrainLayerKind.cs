/// <summary>
/// The kind of a terrain layer: Base carries layer alpha, Color a mask, Texture three bindings and
/// Transition an overlay. The terrain view names Base, Texture and Transition Terrain, Imagery and
/// Overlay.
/// </summary>
internal enum TerrainLayerKind
{
    Base,
    Color,
    Texture,
    Transition,
    Terrain = Base,
    Imagery = Texture,
    Overlay = Transition,
}
