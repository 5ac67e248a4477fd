/// <summary>
/// What a symbol of a shader program is: a configuration, constant-buffer or resource class, a
/// stage struct, a GPU code class, or a constant, resource, stage field or function. The shader
/// code writer calls it CodeKind and spells some roles differently; such names are the same value.
/// </summary>
internal enum ShaderRole
{
    None,
    Configuration,
    ConstantBuffer,
    ShaderResources,
    Resources = ShaderResources,
    StageInOut,
    StageParameters = StageInOut,
    Stage,
    StageData = Stage,
    GpuCode,
    Program = GpuCode,
    Constant,
    Resource,
    Field = Resource,
    StageField,
    Function
}
