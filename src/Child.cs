/// <summary>A child slot of the semantic model (a reference or a persisted object).</summary>
internal interface Child
{
    /// <summary>The node that owns this slot.</summary>
    ContextBase Parent { get; }

    /// <summary>The name of the field that holds this slot.</summary>
    string Name { get; }
}
