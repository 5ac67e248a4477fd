/// <summary>
/// Adjusts the three field values of a biome map sampled at a point (x, y, z) before the biomes
/// are weighed there, for example to cool the climate with height.
/// </summary>
internal delegate Vector3 FieldModifier(double x, double y, double z, Vector3 fields);
