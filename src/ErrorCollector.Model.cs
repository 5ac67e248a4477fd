/// <summary>
/// ErrorCollector members of the project builder and of the code model's rules: the names under which
/// the code nodes select their parts and items (see <see cref="SelectPart(string, object)"/>).
/// </summary>
internal partial class ErrorCollector
{
    /// <summary>Selects the part <paramref name="name"/> and checks <paramref name="node"/> (if any) under it.</summary>
    public void Set(string name, object node) => SelectPart(name, node);

    /// <summary>Selects the item <paramref name="index"/> of the selected part and checks <paramref name="node"/> under it.</summary>
    public void Set(int index, object node) => SelectItem(index, node);

    /// <summary>Leaves the item selected last.</summary>
    public void Unset() => Leave();

    public void AtMember(string name, object node) => SelectPart(name, node);

    public void AtItem(int index, object node) => SelectItem(index, node);

    /// <summary>Reports <paramref name="diagnostic"/> under the part <paramref name="name"/>.</summary>
    public void AtMember(string name, Diagnostic2 diagnostic, ExpressionNode at) => ReportPart(name, diagnostic, at);

    /// <summary>Reports <paramref name="diagnostic"/> under the item <paramref name="index"/> of the selected part.</summary>
    public void AtItem(int index, Diagnostic2 diagnostic, ExpressionNode at) => Add(index.ToString(), diagnostic, at);

    public void EndItems() => Leave();

    public void WriteProperty(string name, object node) => SelectPart(name, node);

    public void WriteItem(int index, object node) => SelectItem(index, node);

    public void EndList() => Leave();

    public void Enter(string name, object node) => SelectPart(name, node);

    public void Check(string key, object node) => SelectItem(key, node);

    /// <summary>Checks <paramref name="node"/> under the part <paramref name="name"/>; a missing node is reported there as an error.</summary>
    public void Require(string name, object node)
    {
        if (node == null)
            ReportPart(name, ConfigMessageFactory.FromMessage("Missing value", ConfigMessageKind.Error), null);
        else
            SelectPart(name, node);
    }

    public void CheckNotNull(string name, object node) => Require(name, node);
}
