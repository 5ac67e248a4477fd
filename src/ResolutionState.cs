/// <summary>How a local symbol came to be (declared by a statement, synthesized, initialized).</summary>
internal enum ResolutionState
{
    None,
    VariableDeclaration,
    ForVariable,
    ForEachVariable,
    CatchVariable,
    Synthesized,
    Initialized,
    Allocated
}
