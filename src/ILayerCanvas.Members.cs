using System;

internal partial interface ILayerCanvas
{
    /// <summary>How the rect is covered (Inside, Outside or Partial), under the name the pyramid and mesher code use (see Mirror).</summary>
    MirrorMode Classify(CubemapRect rect, MirrorMode mode = MirrorMode.Both) => Mirror(rect, mode);
}
