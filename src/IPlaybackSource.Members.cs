internal partial interface IPlaybackSource
{
    /// <summary>The source's mathematical model (Model).</summary>
    IMathModel MathModel => Model;
}
