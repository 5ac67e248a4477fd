internal sealed partial class ShaderVariable
{
    /// <summary>True when the matrix variable is stored row by row.</summary>
    public bool IsRowMajor => RowMajor;
}
