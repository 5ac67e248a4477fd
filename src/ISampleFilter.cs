/// <summary>
/// Adjusts a vertex sample while the mesh builds it, before it is emitted.
/// </summary>
internal interface ISampleFilter
{
    void Apply(Integrator sample);
}
