internal partial interface IPlaybackSource
{
    /// <summary>The source's mathematical model (Model).</summary>
    IMathModel MathModel => Model;

    /// <summary>The radius of the model's body (its semi-major axis); 0 for a model without one.</summary>
    double Radius => Model.Frame == null ? 0d : Model.Frame.Radius;
}
