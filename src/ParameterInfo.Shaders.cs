/// <summary>The parts of a parameter under the names the shader writers use.</summary>
internal sealed partial class ParameterInfo
{
    public TypeSymbol ParameterType => Type;

    public MethodName ParameterName => Name;

    /// <summary>The parameter's variable; its Value2 is the default value, null when there is none.</summary>
    public ConstantSymbol DefaultValue => Symbol;
}
