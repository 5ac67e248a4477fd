/// <summary>A region of a Cx type: its text and the members inside it ("#region text ... #endregion").</summary>
internal sealed partial class MemberGroup : SymbolNode
{
    private readonly string name;
    private readonly ArrayList<MemberEntry> members;

    public MemberGroup(string name, IIndexedList<MemberEntry> members)
    {
        this.name = name;
        this.members = SymbolFinder<MemberEntry>.SubstituteAll(members, this);
    }

    /// <summary>The region text.</summary>
    public string Name => name;

    public IReadOnlyList<MemberEntry> Members => members;

    /// <summary>Same as <see cref="Members"/>.</summary>
    public IReadOnlyList<MemberEntry> Entries => members;

    public override void Accept(IVisitor visitor, object context = null) => visitor.Visit(this, context);

    public override SymbolNode Clone() => new MemberGroup(name, members);

    public override void ApplyRules(ErrorCollector errors)
    {
        base.ApplyRules(errors);
        errors.Set("Members", null);
        for (int i = 0; i < members.Length; i++)
            errors.Set(i, members.GetAt(i));
        errors.Unset();
    }

    public override void Emit(CodeWriter writer, ScopedSettings settings)
    {
        writer.BeginLine().Write("#region " + name, false).NewLine(1);
        for (int i = 0; i < members.Length; i++)
        {
            writer.BeginLine();
            members.GetAt(i).Emit(writer, settings);
            writer.NewLine(1);
        }
        writer.BeginLine().Write("#endregion", false).NewLine(1);
    }
}
