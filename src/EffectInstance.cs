/// <summary>
/// The sink a technique describes a GL effect to: shaders per pass and stage, defines, samplers
/// and vertex attributes.
/// </summary>
internal sealed class EffectInstance<T0> : ILogSink where T0 : GraphicsObject2
{
    private readonly EffectBase2<T0> effect;

    public EffectInstance(EffectBase2<T0> effect)
    {
        this.effect = effect;
    }

    /// <summary>GL reads the uniform blocks from the linked programs, so the names need no declaration.</summary>
    public void AddConstantBuffer(string name)
    {
    }

    /// <summary>Drops the defines given so far.</summary>
    public void Reset()
    {
        effect.Defines.Clear();
    }

    public void AddPass(int pass)
    {
        effect.AddPass(pass);
    }

    /// <summary>
    /// Each shader is given as "STAGE | Name | Module", for example "PS | Sky.PS_Map | Tinman";
    /// null entries are skipped.
    /// </summary>
    public void AddShaders(int pass, string shader1 = null, string shader2 = null, string shader3 = null, string shader4 = null, string shader5 = null)
    {
        effect.AddShaders("GLEffect.AddShaders", pass, shader1, shader2, shader3, shader4, shader5);
    }

    public void AddDefine(string name, bool value = false)
    {
        effect.Defines.Put(name, value);
    }

    /// <summary>The sampler flags come from the technique, under the sampler name or else the texture name.</summary>
    public void AddSampler(string name, string sampler = null)
    {
        effect.AssignSampler(name, effect.Source.GetNamedView(sampler ?? name));
    }

    public void AddVertexAttribute(string name, int location, Direction2 semantic, int start = 0, int count = 1)
    {
        effect.DeclareVertexAttribute(name, location, semantic, start, count);
    }
}
