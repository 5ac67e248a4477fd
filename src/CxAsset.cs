/// <summary>
/// Builds a small contract language for value constraints and a model of configuration types. A
/// grammar maps each contract rule to a consume callback that makes a node: a one-sided comparison,
/// an interval, a named contract, or an operand (subtraction, integer literal or qualified name).
/// Each node can emit itself back as source text. Array and class types answer subtype and
/// convertibility questions and try implicit conversions that wrap a single value into an array or
/// a one-field object. A builder validates fields before it creates and registers a class type,
/// alongside a one-slot keyed cache, a field set and factory methods for compile error messages.
/// </summary>
internal abstract class ContractExpression : SymbolNode
{	private static object ConsumeCompare(SourceText source, NameSyntax node, ScopedSettings settings)
	{	string token;
		bool isGreater;
		bool isOrEqual;
		
		token = node.First.Token;
		// Direction and inclusiveness come from the operator token's text: a token starting with
		// GT is a greater-than test and one ending in E includes equality, so GTE yields >= and LT
		// yields <.
		isGreater = token.StartsWith("GT");
		isOrEqual = token.EndsWith("E");
		// Only the second child is consumed, as the bound; the first child contributes just its
		// token.
		return new ContractCompare((ContractOperand)node.Second.Consume(source, settings), isGreater, isOrEqual);
	}
	
	private static object ConsumeInterval(SourceText source, NameSyntax node, ScopedSettings settings)
	{	return new ContractInterval((ContractOperand)node.First.Consume(source, settings), (ContractOperand)node.Second.Consume(source, settings));
	}
	
	/// <summary>
	/// Maps the node's text to one of the four shared ContractSimple instances; text matching none
	/// of them yields null, which is returned as is.
	/// </summary>
	private static object ConsumeSimple(SourceText source, NameSyntax node, ScopedSettings settings)
	{	return ContractSimple.Lookup(node.GetText(source));
	}
	
	private static object ConsumeBinary(SourceText source, NameSyntax node, ScopedSettings settings)
	{	ContractOperand left;
		ContractOperand right;
		EmptyKind kind;
		
		// Both operands are consumed before the operator is checked, so a failure inside an
		// operand surfaces before an unsupported-operator failure.
		left = (ContractOperand)node.First.Consume(source, settings);
		right = (ContractOperand)node.Third.Consume(source, settings);
		// Subtraction is the only binary operator accepted; any other middle token throws a parse
		// failure carrying the rule name as context.
		if (node.Second.Token != "SUB"){
			throw ParseFailure.UnexpectedToken(node, null).WithContext("CxContract.Consume_CONTRACT_EXPR_BINARY", source);
		}
		else {
			kind = EmptyKind.Subtract;
		}
		return new ContractBinary(left, kind, right);
	}
	
	/// <summary>
	/// The literal text is parsed as a decimal integer and kept as a long.
	/// </summary>
	private static object ConsumeLiteral(SourceText source, NameSyntax node, ScopedSettings settings)
	{	return new ContractLiteral(NumberParser.ParseInteger(node.GetText(source), NumberStyle.Decimal));
	}
	
	private static object ConsumeName(SourceText source, NameSyntax node, ScopedSettings settings)
	{	return new ContractName(new QualifiedName(source, node));
	}
	
	/// <summary>
	/// Combines the root symbol, the id and dec-digit symbols taken from the CodeUnit grammar, and
	/// one consume callback for each contract rule.
	/// </summary>
	[Configure] private static Grammar CreateGrammar()
	{	return Grammar.Begin(149)
			.With("root")
			.With(CodeUnit.Grammar.GetInstance().GetSymbol("id"))
			.With(CodeUnit.Grammar.GetInstance().GetSymbol("dec-digit"))
			.With("CONTRACT-COMPARE", new ConsumeCallback(ConsumeCompare))
			.With("CONTRACT-EXPR-BINARY", new ConsumeCallback(ConsumeBinary))
			.With("CONTRACT-EXPR-LITERAL", new ConsumeCallback(ConsumeLiteral))
			.With("CONTRACT-EXPR-NAME", new ConsumeCallback(ConsumeName))
			.With("CONTRACT-INTERVAL", new ConsumeCallback(ConsumeInterval))
			.With("CONTRACT-SIMPLE", new ConsumeCallback(ConsumeSimple))
			.With((IEdgeSink<GrammarSymbol>)null);
	}
	
	internal static readonly SingletonBase<Grammar> Parser = new FactorySingleton<Grammar>(new FactoryMethod<Grammar>(CreateGrammar));
	
	protected ContractExpression()
	{	
	}
}
/// <summary>
/// One-sided bound: the operand is emitted after &gt; or &lt;, optionally followed by =.
/// </summary>
internal sealed class ContractCompare : ContractExpression
{	private readonly ContractOperand operand;
	private readonly bool isGreater;
	private readonly bool isOrEqual;
	
	[Indexed] public ContractOperand Operand
	{	get
		{	return this.operand;
		}
	}
	
	[Indexed] public bool IsGreater
	{	get
		{	return this.isGreater;
		}
	}
	
	[Indexed] public bool IsOrEqual
	{	get
		{	return this.isOrEqual;
		}
	}
	
	public ContractCompare(ContractOperand operand, bool isGreater, bool isOrEqual)
	{	
		// Children are stored only after passing through SymbolFinder.SubstituteIn with this node;
		// Clone goes back through this constructor, so cloned children take the same step.
		this.operand = SymbolFinder<ContractOperand>.SubstituteIn(operand, this);
		this.isGreater = isGreater;
		this.isOrEqual = isOrEqual;
	}
	
	public override void Accept(IVisitor visitor, object state = null)
	{	visitor.Visit(this, state);
	}
	
	public override SymbolNode Clone()
	{	return new ContractCompare(this.operand, this.isGreater, this.isOrEqual);
	}
	
	public override void ApplyRules(ErrorCollector errors)
	{	base.ApplyRules(errors);
		// Adds the operand under the label Bound after the base rules have run.
		errors.Add("Bound", this.operand);
	}
	
	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{	writer.Open();
		writer.Write(this.isGreater ? ">" : "<", false);
		if (this.isOrEqual){
			writer.Write("=", false);
		}
		this.operand.Emit(writer, settings);
		writer.Close();
	}
	
	protected override bool IsTrivial()
	{	return ExpressionHelper.AreTrivial(this.operand);
	}
}
internal abstract class ContractOperand : SymbolNode
{	protected ContractOperand()
	{	
	}
}
/// <summary>
/// Arithmetic operand made of two operands and an operator kind; the parser only produces Subtract.
/// </summary>
internal sealed class ContractBinary : ContractOperand
{	private readonly ContractOperand left;
	private readonly EmptyKind kind;
	private readonly ContractOperand right;
	
	[Indexed] public ContractOperand Left
	{	get
		{	return this.left;
		}
	}
	
	[Indexed] public EmptyKind Operator
	{	get
		{	return this.kind;
		}
	}
	
	[Indexed] public ContractOperand Right
	{	get
		{	return this.right;
		}
	}
	
	public ContractBinary(ContractOperand left, EmptyKind kind, ContractOperand right)
	{	
		// Both children pass through SymbolFinder.SubstituteIn with this node, as in the other
		// composite nodes.
		this.left = SymbolFinder<ContractOperand>.SubstituteIn(left, this);
		this.kind = kind;
		this.right = SymbolFinder<ContractOperand>.SubstituteIn(right, this);
	}
	
	public override void Accept(IVisitor visitor, object state = null)
	{	visitor.Visit(this, state);
	}
	
	public override SymbolNode Clone()
	{	return new ContractBinary(this.left, this.kind, this.right);
	}
	
	public override void ApplyRules(ErrorCollector errors)
	{	base.ApplyRules(errors);
		errors.Add("Left", this.left);
		errors.Add("Right", this.right);
	}
	
	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{	this.left.Emit(writer, settings);
		if (this.kind == EmptyKind.Subtract){
			writer.Write("-", false);
		}
		else {
			// An unknown kind is reported; if that report returns, the right operand is still
			// written directly after the left.
			TinmanException.ReportUnknownItem("CxContractExpressionBinary.WriteSourceCode", "CxContractBinary", 
				(int)this.kind);
		}
		this.right.Emit(writer, settings);
	}
	
	protected override bool IsTrivial()
	{	return ExpressionHelper.AreTrivial(this.left, this.right, null);
	}
}
/// <summary>
/// Integer operand whose only state is a readonly long.
/// </summary>
internal sealed class ContractLiteral : ContractOperand
{	private readonly long value;
	
	public override bool AllowsParent
	{	get
		{	return false;
		}
	}
	
	[Indexed] public long Value
	{	get
		{	return this.value;
		}
	}
	
	public ContractLiteral(long value)
	{	
		this.value = value;
	}
	
	public override void Accept(IVisitor visitor, object state = null)
	{	visitor.Visit(this, state);
	}
	
	/// <summary>
	/// Clone returns the same instance because the node holds nothing that could change.
	/// </summary>
	public override SymbolNode Clone()
	{	return this;
	}
	
	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{	writer.Write(TextBuilder.FormatLong(this.value, NumberStyle.Decimal), false);
	}
}
internal sealed partial class ContractName : ContractOperand, IRootProvider, IResolvable
{	private readonly QualifiedName source;
	
	/// <summary>
	/// Clone builds a new instance from Source alone, so the copy's Resolved is not taken from this
	/// one.
	/// </summary>
	[Expression] private SymbolNode resolved;
	
	public QualifiedName Source
	{	get
		{	return this.source;
		}
	}
	
	public SymbolNode Resolved
	{	get
		{	return this.resolved;
		}
	}
	
	public ContractName(QualifiedName source)
	{	
		this.source = source;
	}
	
	public override void Accept(IVisitor visitor, object state = null)
	{	visitor.Visit(this, state);
	}
	
	public override SymbolNode Clone()
	{	return new ContractName(this.source);
	}
}
/// <summary>
/// Range between two operands, emitted as minimum..maximum, such as 1..10, inside Open and Close.
/// </summary>
internal sealed class ContractInterval : ContractExpression
{	private readonly ContractOperand maximum;
	private readonly ContractOperand minimum;
	
	[Indexed] public ContractOperand Maximum
	{	get
		{	return this.maximum;
		}
	}
	
	[Indexed] public ContractOperand Minimum
	{	get
		{	return this.minimum;
		}
	}
	
	/// <summary>
	/// Parameters come minimum first while the fields are declared maximum first; ConsumeInterval
	/// passes the first child as minimum and the second as maximum.
	/// </summary>
	public ContractInterval(ContractOperand minimum, ContractOperand maximum)
	{	
		this.minimum = SymbolFinder<ContractOperand>.SubstituteIn(minimum, this);
		this.maximum = SymbolFinder<ContractOperand>.SubstituteIn(maximum, this);
	}
	
	public override void Accept(IVisitor visitor, object state = null)
	{	visitor.Visit(this, state);
	}
	
	public override SymbolNode Clone()
	{	return new ContractInterval(this.minimum, this.maximum);
	}
	
	public override void ApplyRules(ErrorCollector errors)
	{	base.ApplyRules(errors);
		errors.Add("Maximum", this.maximum);
		errors.Add("Minimum", this.minimum);
	}
	
	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{	writer.Open();
		this.minimum.Emit(writer, settings);
		writer.Write("..", false);
		this.maximum.Emit(writer, settings);
		writer.Close();
	}
	
	protected override bool IsTrivial()
	{	return ExpressionHelper.AreTrivial(this.maximum, this.minimum, null);
	}
}
/// <summary>
/// Operand-free named contracts; the private constructor means the four static instances are the
/// only ones, and Clone hands back the same one.
/// </summary>
internal sealed class ContractSimple : ContractExpression
{	private readonly string text;
	
	[Singleton] public static readonly ContractSimple NotEmpty = new ContractSimple("not-empty");
	
	[Singleton] public static readonly ContractSimple NotNull = new ContractSimple("not-null");
	
	[Singleton] public static readonly ContractSimple Pow2 = new ContractSimple("pow2");
	
	[Singleton] public static readonly ContractSimple Pow2Plus1 = new ContractSimple("pow2+1");
	
	public override bool AllowsParent
	{	get
		{	return false;
		}
	}
	
	[Indexed] public string Text
	{	get
		{	return this.text;
		}
	}
	
	/// <summary>
	/// Compares the text against each singleton's Text with string equality and returns the
	/// matching shared instance; unknown or null text returns null.
	/// </summary>
	[Factory] public static ContractSimple Lookup(string text)
	{	if (text == ContractSimple.NotEmpty.Text){
			return ContractSimple.NotEmpty;
		}
		if (text == ContractSimple.NotNull.Text){
			return ContractSimple.NotNull;
		}
		if (text == ContractSimple.Pow2.Text){
			return ContractSimple.Pow2;
		}
		if (text == ContractSimple.Pow2Plus1.Text){
			return ContractSimple.Pow2Plus1;
		}
		return null;
	}
	
	public override void Accept(IVisitor visitor, object state = null)
	{	visitor.Visit(this, state);
	}
	
	public override SymbolNode Clone()
	{	return this;
	}
	
	/// <summary>
	/// Writes the name inside Open and Close, for example not-null.
	/// </summary>
	public override void Emit(CodeWriter writer, ScopedSettings settings)
	{	writer.Open().Write(this.text, false).Close();
	}
	
	private ContractSimple(string text)
	{	
		this.text = text;
	}
}
internal sealed partial class ConfigArrayType : ConfigType
{	private ConfigType element;
	
	/// <summary>
	/// Arrays are reference types whatever their element type is.
	/// </summary>
	public override bool IsReference
	{	get
		{	return true;
		}
	}
	
	public ConfigType Element
	{	get
		{	return this.element;
		}
	}
	
	public override bool IsComposite
	{	get
		{	return true;
		}
	}
	
	/// <summary>
	/// Read-only and nullable both follow the element type, so an array of a nullable element
	/// reports itself nullable.
	/// </summary>
	public override bool IsReadOnly
	{	get
		{	return this.element.IsReadOnly;
		}
	}
	
	public override bool IsNullable
	{	get
		{	return this.element.IsNullable;
		}
	}
	
	/// <summary>
	/// The element's name with [] appended: an element named int gives int[], and an array of that
	/// gives int[][].
	/// </summary>
	public override string TypeName
	{	get
		{	return TextBuilder.Concat(this.element.TypeName, "[]");
		}
	}
	
	internal ConfigArrayType(ConfigType element)
	{	this.element = element;
	}
	
	/// <summary>
	/// Null input gives null; otherwise the type's own AsArray decides the result.
	/// </summary>
	[Factory] public static ConfigArrayType FromType(ConfigType type)
	{	if (type != null){
			return type.AsArray();
		}
		return null;
	}
	
	public override ConfigArrayType AsArray()
	{	return this;
	}
	
	/// <summary>
	/// Covariant: this array is a subtype of a composite type when this element is the same as, or
	/// a subtype of, that type's array element.
	/// </summary>
	public override bool IsSameOrSubtype(ConfigType type)
	{	return type.IsComposite && this.element.IsSameOrSubtype(
			type.AsArray().element);
	}
	
	/// <summary>
	/// Checks run in order: subtype, element-wise convertibility to another composite, then the any
	/// and variant targets, which accept every array.
	/// </summary>
	public override bool IsConvertibleTo(ConfigType type, bool strict = false)
	{	if (this.IsSameOrSubtype(type)){
			return true;
		}
		if (type.IsComposite && this.element.IsConvertibleTo(
			type.AsArray().element, strict)){
			return true;
		}
		if (type.IsAny){
			return true;
		}
		if (type.IsVariant){
			return true;
		}
		return false;
	}
	
	public override ConfigType Simplify()
	{	ConfigType simplified;
		
		// Keeps this type unless the element is nullable and simplifying it gives a non-nullable
		// type; only then is a new array of the simplified element built. Short-circuiting means
		// Simplify runs only for nullable elements.
		if (!this.element.IsNullable || (simplified = this.element.Simplify()).IsNullable){
			return this;
		}
		return simplified.ToArray();
	}
	
	public override string GetShortName(IReadOnlyList<string> usings = null, ClassType context = null)
	{	return TextBuilder.Concat(this.element.GetDisplayName(usings, context), "[]");
	}
	
	public override ConfigValue CreateValue()
	{	return new ConfigArray(this);
	}
	
	public override void WriteTo(CodeWriter writer, ScopedSettings settings)
	{	writer.Write(this.element, settings).Write("[]", false);
	}
	
	/// <summary>
	/// The field is cleared before recursing, so a path that leads back to this type finds no
	/// element and stops; members that read the element can't be used afterwards.
	/// </summary>
	internal override void ClearCache()
	{	ConfigType oldElement;
		
		base.ClearCache();
		oldElement = this.element;
		this.element = null;
		if (oldElement != null){
			oldElement.ClearCache();
		}
	}
	
	/// <summary>
	/// Returns a new expression converted to this array type, the same expression when no
	/// conversion applies, or null for a null literal or a type already visited with this
	/// exactness.
	/// </summary>
	internal override ConfigExpression MatchConversion(ConfigExpression expression, bool exact, TypeVisitSet visited)
	{	ConfigExpression converted;
		ArrayExpression array;
		ConfigExpression[] operands;
		int index;
		
		if (expression.IsNullLiteral){
			return null;
		}
		// The visited set blocks a second pass through the same type, which ends recursion through
		// types that refer back to each other.
		if (!visited.AddVisited(this, exact)){
			return null;
		}
		// A single value that fits the element, by subtype when exact and by convertibility
		// otherwise, is wrapped as a one-element array; an int expression aimed at int[] becomes a
		// one-item array at the expression's position.
		if (exact ? expression.ResultType.IsSameOrSubtype(this.Element) : expression.ResultType.IsConvertibleTo(
				this.Element, false)){
			ConfigExpression[] single = new ConfigExpression [1];
			single[0] = expression;
			converted = new ArrayExpression(this, this.Position, true, single, true);
			converted.SetPosition(expression.Position);
			return converted;
		}
		// Next the element type's Coerce is tried; only a result that is a different object counts
		// as a conversion and is wrapped in the same way.
		if ((converted = this.Element.Coerce(expression, visited)) != null && (object)converted != (object)expression){
			ConfigExpression[] single = new ConfigExpression [1];
			single[0] = converted;
			converted = new ArrayExpression(this, this.Position, true, single, true);
			converted.SetPosition(expression.Position);
			return converted;
		}
		// An existing array expression is converted element by element; one element that fails to
		// coerce abandons the whole conversion, and the original expression is returned.
		if ((array = expression as ArrayExpression) != null){
			operands = new ConfigExpression [array.Operands.Length];
			for (index = 0; index < operands.Length; index++){
				if ((operands[index] = this.Element.Coerce(array.Operands[index], visited)) == null){
					operands = null;
					break;
				}
			}
			if (operands != null){
				converted = new ArrayExpression(this, this.Position, true, operands, false);
				converted.SetPosition(expression.Position);
				return converted;
			}
		}
		return expression;
	}
}
/// <summary>
/// Holds one object tagged with an int key.
/// </summary>
internal sealed class SingleEntryCache
{	private object cached;
	private int cachedKey;
	
	/// <summary>
	/// A lookup with a different key also discards the stored object: after SetCached(x, 5),
	/// GetCached(6) returns null, and a later GetCached(5) returns null too.
	/// </summary>
	[Hook] public object GetCached(int key)
	{	if (this.cached == null || this.cachedKey != key){
			this.cached = null;
			return null;
		}
		return this.cached;
	}
	
	public void SetCached(object value, int key)
	{	if (value == null){
			this.cached = null;
			this.cachedKey = 0;
			return;
		}
		this.cached = value;
		this.cachedKey = key;
	}
	
	public SingleEntryCache()
	{	
	}
}
internal sealed partial class ClassType : ConfigType
{	static ClassType()
	{	ClassType.ObjectType = new ClassType("Object", null, null, false, null);
	}
	
	/// <summary>
	/// Root of the hierarchy, created in the static constructor with no fields, superclass or
	/// configurator; Build uses it as the parent when no superclass is given.
	/// </summary>
	[Singleton] public static readonly ClassType ObjectType;
	
	private IResolverFactory configurator;
	
	/// <summary>
	/// Count of visible fields from the layout; FindField searches only this many leading fields
	/// unless hidden fields are included.
	/// </summary>
	private readonly int inheritedFieldCount;
	
	/// <summary>
	/// Read by MatchConversion: an exact one-value conversion needs exactly one required field.
	/// </summary>
	private readonly int requiredFieldCount;
	
	private VariableDeclaration[] fields;
	
	private readonly bool hasHiddenFields;
	
	/// <summary>
	/// Set through the builder's Open; when true, MatchConversion delegates to the subclasses.
	/// </summary>
	private readonly bool isSealed;
	
	private readonly string typeName;
	
	private IIndexedList<ClassType> subclasses;
	
	private ClassType superClass;
	
	public override bool IsReference
	{	get
		{	return true;
		}
	}
	
	/// <summary>
	/// Walks up the superclass chain to the nearest type with its own configurator; null when no
	/// type in the chain has one.
	/// </summary>
	public IResolverFactory Configurator
	{	get
		{	IResolverFactory factory;
			ClassType parent;
			
			factory = this.configurator;
			if (factory == null){
				if ((parent = this.SuperClass) != null){
					factory = parent.Configurator;
				}
			}
			return factory;
		}
	}
	
	public int FieldCount
	{	get
		{	return this.fields.Length;
		}
	}
	
	public int InheritedFieldCount
	{	get
		{	return this.inheritedFieldCount;
		}
	}
	
	public bool HasHiddenFields
	{	get
		{	return this.hasHiddenFields;
		}
	}
	
	public override bool IsSealed
	{	get
		{	return this.isSealed;
		}
	}
	
	public override bool IsClass
	{	get
		{	return true;
		}
	}
	
	/// <summary>
	/// True only for a type that is not sealed, has no subclasses and derives directly from
	/// ObjectType.
	/// </summary>
	public override bool IsLeaf
	{	get
		{	return !this.IsSealed && this.SubclassCount == 0 && (object)this.superClass == 
				(object)ClassType.ObjectType;
		}
	}
	
	public override VariableDeclaration[] Fields
	{	get
		{	return this.fields;
		}
	}
	
	public override string TypeName
	{	get
		{	return this.typeName;
		}
	}
	
	/// <summary>
	/// Read under the shared ThreadLock, which AddSubclass also takes while it changes the list.
	/// </summary>
	public int SubclassCount
	{	get
		{	ThreadLock.Enter();
			try {
				if (this.subclasses != null){
					return this.subclasses.Length;
				}
				else {
					return 0;
				}
			}
			finally{
				ThreadLock.Exit();
			}
		}
	}
	
	public ClassType SuperClass
	{	get
		{	return this.superClass;
		}
	}
	
	[Factory] public static ClassTypeBuilder NewBuilder(string name, TinmanModule module)
	{	return new ClassTypeBuilder(name, module);
	}
	
	[Factory] public static ClassType FromType(ConfigType type)
	{	if (type != null){
			return type.AsClassType();
		}
		return null;
	}
	
	/// <summary>
	/// The superclass records this subclass before the field layout is computed; the layout
	/// combines inherited and own fields, and any fields past the visible count are hidden.
	/// </summary>
	internal ClassType(string name, VariableDeclaration[] fields = null, ClassType superClass = null, bool isSealed = false, IResolverFactory configurator = null)
	{	
		this.typeName = name;
		this.superClass = superClass;
		this.isSealed = isSealed;
		this.configurator = configurator;
		if (superClass != null){
			superClass.AddSubclass(this);
		}
		FieldLayout layout = new FieldLayout(this, fields, superClass);
		this.fields = layout.Fields;
		this.requiredFieldCount = layout.RequiredFieldCount;
		this.inheritedFieldCount = layout.VisibleFieldCount;
		this.hasHiddenFields = layout.Fields.Length > layout.VisibleFieldCount;
	}
	
	public override ClassType TryAsClass()
	{	return this;
	}
	
	/// <summary>
	/// The value's type must be a class type equal to or derived from this one, with a
	/// configurator, own or inherited, that is not this type's own configurator instance; otherwise
	/// a ConfigException is thrown. A subclass that only inherits this type's configurator
	/// therefore fails the last check.
	/// </summary>
	[Configure] public IFactory ConfigureDelegate(ConfigValue value)
	{	ClassType valueClass;
		IResolverFactory factory;
		
		if ((valueClass = value.ValueType.AsClassType()) == null){
			throw ConfigException.NotClassType("ClassType.ConfigureDelegate", value.ValueType);
		}
		if (!valueClass.IsSameOrSubtype(this)){
			throw ConfigException.NotAssignable("ClassType.ConfigureDelegate", value.ValueType, this);
		}
		if ((factory = valueClass.Configurator) == null){
			throw ConfigException.NoConfigurator("ClassType.ConfigureDelegate", value.ValueType);
		}
		else if ((object)factory == (object)this.configurator){
			throw ConfigException.NoConfigurator("ClassType.ConfigureDelegate", value.ValueType);
		}
		return factory.BuildConfig(value);
	}
	
	public VariableDeclaration GetField(string name, bool includeHidden = false)
	{	VariableDeclaration field;
		
		if ((field = this.FindField(name, includeHidden)) == null){
			throw ConfigException.NoSuchField("ClassType.GetField", this, name);
		}
		return field;
	}
	
	public VariableDeclaration GetFieldAt(int index)
	{	return this.fields[index];
	}
	
	/// <summary>
	/// Linear search by name over the first inheritedFieldCount fields, or over all fields when
	/// includeHidden is set; returns null on no match, where GetField throws.
	/// </summary>
	public VariableDeclaration FindField(string name, bool includeHidden = false)
	{	int count;
		int index;
		VariableDeclaration field;
		
		count = (includeHidden ? this.fields.Length : this.inheritedFieldCount);
		index = 0;
		while (index < count){
			field = this.GetFieldAt(index);
			if (field.Name.Equals(name)){
				return field;
			}
			index++;
		}
		return null;
	}
	
	public ClassType GetSubclass(int index)
	{	ClassType subclass;
		
		ThreadLock.Enter();
		try {
			subclass = this.subclasses.GetAt(index);
		}
		finally{
			ThreadLock.Exit();
		}
		return subclass;
	}
	
	/// <summary>
	/// Non-class targets never match; this type and ObjectType match at once; otherwise the
	/// superclass chain is walked, comparing each type with Equals.
	/// </summary>
	public override bool IsSameOrSubtype(ConfigType type)
	{	ClassType current;
		
		if (!type.IsClass){
			return false;
		}
		if ((object)type == (object)this || (object)type == (object)ClassType.ObjectType){
			return true;
		}
		for (current = this; current != null; current = current.SuperClass){
			if (current.Equals(type)){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Apart from subtypes, only the any type accepts a class value.
	/// </summary>
	public override bool IsConvertibleTo(ConfigType type, bool strict = false)
	{	if (this.IsSameOrSubtype(type)){
			return true;
		}
		if (type.IsAny){
			return true;
		}
		return false;
	}
	
	public override void Validate(ErrorCollector collector)
	{	if (this.fields == null){
			return;
		}
		foreach (VariableDeclaration field in this.fields){
			collector.Add(field.Name, field);
		}
	}
	
	public override ConfigValue CreateValue()
	{	return new ClassConfigValue(this);
	}
	
	public override void WriteTo(CodeWriter writer, ScopedSettings settings)
	{	NameNormalizer script;
		
		// The display name uses the current script's usings and the current type as context, both
		// taken from settings; without a script no usings are applied.
		script = ConfigContextExtensions.GetScript(settings);
		writer.Write(this.GetDisplayName(script == null ? null : script.usings, 
			ClassType.FromType(ConfigContextExtensions.GetCurrentType(settings))), false);
	}
	
	private static int CompareByName(ClassType first, ClassType second)
	{	return StringUtil.Compare(first.TypeName, second.TypeName);
	}
	
	/// <summary>
	/// Under the lock, duplicates are ignored and the list is sorted by type name after each add,
	/// so GetSubclass indexes follow name order.
	/// </summary>
	private void AddSubclass(ClassType subclass)
	{	ThreadLock.Enter();
		try {
			if (this.subclasses == null){
				this.subclasses = new ArrayList<ClassType>(12);
			}
			if (!this.subclasses.Contains(subclass)){
				this.subclasses.Add(subclass);
				Comparison2<ClassType> comparison = new Comparison2<ClassType>(ClassType.CompareByName);
				ArrayUtil2<ClassType>.Sort(this.subclasses, comparison);
			}
		}
		finally{
			ThreadLock.Exit();
		}
	}
	
	internal override void ClearCache()
	{	base.ClearCache();
		this.subclasses = null;
		this.superClass = null;
		this.configurator = null;
		// A non-empty fields array is dropped, an empty one is kept.
		if (this.fields != null && this.fields.Length != 0){
			this.fields = null;
		}
	}
	
	/// <summary>
	/// Returns a conversion into this class, the expression unchanged when none applies, or null
	/// for a null literal, a revisited type, or a failed or ambiguous match through a sealed type's
	/// subclasses.
	/// </summary>
	internal override ConfigExpression MatchConversion(ConfigExpression expression, bool exact, TypeVisitSet visited)
	{	ConfigExpression result;
		ConfigExpression converted;
		int index;
		ConfigExpression[] operands;
		
		if (expression.IsNullLiteral){
			return null;
		}
		if (!visited.AddVisited(this, exact)){
			return null;
		}
		result = expression;
		// A sealed type delegates to every subclass: any subclass returning null gives null, and a
		// second subclass offering a conversion also gives null. With subclasses A and B, if only
		// A converts the expression, A's result is returned.
		if (this.IsSealed){
			for (index = 0; index < this.SubclassCount; index++){
				if ((converted = this.GetSubclass(index).MatchConversion(expression, exact, visited)) == null){
					return null;
				}
				if ((object)converted != (object)expression){
					if ((object)result != (object)expression){
						return null;
					}
					result = converted;
				}
			}
			return result;
		}
		// The one-field wrap needs at least one field, and under exact matching exactly one field
		// must be required.
		if (this.Fields.Length < 1){
			return expression;
		}
		if (exact && this.requiredFieldCount != 1){
			return expression;
		}
		// The first field receives the value, so it can't be extern, and every later field must be
		// extern or have an initializer.
		if (this.Fields[0].IsExtern){
			return expression;
		}
		for (index = 1; index < this.Fields.Length; index++){
			if (!this.Fields[index].IsExtern && this.Fields[index].Initializer == null){
				return expression;
			}
		}
		// Wrapping is skipped when this class is the first field's type or a subtype of it, which
		// keeps a class from being wrapped into its own field.
		if (this.IsSameOrSubtype(this.Fields[0].ResolvedType)){
			return expression;
		}
		// A value already of the first field's type becomes an object expression with that value
		// as its only operand; otherwise the field type's own conversion is tried and wrapped when
		// it produces something new.
		if (expression.ResultType.IsSameOrSubtype(this.Fields[0].ResolvedType)){
			operands = new ConfigExpression [1];
			operands[0] = expression;
			result = new ObjectExpression(this, this.Position, false, null, operands, true);
			result.SetPosition(expression.Position);
			return result;
		}
		if ((converted = this.Fields[0].ResolvedType.MatchConversion(expression, exact, visited)) != null 
			&& (object)converted != (object)expression){
			operands = new ConfigExpression [1];
			operands[0] = converted;
			result = new ObjectExpression(this, this.Position, false, null, operands, true);
			result.SetPosition(expression.Position);
			return result;
		}
		return expression;
	}
}
internal sealed partial class ClassTypeBuilder
{	private IResolverFactory configurator;
	
	/// <summary>
	/// Fields declared on the builder itself, in order; inherited fields are checked against but
	/// not stored here.
	/// </summary>
	private IIndexedList<VariableDeclaration> fields;
	
	private bool hasExternFields;
	
	private bool isSealed;
	
	private TinmanModule module;
	
	private string name;
	
	private ClassType superClass;
	
	internal ClassTypeBuilder(string name, TinmanModule module)
	{	
		this.name = name;
		this.module = module;
		this.fields = new ArrayList<VariableDeclaration>(12);
	}
	
	/// <summary>
	/// Sets isSealed, which the built ClassType reports through IsSealed.
	/// </summary>
	public ClassTypeBuilder Open()
	{	this.isSealed = true;
		return this;
	}
	
	/// <summary>
	/// Extern fields need a configurator on the builder or, failing that, on the superclass. The
	/// type is then made with ObjectType as the default parent, given the module as Origin and
	/// registered, and the builder's state is cleared, so one builder builds one type.
	/// </summary>
	public ClassType Build()
	{	ClassType type;
		ClassType parent;
		
		if (this.hasExternFields){
			if (this.configurator == null){
				if (this.superClass == null || this.superClass.Configurator == null){
					throw ConfigException.CannotBuildType("ClassTypeBuilder.Build", this.name, "Classes with external fields must have a configurator!");
				}
			}
		}
		parent = this.superClass == null ? ClassType.ObjectType : this.superClass;
		type = new ClassType(this.name, this.fields.ToArray(), 
			parent, this.isSealed, this.configurator){Origin = this.module};
		ConfigType.Register(type);
		this.name = null;
		this.fields = null;
		this.superClass = null;
		this.configurator = null;
		this.module = null;
		return type;
	}
	
	public ClassTypeBuilder WithConfigurator(IResolverFactory configurator)
	{	this.configurator = configurator;
		return this;
	}
	
	public ClassTypeBuilder AddTypedField(string name, INamed type, ConfigValue value = null, string constraint = null)
	{	return this.AddField(name, type.Name, value, constraint);
	}
	
	/// <summary>
	/// Without a given value, reference types default to the null value and others to the type's
	/// default value; the value is wrapped as a literal initializer.
	/// </summary>
	public ClassTypeBuilder AddField(string name, ConfigType type, ConfigValue value = null, string constraint = null)
	{	ConfigValue defaultValue;
		
		if (value == null){
			if (type.IsReference){
				defaultValue = ConfigValue.NullValue;
			}
			else {
				defaultValue = type.CreateDefaultValue();
			}
		}
		else {
			defaultValue = value;
		}
		this.AddFieldInternal(ClassTypeBuilder.CreateField(name, type, Behavior.Default, new HexLiteralExpression(defaultValue, false), null, constraint));
		return this;
	}
	
	public ClassTypeBuilder AddTypedFieldWithDefault(string name, INamed type, string constraint = null)
	{	return this.AddFieldWithDefault(name, type.Name, constraint);
	}
	
	/// <summary>
	/// Adds a field with no initializer, where AddField always supplies one.
	/// </summary>
	public ClassTypeBuilder AddFieldWithDefault(string name, ConfigType type, string constraint = null)
	{	this.AddFieldInternal(ClassTypeBuilder.CreateField(name, type, Behavior.Default, null, null, constraint));
		return this;
	}
	
	/// <summary>
	/// Virtual fields take the type's default value even for reference types, and they carry the
	/// handler; a ParseException while creating the field is reported and null is returned in place
	/// of the builder.
	/// </summary>
	public ClassTypeBuilder AddVirtualField(string name, ConfigType type, Handler handler, ConfigValue value = null)
	{	ConfigValue defaultValue;
		VariableDeclaration field;
		
		if (value == null){
			defaultValue = type.CreateDefaultValue();
		}
		else {
			defaultValue = value;
		}
		try {
			field = ClassTypeBuilder.CreateField(name, type, Behavior.Default, new HexLiteralExpression(defaultValue, false), handler, null);
		}
		catch (ParseException exception){
			TinmanException.ReportImpossible("ClassTypeBuilder.FieldVirtual", exception);
			return null;
		}
		this.AddFieldInternal(field);
		return this;
	}
	
	public ClassTypeBuilder WithSuperClass(INamed type)
	{	if (!type.Name.IsClass){
			throw ConfigException.NotClassType("ClassTypeBuilder.SuperClass", type.Name);
		}
		return this.SetSuperClass(type.Name.AsClass());
	}
	
	/// <summary>
	/// Every field added so far is checked against the new superclass's visible fields; null clears
	/// the superclass with no checks. AddFieldInternal checks later fields the same way, so the
	/// order of calls does not matter.
	/// </summary>
	public ClassTypeBuilder SetSuperClass(ClassType superClass)
	{	int index;
		string fieldName;
		
		this.superClass = superClass;
		if (this.superClass != null){
			for (index = 0; index < this.fields.Length; index++){
				fieldName = this.fields.GetAt(index).Name;
				if (this.superClass.FindField(fieldName, false) != null){
					throw ConfigException.CannotBuildType("ClassTypeBuilder.SuperClass", this.name, TextBuilder.CreateParser("A field named '#' is already inherited from super class!").Fill(fieldName, null));
				}
			}
		}
		return this;
	}
	
	/// <summary>
	/// A constraint is parsed in a scope where # names the field's value, typed as the field's
	/// type, then marked as an internal position and validated against its text; an initializer, if
	/// any, is coerced to the field type.
	/// </summary>
	private static VariableDeclaration CreateField(string name, ConfigType type, Behavior behavior, ConfigExpression initializer, Handler handler, string constraint)
	{	ConfigExpression check;
		VariableScope scope;
		
		if (constraint != null){
			scope = new VariableScope(null);
			scope.DefineSymbol("#", type);
			check = ConfigExpression.ParseExpression(constraint, scope, null);
			check.SetPosition(Point.Internal);
			PsiNodeExtensions.ValidateNode(check, constraint);
		}
		else {
			check = null;
		}
		return new VariableDeclaration(name, Point.Empty, type, Point.Empty, false, behavior, null, initializer == null ? null : 
			type.Coerce(initializer), handler, check, null);
	}
	
	private void AddFieldInternal(VariableDeclaration field)
	{	int index;
		
		if (this.superClass != null && this.superClass.FindField(field.Name, false) != null){
			throw ConfigException.CannotBuildType("ClassTypeBuilder.FieldInternal", this.name, TextBuilder.CreateParser("Field '#' is already inherited from super class!").Fill(field.Name, null));
		}
		// An initializer not assignable to the field type is rejected, except a null literal on a
		// reference type.
		if (field.Initializer != null && !field.Initializer.IsAssignableTo(field.ResolvedType)){
			if (!field.ResolvedType.IsReference || !field.Initializer.IsNullLiteral){
				throw ConfigException.CannotBuildType("ClassTypeBuilder.FieldInternal", this.name, TextBuilder.CreateParser("Field '#' has bad default value!").Fill(field.Name, null));
			}
		}
		// Names must be unique among the builder's own fields, compared with ordinal string
		// equality.
		for (index = 0; index < this.fields.Length; index++){
			if (this.fields.GetAt(index).Name == 
				field.Name){
				throw ConfigException.CannotBuildType("ClassTypeBuilder.FieldInternal", this.name, TextBuilder.CreateParser("A field named '#' has already been declared!").Fill(field.Name, null));
			}
		}
		// Once any extern field is added, Build requires a configurator.
		this.hasExternFields = this.hasExternFields || field.IsExtern;
		this.fields.Add(field);
	}
}
internal sealed class FieldSet : SizedObject, IDescribable
{	private readonly IIndexedList<NameNormalizer> members;
	
	public IReadOnlyList<NameNormalizer> Members
	{	get
		{	return this.members;
		}
	}
	
	/// <summary>
	/// Sum of symbol counts across all members; members with 3 and 4 symbols give 7.
	/// </summary>
	protected override int Size
	{	get
		{	int size;
			int index;
			
			size = 0;
			index = 0;
			while (index < this.members.Length){
				size += this.members.GetAt(index).Symbols.Count;
				index++;
			}
			return size;
		}
	}
	
	public FieldSet()
	{	
		this.members = new ArrayList<NameNormalizer>(12);
	}
	
	public void DescribeChildren(ErrorCollector collector)
	{	int index;
		NameNormalizer member;
		string name;
		
		index = 0;
		while (index < this.members.Length){
			member = this.members.GetAt(index);
			// A member whose script has a base name is added under that name; any other member
			// validates itself into the collector.
			name = StringUtil.GetBaseName(member.Script, null);
			if (name != null){
				collector.Add(name, member);
			}
			else {
				member.Validate(collector);
			}
			index++;
		}
	}
}
/// <summary>
/// Makes ParseFailure messages; the last constructor argument marks a warning, which is true only
/// for ConversionMayFail and chosen by the caller for ConstraintFailed.
/// </summary>
internal static class CompileErrors
{	public static ParseFailure NameUnresolved(Point position, string name)
	{	return new ParseFailure(position, TextBuilder.CreateParser("The name '#' cannot be resolved!").Fill(name, null), false);
	}
	
	public static ParseFailure TypeNotInferred(Point position, string name)
	{	return new ParseFailure(position, TextBuilder.CreateParser("Type of '#' cannot be inferred!").Fill(name, null), 
			false);
	}
	
	public static ParseFailure ConstraintFailed(ConfigExpression constraint, ConfigValue value, bool isWarning)
	{	return new ParseFailure(constraint.Position, TextBuilder.CreateEncoder("Constraint {#} failed for: #").Fill2(constraint).Fill(value), 
			isWarning);
	}
	
	public static ParseFailure ConversionMayFail(ExpressionNode node, ConfigType from, ConfigType to)
	{	return new ParseFailure(node.Location, TextBuilder.CreateEncoder("Type conversion from '#' to '#' might fail at runtime.").Fill2(from.GetDisplayName(null, null), null).Fill(to.GetDisplayName(null, null), null), 
			true);
	}
	
	public static ParseFailure DuplicateMemberName(ExpressionNode node, string name)
	{	return new ParseFailure(node.Location, TextBuilder.CreateParser("Duplicate member name: '#'").Fill(name, null), 
			false);
	}
	
	public static ParseFailure DuplicateParameterName(ExpressionNode node, string name)
	{	return new ParseFailure(node.Location, TextBuilder.CreateParser("Duplicate parameter name: '#'").Fill(name, null), 
			false);
	}
	
	public static ParseFailure InvalidArgumentCount(Point position)
	{	return new ParseFailure(position, "Invalid number of arguments!", false);
	}
	
	public static ParseFailure NotArrayType(ExpressionNode node, ConfigType type)
	{	return new ParseFailure(node.Location, TextBuilder.CreateParser("Type '#' is not an array type!").Fill(type.GetDisplayName(null, null), 
			null), false);
	}
	
	public static ParseFailure NotClassType(ExpressionNode node, ConfigType type)
	{	return new ParseFailure(node.Location, TextBuilder.CreateParser("Type '#' is not a class type!").Fill(type.GetDisplayName(null, null), 
			null), false);
	}
	
	public static ParseFailure NotNullable(ExpressionNode node, ConfigType type)
	{	return new ParseFailure(node.Location, TextBuilder.CreateParser("Type '#' is not nullable!").Fill(type.GetDisplayName(null, null), 
			null), false);
	}
	
	public static ParseFailure MissingField(Point position, string fieldName, ConfigType type)
	{	return new ParseFailure(position, TextBuilder.CreateEncoder("The type '#' does not contain a field named '#'!").Fill2(type.GetDisplayName(null, null), null).Fill(fieldName, null), 
			false);
	}
	
	public static ParseFailure RequiredFieldUnset(Point position, VariableDeclaration field)
	{	ClassType type;
		
		// The field's ResolvedType2 is used as a ClassType for the message.
		type = field.ResolvedType2;
		return new ParseFailure(position, TextBuilder.CreateEncoder("The required field '#' of type '#' is not set!").Fill2(field.Name, null).Fill(type.GetDisplayName(null, null), 
			null), false);
	}
	
	public static ParseFailure RequiredParamsFirst(ExpressionNode node)
	{	return new ParseFailure(node.Location, "Required parameters must appear first!", false);
	}
	
	public static ParseFailure InvalidValue(ExpressionNode node, ConfigType actual, ConfigType expected)
	{	return new ParseFailure(node.Location, TextBuilder.CreateEncoder("Invalid value: expected '#', got '#'!").Fill2(expected.GetDisplayName(null, null), null).Fill(actual.GetDisplayName(null, null), 
			null), false);
	}
	
	/// <summary>
	/// Placeholders are filled from Fill4 down to Fill in template order: kind, name, expected,
	/// actual; read-only declarations are called fields and the rest parameters.
	/// </summary>
	public static ParseFailure InvalidFieldValue(ExpressionNode node, VariableDeclaration declaration, ConfigType actual, ConfigType expected)
	{	return new ParseFailure(node.Location, TextBuilder.CreateWriter("Invalid value for # '#': expected '#', got '#'!").Fill4(declaration.IsReadOnly ? "field" : "parameter", null).Fill3(declaration.Name, 
			null).Fill2(expected.GetDisplayName(null, null), null).Fill(actual.GetDisplayName(null, null), 
			null), false);
	}
	
	/// <summary>
	/// A null or empty name gives the generic message without a name.
	/// </summary>
	public static ParseFailure UnknownType(Point position, string name = null)
	{	if (StringUtil.IsNullOrEmpty(name)){
			return new ParseFailure(position, "Unknown type!", false);
		}
		return new ParseFailure(position, TextBuilder.Concat("Unknown type: ", name), false);
	}
}
