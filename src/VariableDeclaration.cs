/*
 * Describes one declared variable: name, optional doc comment, intern and extern flags, child
 * declarations, declared or implicit type, a condition and an initializer. WriteTo prints those
 * parts back as source in that order, Resolve fixes the type from the initializer when none was
 * declared, and CheckCondition tests a value against the condition. Several properties read the
 * owner to tell whether the declaration belongs to a type, an expression or a NameNormalizer.
 */
using System;

sealed class VariableDeclaration : NamedMember
{
	/// <summary>
	/// Returned by Name2 and printed by WriteTo as lines prefixed with a backtick.
	/// </summary>
	private readonly string docComment;
	/// <summary>
	/// Exposed through Value, not Initializer; CheckCondition evaluates it against a candidate
	/// value.
	/// </summary>
	internal ConfigExpression condition;
	private readonly Behavior behavior;
	internal readonly Point location;
	private readonly IReadOnlyList<VariableDeclaration> children;
	private readonly bool implicitType;
	internal ConfigExpression initializer;
	internal readonly Handler metadata;
	
	
	
	/*
	|
	| P R O P E R T I E S
	| 
	*/
	public string Name2 {get{return docComment;}}
	public ConfigExpression Value {get{return condition;}}
	public ClassType ResolvedType2 {get{return ClassType.FromType(Owner as ConfigType) ?? (Owner as ConfigExpression)?.ResultType.AsClassOrNull();}}
	public NameNormalizer Reference {get{return Owner as NameNormalizer;}}
	public bool HasValue {get{return condition != null;}}
	public bool IsReadOnly {get{return (Owner as ConfigType)?.IsClass == true;}}
	/// <summary>
	/// IsIndexed and IsDirectReference both need a NameNormalizer owner and differ only in whether
	/// children is null.
	/// </summary>
	public bool IsIndexed {get{return Owner is NameNormalizer && children != null;}}
	public bool IsInterned {get{return (behavior & Behavior.Interned) != 0;}}
	public bool IsDirectReference {get{return Owner is NameNormalizer && children == null;}}
	public bool IsExtern {get{return metadata != null;}}
	public IReadOnlyList<VariableDeclaration> ChildrenOrEmpty {get{return children ?? EmptyChildren;}}
	/// <summary>
	/// Before Resolve sets declaredType, the initializer's result type stands in for it.
	/// </summary>
	public override ConfigType ResolvedType {get{return declaredType == null ? initializer.ResultType : base.ResolvedType;}}
	public ConfigExpression Initializer {get{return initializer;}}
	
	public ConfigValue ResolvedValue
	{
		get
		{
			// A missing owner or symbol yields ConfigValue.EmptyValue instead of null.
			var owner = Reference; if (owner == null) {return ConfigValue.EmptyValue;}
			var value = owner.Symbols.Find(this.Name, null); if (value == null) {return ConfigValue.EmptyValue;}
			return value;
		}
	}
	
	public bool CheckCondition(ConfigValue value, IStringNode context = null)
	{
		// No condition means every value passes.
		if (condition == null) {return true;}
		// The value is copied into a fresh scope over context under the name "#", typed as
		// ResolvedType, so the condition can refer to it.
		var scope = new VariableScope(context);
		scope.BindSymbol("#", ResolvedType).CopyFrom(value);
		var result = condition.Evaluate(scope, null);
		// A result not convertible to the condition type counts as a failure rather than an error.
		if (!result.ValueType.IsConvertibleTo(ConfigType.ConditionType, false)) {return false;}
		return result.AsBool;
	}
	
	
	
	public override void CollectNodes(Point position, IMatchTest<ConfigNode> results)
	{
		// The base call adds this node only when its span covers the position; children, condition
		// and initializer are visited either way.
		base.CollectNodes(position, results);
		
		if (children != null)
		{
			for (int i = 0; i < children.Length; i++)
			{
				children.GetAt(i).CollectNodes(position, results);
			}
		}
		
		if (condition != null)
		{
			condition.CollectNodes(position, results);
		}
		
		if (initializer != null)
		{
			initializer.CollectNodes(position, results);
		}
	}
	
	
	
	public override void WriteTo(CodeWriter writer, ScopedSettings settings)
	{
		if (docComment != null)
		{
			// The prefix is cleared right after the comment so it does not carry onto the
			// declaration line.
			writer.SetLinePrefix("` ");
			writer.Write(docComment, default(WriteMode));
			writer.SetLinePrefix((string)null);
			writer.NewLine(1);
		}
		
		if (IsInterned)
		{
			writer.WriteText("intern", false).TextSpace(true);
		}
		
		if (IsExtern)
		{
			writer.WriteText("extern", false).TextSpace(true);
		}
		
		writer.WriteText(((NamedMember)this).Name, false);
		
		// Children go out as a comma-separated list inside an indented block; an empty list writes
		// nothing here.
		if (children != null && children.Length > 0)
		{
			writer.TextSpace();
			writer.Indent(1);
			
			for (int i = 0; i < children.Length; i++)
			{
				if (i > 0)
				{
					writer.Comma(true).TextSpace(true);
				}
				var k = children.GetAt(i);
				// A child with a doc comment starts on its own line so its comment is not appended
				// to the previous item.
				if (k.Name2 != null) {writer.EnsureNewLine();}
				writer.Write((CodeNode)k, settings);
			}
			
			writer.Unindent(1);
			writer.Close();
		}
		
		if (!implicitType)
		{
			writer.TextSpace(true).TypeSeparator().TextSpace(true).Write((CodeNode)ResolvedType, settings);
		}
		
		if (condition != null)
		{
			writer.TextSpace(true).OpenBraces().TextSpace(true).Write((CodeNode)condition, settings).TextSpace(true).Close();
		}
		
		if (initializer != null)
		{
			// ResetScope and the Pop below bracket the initializer, so the expected type set here
			// applies only while it is written.
			settings.ResetScope();
			
			if (!implicitType)
			{
				ConfigContextExtensions.ExpectType(settings, ResolvedType);
			}
			
			writer.TextSpace(true).WriteText("=", false).TextSpace(true).Write((CodeNode)initializer, settings);
			
			settings.Pop();
		}
	}
	
	
	
	
	protected override bool Resolve()
	{
		// Each step uses &= rather than &&, so initializer, condition and children are all
		// resolved even after an earlier part fails.
		bool resolved = base.Resolve();
		resolved &= ExpressionHelper.Resolve(initializer, condition, (ConfigNode)null);
		resolved &= ChildrenCheck<VariableDeclaration>.AllResolved(children);
		
		if (declaredType == null)
		{
			// Without a declared type the initializer's type is taken, or UndeclaredType when
			// there is no initializer either.
			declaredType = (initializer != null ? initializer.ResultType : ConfigType.UndeclaredType);
		}
		
		// The initializer is replaced by the result of CoerceExpression on the declared type, which is done
		// only once that type is resolved.
		if (declaredType != null && declaredType.IsResolved && initializer != null)
		{
			initializer = declaredType.CoerceExpression(initializer);
		}
		
		return resolved;
	}
	
	
	
	
	private static readonly IReadOnlyList<VariableDeclaration> EmptyChildren =
		new EmptyList<VariableDeclaration>();
	
	
	
	
	internal VariableDeclaration
	(
		string  name,
		Point  location,
		ConfigType  type,
		Point  position,
		bool  implicitType,
		Behavior  behavior,
		string  docComment,
		ConfigExpression  initializer,
		Handler  metadata,
		ConfigExpression  condition,
		VariableDeclaration[]  children
	)
	:	base(name, type, position)
	{
		this.location = location;
		this.implicitType = implicitType;
		this.behavior = behavior;
		
		this.docComment = docComment;
		this.initializer = initializer;
		this.metadata = metadata;
		this.condition = condition;
		this.children = ArrayUtil2<VariableDeclaration>.Wrap(children);
	}
}
