internal abstract partial class ParseDiagnosticBase
{
    /// <summary>Same as <see cref="Source"/>: the input range the failure is about.</summary>
    public Point Location => Source;
}
