/// <summary>
/// ErrorCollector members of the project builder and of the code model's rules: the names under which
/// the code nodes select their parts and items (see <see cref="kuu(string, object)"/>).
/// </summary>
internal partial class ErrorCollector
{
    /// <summary>True when a diagnostic other than a parse warning was collected, as <see cref="HasErrors"/>.</summary>
    public bool aizr => HasErrors;

    /// <summary>The collected diagnostics as a state, as <see cref="Result"/>.</summary>
    public ConfigState aizs => Result;

    /// <summary>Reports <paramref name="diagnostic"/> under the item <paramref name="key"/> of the selected part.</summary>
    public void kut(string key, Diagnostic2 diagnostic, ExpressionNode at) => Add(key, diagnostic, at);

    /// <summary>Selects the part <paramref name="name"/> and checks <paramref name="node"/> (if any) under it.</summary>
    public void Set(string name, object node) => kuu(name, node);

    /// <summary>Selects the item <paramref name="index"/> of the selected part and checks <paramref name="node"/> under it.</summary>
    public void Set(int index, object node) => kut(index, node);

    /// <summary>Leaves the item selected last.</summary>
    public void Unset() => kut();

    public void AtMember(string name, object node) => kuu(name, node);

    public void AtItem(int index, object node) => kut(index, node);

    /// <summary>Reports <paramref name="diagnostic"/> under the part <paramref name="name"/>.</summary>
    public void AtMember(string name, Diagnostic2 diagnostic, ExpressionNode at) => kuu(name, diagnostic, at);

    /// <summary>Reports <paramref name="diagnostic"/> under the item <paramref name="index"/> of the selected part.</summary>
    public void AtItem(int index, Diagnostic2 diagnostic, ExpressionNode at) => Add(index.ToString(), diagnostic, at);

    public void EndItems() => kut();

    public void WriteProperty(string name, object node) => kuu(name, node);

    public void WriteItem(int index, object node) => kut(index, node);

    public void EndList() => kut();

    public void Enter(string name, object node) => kuu(name, node);

    public void Check(string key, object node) => kut(key, node);

    public void Leave() => kut();

    /// <summary>Checks <paramref name="node"/> under the part <paramref name="name"/>; a missing node is reported there as an error.</summary>
    public void Require(string name, object node)
    {
        if (node == null)
            kuu(name, ConfigMessageFactory.kth("Missing value", ConfigMessageKind.Error), null);
        else
            kuu(name, node);
    }

    public void CheckNotNull(string name, object node) => Require(name, node);
}
