/// <summary>
/// Decides mesh refinement from the weighted per-sample values and the occluder only.
/// </summary>
internal sealed class TerrainSurface : RenderSurfaceBase {
    /// <summary>
    /// Creates a new <see cref="TerrainSurface"/>.
    /// </summary>
    public TerrainSurface() {
    }

    ///<inheritdoc />
    public override bool ShouldSplit(int index, int left, int right, double threshold) {

        // Reject samples that lie fully outside the occluder
        if (hasOccluder) {
            // The occluder test mirrors the one in ScreenSurface, but this class has no distance
            // or camera terms.
            int offset = index * 3;
            double px = samplePositions[offset];
            double py = samplePositions[offset + 1];
            double pz = samplePositions[offset + 2];
            if (occluder.Classify(px, py, pz, radii[index]) == -2)
                return false;
        }

        // Accept when any weighted value exceeds the threshold
        if (specularMap != null && specularMap[index] * tint.X > threshold)
            return true;
        if (refractionMap != null && refractionMap[index] * tint.Y > threshold)
            return true;
        if (emissiveMap != null && emissiveMap[index] * tint.Z > threshold)
            return true;
        // The weights are tested in the order X, Y, Z, W, and the first one to exceed the
        // threshold accepts the split.
        return reflectionMap != null && reflectionMap[index] * tint.W > threshold;
    }

    ///<inheritdoc />
    public override string ToString() => Describe("Terrain");
}
