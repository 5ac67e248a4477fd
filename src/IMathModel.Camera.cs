/// <summary>The names the camera's horizon tracker reads a model's unit and body by.</summary>
internal partial interface IMathModel
{
    /// <summary>The unit of model coordinates (Options).</summary>
    UnitOfMeasure Units => Options;

    /// <summary>The body the model lies on (its geocentric frame), or null for a flat model.</summary>
    GeocentricTransform Body => Frame;
}
