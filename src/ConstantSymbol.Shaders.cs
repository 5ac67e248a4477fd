/// <summary>The value of a constant or variable as the shader writers read it.</summary>
internal sealed partial class ConstantSymbol
{
    /// <summary>The initial value; null when there is none.</summary>
    public Expression Value => Value2;
}
