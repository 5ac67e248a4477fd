/// <summary>ErrorCollector members of the config values: their states are reported under the selected part.</summary>
internal partial class ErrorCollector
{
    /// <summary>Reports the messages of a config value's state under the part now selected.</summary>
    public void Add(ConfigState state)
    {
        foreach (Diagnostic2 diagnostic in state.Diagnostics)
        {
            Collect(CurrentPath, diagnostic);
        }
    }

    /// <summary>Reports the state of an array element under its index.</summary>
    public void Add(int index, ConfigValue element)
    {
        scope.Add(index.ToString());
        try
        {
            element.SerializeTo(this);
        }
        finally
        {
            scope.RemoveAt(scope.Count - 1);
        }
    }

    /// <summary>Reports the problems of an element (such as one operation of a group) under its index.</summary>
    public void Add(int index, IDescribable element)
    {
        scope.Add(index.ToString());
        try
        {
            element.Accept(this);
        }
        finally
        {
            scope.RemoveAt(scope.Count - 1);
        }
    }

    private readonly System.Collections.Generic.Stack<int> begun = new System.Collections.Generic.Stack<int>();

    /// <summary>Starts a check of the script read from <paramref name="source"/>; <see cref="End"/> finishes it.</summary>
    public void Begin(SourceText source)
    {
        Add(source);
        begun.Push(scope.Count);
    }

    /// <summary>Reports what follows under the part <paramref name="name"/> until <see cref="End"/>.</summary>
    public void Begin(string name, object node)
    {
        begun.Push(scope.Count);
        scope.Add(name);
    }

    /// <summary>Leaves the part or script of the matching Begin.</summary>
    public void End()
    {
        Truncate(begun.Pop());
    }

    /// <summary>Checks <paramref name="node"/> under the part <paramref name="name"/>.</summary>
    public void Describe(string name, object node) => SelectPart(name, node);

    /// <summary>Checks <paramref name="node"/> under the item <paramref name="index"/>.</summary>
    public void Report(int index, object node) => SelectItem(index, node);

    /// <summary>Checks <paramref name="node"/> under the part <paramref name="name"/>.</summary>
    public void Report(string name, object node) => SelectItem(name, node);
}

/// <summary>ErrorCollector members for the fields of config objects.</summary>
internal partial class ErrorCollector
{
    /// <summary>Reports <paramref name="diagnostic"/> under the field <paramref name="name"/>.</summary>
    public void AddFieldError(string name, Diagnostic2 diagnostic, ExpressionNode at) => Add(name, diagnostic, at);

    /// <summary>Reports <paramref name="diagnostic"/> under the part <paramref name="name"/> of <paramref name="at"/>.</summary>
    public void AddFor(string name, Diagnostic2 diagnostic, ExpressionNode at) => Add(name, diagnostic, at);

    /// <summary>Reports what follows under the field <paramref name="name"/> until <see cref="PopField"/>.</summary>
    public void PushField(string name, ConfigValue value) => Begin(name, value);

    public void PopField() => End();

    /// <summary>Checks <paramref name="node"/> under the part <paramref name="name"/>.</summary>
    public void Add(string name, object node)
    {
        if (node is Diagnostic2 diagnostic)
            Add(name, diagnostic, null);
        else
            SelectPart(name, node);
    }
}
