/// <summary>
/// The methods and operators of one name that a Cx class declares: what a member lookup of that
/// name finds before overload resolution picks one.
/// </summary>
internal sealed class OverloadSet : SymbolNode
{
    private readonly MethodName name;
    private readonly ArrayList<OverloadCandidate> members;

    /// <summary>The set is placed under the declaring class; the candidates stay where they are declared.</summary>
    public OverloadSet(MethodName name, SymbolNode owner)
    {
        this.name = name;
        members = new ArrayList<OverloadCandidate>(4);
        if (owner != null)
            SetParent(owner);
    }

    public MethodName OverloadName => name;

    public IReadOnlyList<OverloadCandidate> Members => members;

    internal void Add(OverloadCandidate candidate)
    {
        members.Add(candidate);
    }

    public override void Accept(IVisitor visitor, object context = null)
    {
        for (int i = 0; i < members.Length; i++)
            members.GetAt(i).Accept(visitor, context);
    }

    public override SymbolNode Clone()
    {
        OverloadSet copy = new OverloadSet(name, null);
        for (int i = 0; i < members.Length; i++)
            copy.Add(members.GetAt(i));
        return copy;
    }

    /// <summary>Written as the name the set stands for, as a reference to the method group.</summary>
    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.Write(name.ToString(), false);
    }
}
