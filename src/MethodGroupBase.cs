/// <summary>
/// Groups symbol nodes that share one key. The key is set by the constructor, and the members are
/// kept in an ordered list that starts as a copy of the optional initial sequence (null means
/// empty) and grows only through AddMember. Accept and Emit do nothing, and ToString shows only the
/// key.
/// </summary>
internal abstract class MethodGroupBase<TKey, TMember> : SymbolNode where TKey : struct where TMember : SymbolNode { 
    protected TKey key;

    private readonly IIndexedList<TMember> members;
    [Indexed] 
    public IReadOnlyList<TMember> Members 
    {
        get 
        { 
            return (members); 
        } 
    }

    public sealed override void Accept(IVisitor visitor, object argument = null) { }

    public override string ToString() { 
        return TextBuilder.CreateParser("CxMethodGroup{#}").Format(key.ToString(), null); 
    }
    
    public override void Emit(CodeWriter writer, ScopedSettings settings) { }

    protected MethodGroupBase(TKey groupKey, ISequence<TMember> initialMembers = null) { 
        key = groupKey; 
        members = new ArrayList<TMember>((initialMembers == null ? 0 : initialMembers.Length)); 
        if ((initialMembers != null)) {
            members.AddRange(initialMembers); 
        } 
    }
    
    internal void AddMember(TMember member) { 
        members.Add(member); 
    } 
} 
