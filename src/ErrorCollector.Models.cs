internal partial class ErrorCollector
{
    /// <summary>Reports <paramref name="diagnostic"/> under the field <paramref name="name"/>.</summary>
    public void AddError(string name, Diagnostic2 diagnostic, ExpressionNode at) => Add(name, diagnostic, at);
}
