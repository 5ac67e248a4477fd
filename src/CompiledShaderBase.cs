internal abstract partial class CompiledShaderBase<T0, T1, T2, T3, T4> : ShaderEffectBase
    where T0 : GraphicsObject2
    where T1 : class
    where T2 : class
    where T3 : class
    where T4 : class
{
    /// <summary>
    /// EffectName is sealed, so every derived compiled shader reports this same fixed name.
    /// </summary>
    protected sealed override string EffectName
    {
        get { return ".cso"; }
    }

    /// <summary>
    /// Unlike the other overrides here this one is not sealed, so a derived shader may change how
    /// its resource id reaches shaderInfo.
    /// </summary>
    protected override void SetResourceName(string id)
    {
        shaderInfo.SetName(id);
    }

    protected sealed override void AddIncludeFile(string name)
    {
        shaderInfo.Include(name);
    }

    protected sealed override void SetPassFlags(int index, FieldFlags flags)
    {
        // The pass at index must exist before its flags can be stored, so EnsurePass runs first.
        shaderInfo.EnsurePass(index);
        shaderInfo.SetPassFlags(flags, index);
    }

    protected sealed override void SetSampler(string name, MaskFlags flags, string resource)
    {
        // MaskFlags.None removes the sampler by name instead of registering it with no flags.
        if (flags == MaskFlags.None)
            shaderInfo.Exclude(name);
        else
            shaderInfo.Include(name, flags, resource);
    }

    protected sealed override void DeclareVertexAttribute(string name, int index, Direction2 direction, int stride, int size)
    {
    }
}
