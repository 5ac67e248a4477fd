/// <summary>
/// Holds named annotations for a statement together with the id of its origin.
/// </summary>
internal sealed partial class AnnotatedStatement : Statement
{
	private readonly IPairDeque<string, string> annotations;
	private readonly Guid128 origin;

	[Indexed]
	public IPairView<string, string> Annotations => annotations;

	[Indexed]
	public Guid128 Origin => origin;

	public AnnotatedStatement(Guid128 origin)
	{
		this.origin = origin;
		// Both constructors build a fresh map ordered by StringUtil.Comparer; the second then sets
		// one key, so a statement built with a key and value starts with exactly that single
		// entry.
		annotations = new RankedTreeMap<string, string>(StringUtil.Comparer, 12);
	}

	public AnnotatedStatement(Guid128 origin, string key, string value)
	{
		this.origin = origin;
		annotations = new RankedTreeMap<string, string>(StringUtil.Comparer, 12);
		annotations.SetValue(key, value);
	}

	public override void Accept(IVisitor visitor, object data = null) => visitor.Visit(this, data);

	public override SymbolNode Clone()
	{
		// Clone copies each entry into the new node's own map instead of sharing it, so the two
		// nodes hold separate maps.
		var p = new AnnotatedStatement(origin);
		foreach (MapEntry<string, string> kv in annotations)
			p.annotations.SetValue(kv.Key, kv.Value);
		return p;
	}

	public override void ApplyRules(ErrorCollector collector)
	{
		// Base rules run first, then the four language code rules in a fixed order.
		base.ApplyRules(collector);
		ModelRule.CppCodeRule.Validate(this, collector);
		ModelRule.CSharpCodeRule.Validate(this, collector);
		ModelRule.HlslCodeRule.Validate(this, collector);
		ModelRule.GlslCodeRule.Validate(this, collector);
	}
}
