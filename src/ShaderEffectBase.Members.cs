internal abstract partial class ShaderEffectBase
{
    private readonly EffectHost _host;

    /// <summary>Forgets every constant buffer, pass, shader, definition and vertex attribute added so far.</summary>
    public void Reset()
    {
        _constantBuffers.Clear();
        _shaders.Clear();
        _passes.Clear();
        _definitions.Clear();
        _shaderIndices.Clear();
        _vertexAttributes.Clear();
    }
}
