/// <summary>The names the terrain view uses for a terrain effect.</summary>
internal partial interface IStreamSource
{
    /// <summary>The level of detail the effect was built for.</summary>
    Edge2 Level => Edge;

    TerrainTechnique Technique => Source;

    /// <summary>Brings the effect's parameters up to date before its passes draw.</summary>
    void Begin() => Update();

    /// <summary>Selects the pass that the following draws use.</summary>
    void SetPass(int pass) => Select(pass);

    /// <summary>Leaves the effect: no pass stays selected.</summary>
    void End() => Select(-1);
}
