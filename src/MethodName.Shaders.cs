/// <summary>The raw text of a method name.</summary>
internal partial struct MethodName
{
    /// <summary>The name as written; null for <see cref="Empty"/>.</summary>
    public string Text => name;
}
