/// <summary>
/// The effect of the debug-geometry technique, as the geometry batch drives it: begin, pick a pass
/// per command, end.
/// </summary>
internal interface RenderSession : IEventSource<RendererTechnique>
{
    RendererTechnique Technique => Source;

    /// <summary>The API profile the technique was built for; None has no scaled-line pass.</summary>
    Direction3 Mode => Source.Program.Api;

    /// <summary>Brings the effect's parameters up to date before its passes draw.</summary>
    void Begin() => Update();

    /// <summary>Selects the pass the following draws use.</summary>
    void Apply(int pass) => Select(pass);

    /// <summary>Leaves the effect: no pass stays selected.</summary>
    void End() => Select(-1);
}
