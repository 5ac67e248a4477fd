/*
 * Declares the interfaces that link the program's parts: visitors over syntax and documentation
 * nodes, symbol sources, configuration binders and builders, custom collection contracts, byte
 * streams and page caches, geometry and curve values, and file sources. Most symbol sources share
 * one shape: an [Indexed] property holding one item or a list, plus IConverter.GetFlags mapping
 * such a node to a flag struct like AccessMask, RuleFlags or LayoutFlags. Many members are default
 * interface methods that forward to another member, so an implementation supplies the core member
 * and inherits its aliases.
 */
#region Visitors
/// <summary>
/// The overload is chosen by the static type of node at the call site, and the object state
/// argument carries caller data to whichever overload runs.
/// </summary>
internal interface IVisitor
{
    void Visit(Argument node, object state);
    void Visit(AttributeSymbol node, object state);
    void Visit(SwitchCase node, object state);
    void Visit(CodeUnit node, object state);
    void Visit(ContractCompare node, object state);
    void Visit(ContractBinary node, object state);
    void Visit(ContractLiteral node, object state);
    void Visit(ContractName node, object state);
    void Visit(ContractInterval node, object state);
    void Visit(ContractSimple node, object state);
    void Visit(DelegateSymbol node, object state);
    void Visit(ParameterList node, object state);
    void Visit(ClassSymbol node, object state);
    void Visit(BinaryExpression node, object state);
    void Visit(InvocationExpression node, object state);
    void Visit(CastExpression node, object state);
    void Visit(DefaultExpression node, object state);
    void Visit(ConditionalExpression node, object state);
    void Visit(IndexExpression node, object state);
    void Visit(LiteralExpression node, object state);
    void Visit(MemberAccessExpression node, object state);
    void Visit(NamedCallExpression node, object state);
    void Visit(ArrayCreation node, object state);
    void Visit(UnaryExpression node, object state);
    void Visit(ParameterSymbol node, object state);
    void Visit(CodeLibrary node, object state);
    void Visit(CharLiteral node, object state);
    void Visit(RealLiteral node, object state);
    void Visit(StringLiteral node, object state);
    void Visit(LiteralValues node, object state);
    void Visit(IntegerLiteral node, object state);
    void Visit(PropertySymbol node, object state);
    void Visit(MethodSymbol node, object state);
    void Visit(StructField node, object state);
    void Visit(OverloadCandidate node, object state);
    void Visit(ConstantMember node, object state);
    void Visit(ParameterInfo node, object state);
    void Visit(MemberGroup node, object state);
    void Visit(Block node, object state);
    void Visit(AnnotatedStatement node, object state);
    void Visit(CommentBlock node, object state);
    void Visit(DebugBlock node, object state);
    void Visit(DoWhileStatement node, object state);
    void Visit(ExpressionStatement node, object state);
    void Visit(ForStatement node, object state);
    void Visit(ForEachStatement node, object state);
    void Visit(IfStatement node, object state);
    void Visit(ReturnStatement node, object state);
    void Visit(JumpStatement node, object state);
    void Visit(SwitchStatement node, object state);
    void Visit(ThrowStatement node, object state);
    void Visit(TryStatement node, object state);
    void Visit(VariableStatement node, object state);
    void Visit(WhileStatement node, object state);
    void Visit(ArrayType node, object state);
    void Visit(GenericTypeReference node, object state);
    void Visit(ValueTypeNode node, object state);
    void Visit(TypeParameterConstraint node, object state);
    void Visit(PredefinedType node, object state);
    void Visit(ConstantSymbol node, object state);
    void Visit(DocComment node, object state);
    void Visit(DocBlockContent node, object state);
    void Visit(ExceptionNode node, object state);
    void Visit(WhitespaceNode node, object state);
    void Visit(CodeBlockNode node, object state);
    void Visit(ListNode node, object state);
    void Visit(ParamRefNode node, object state);
    void Visit(SeeNode node, object state);
    void Visit(TextNode2 node, object state);
    void Visit(ParaNode node, object state);
    void Visit(ParamNode node, object state);
    void Visit(MemberRefNode node, object state);
    void Visit(SeeAlsoNode node, object state);
    void Visit(TypeParamNode node, object state);
    void Visit(ValueNode node, object state);
}

/// <summary>
/// Is itself a content and code node; Accept hands it to an IListVisitor, which adds VisitSidebar
/// and VisitExample to IContentVisitor.
/// </summary>
internal interface IAnnotatedVisitor : IContentNode, ISerializable, IDescribable, CodeNode
{
    void Accept(IListVisitor visitor, object state);
}

internal interface IListVisitor : IContentVisitor
{
    void VisitSidebar(SidebarNode node, object state);
    void VisitExample(ExampleNode node, object state);
}
#endregion

#region Symbols
internal interface IRootProvider
{
    SymbolNode Root { get; }
}

internal interface IIndexed
{
    int Index { get; set; }
}

/// <summary>
/// GetFlags, inherited from IConverter, maps a type symbol to its TypeUsageFlags value.
/// </summary>
internal interface IKeyedSource : Describable, IConverter<TypeSymbol, TypeUsageFlags>
{
    [Indexed]
    TypeSymbol Key { get; }
}

/// <summary>
/// Three tests, each overloaded for TypeSymbol, SymbolModifier and TypeParameterConstraint, nine
/// members in all.
/// </summary>
internal interface IMatcher
{
    [HotPath]
    bool IsCompatibleWith(TypeSymbol type);
    [HotPath]
    bool IsCompatibleWith(SymbolModifier modifier);
    [HotPath]
    bool IsCompatibleWith(TypeParameterConstraint constraint);
    [HotPath]
    bool IsSameOrSubtype(TypeSymbol type);
    [HotPath]
    bool IsSameOrSubtype(SymbolModifier modifier);
    [HotPath]
    bool IsSameOrSubtype(TypeParameterConstraint constraint);
    [HotPath]
    bool IsExactly(TypeSymbol type);
    [HotPath]
    bool IsExactly(SymbolModifier modifier);
    [HotPath]
    bool IsExactly(TypeParameterConstraint constraint);
}

/// <summary>
/// The list form of IKeyedSource: the same bases, but a Buffer of type symbols instead of one Key.
/// </summary>
internal interface IBufferedSource : Describable, IConverter<TypeSymbol, TypeUsageFlags>
{
    [Indexed]
    IReadOnlyList<TypeSymbol> Buffer { get; }
}

internal interface IValueHolder<T0> where T0 : struct
{
    T0 Value { get; }
    SymbolNode Attach(SymbolNode node, T0 value);
}

/// <summary>
/// T0 is contravariant, so a converter over SymbolNode can stand in for one over any derived node;
/// out on T1 gives no conversions, since variance applies only to reference types and T1 must be a
/// struct.
/// </summary>
internal interface IConverter<in T0, out T1> where T0 : SymbolNode where T1 : struct
{
    T1 GetFlags(T0 node);
}

/// <summary>
/// GetFlags here yields a ResolutionState for a ConstantSymbol.
/// </summary>
internal interface IDescriptorSource : IConverter<ConstantSymbol, ResolutionState>
{
    [Indexed]
    ConstantSymbol Descriptor { get; }
}

internal interface IMarkerSource
{
    [Indexed]
    DocBlockContent Marker { get; }
}

internal interface IHolder
{
    [Indexed]
    DocComment Held { get; }
}

/// <summary>
/// IMaskedValue holds one Statement and IMaskedSource a list; both map statements to AccessMask,
/// whose statement-kind bits lie above bit 15.
/// </summary>
internal interface IMaskedValue : IStatementFlags, IConverter<Statement, AccessMask>
{
    [Indexed]
    Statement Mask { get; }
}

internal interface IMaskedSource : IStatementFlags, IConverter<Statement, AccessMask>
{
    [Indexed]
    IReadOnlyList<Statement> Masks { get; }
}

/// <summary>
/// IRuleSource holds one Expression and IRuleSetSource a list; both map expressions to the 64-bit
/// RuleFlags.
/// </summary>
internal interface IRuleSource : IExpressionFlags, IConverter<Expression, RuleFlags>
{
    [Indexed]
    Expression Rule { get; }
}

internal interface IRuleSetSource : IExpressionFlags, IConverter<Expression, RuleFlags>
{
    [Indexed]
    IReadOnlyList<Expression> Rules { get; }
}

internal interface IGroupConverter : IConverter<AttributeSymbol, LayoutFlags>
{
    [Indexed]
    IReadOnlyList<AttributeSymbol> Groups { get; }
}

internal interface IListProvider
{
    [Indexed]
    IReadOnlyList<ValueTypeNode> Items { get; }
}

internal interface IModeProvider
{
    [Indexed]
    RenderFlags ModeFlagsValue { get; }
}

internal interface IPathSource : IConverter<ParameterInfo, ModeFlags>
{
    [Indexed]
    IReadOnlyList<ParameterInfo> Paths { get; }
}

/// <summary>
/// Has no converter; Instantiate takes a list of type symbols and returns a SymbolModifier.
/// </summary>
internal interface IPageSource
{
    [Indexed]
    IReadOnlyList<TypeParameterConstraint> Pages { get; }
    SymbolModifier Instantiate(IReadOnlyList<TypeSymbol> arguments);
}

internal interface IHeaderProvider
{
    [Indexed]
    ContractExpression Header { get; }
}
#endregion

#region Configuration
/// <summary>
/// IStringNode already brings in IStringContainer and ConfigBase; this adds lookup of a ConfigType
/// by name and setting a variable.
/// </summary>
internal interface IResolver : IStringNode, IStringContainer, ConfigBase
{
    ConfigType LookupSymbol(string name);
    void SetVariable(string name, ConfigValue value);
}

internal interface IStringContainer : ConfigBase
{
    int Count { get; }
    ISequence<string> Keys { get; }
    bool ContainsField(string name);
    /// <summary>
    /// GetSubset returns an IStringNode, so a nested section also offers Find, GetSchema and
    /// NodeRevision.
    /// </summary>
    IStringNode GetSubset(string name);
    ConfigType FindType(string name);
}

internal interface IStringNode : IStringContainer, ConfigBase
{
    VariableDeclaration GetSchema(string name);
    /// <summary>Changes whenever a value in this node or its parents changes.</summary>
    int NodeRevision { get; }
    ConfigValue Find(string name, ConfigValue[] arguments = null);
}

/// <summary>
/// INumber, IVectorLike and IFlagged extend this, each turning itself into a ConfigValue through
/// ToConfig.
/// </summary>
internal interface IFactory
{
    ConfigValue ToConfig();
}

internal partial interface IBinder<T0> : INamed, IDirectoryProvider
{
    /// <summary>
    /// The Bind members produce T0 from config or a normalized name, as one value, an array or an
    /// IIndexedList; the Serialize members go back to ConfigValue, and ToValue is a default that
    /// calls Serialize.
    /// </summary>
    [Configure]
    T0 BindMember(ConfigValue config, string member);
    [Configure]
    T0 BindName(NameNormalizer normalizer, string name);
    [Configure]
    T0 BindValue(ConfigValue config);
    [Configure]
    T0[] BindArray(ConfigValue config);
    [Configure]
    IIndexedList<T0> BindList(ConfigValue config);
    ConfigValue Serialize(T0 value);
    ConfigValue SerializeArray(T0[] values);
    ConfigValue SerializeSequence(System.Collections.Generic.IEnumerable<T0> values);
    ConfigValue SerializeList(IReadOnlyList<T0> values);
    ConfigValue ToValue(T0 value) => Serialize(value);
}

internal interface INamed : IDirectoryProvider
{
    ConfigType Name { get; }
}

internal partial interface IBuilder<T0> : IBinder<T0>, INamed, IDirectoryProvider
{
    /// <summary>
    /// Add, AddItem and Define forward to Register and AddDefault to RegisterDefault, passing name,
    /// value and description unchanged, so only Register and RegisterDefault need implementing.
    /// </summary>
    void Register(string name, T0 value, string description = null);
    IBuilder<T0> WithOptions(bool strict = false, bool lenient = false);
    /// <summary>
    /// Returns IBinder&lt;T0&gt;, not IBuilder&lt;T0&gt;, so Register and the other builder members
    /// are not reachable on its result without a cast.
    /// </summary>
    IBinder<T0> WithMerger(IMerger<T0> merger);
    void RegisterDefault(string name, T0 value, string description = null);
    /// <summary>Orders the registered values by the comparer.</summary>
    IBuilder<T0> WithComparer(System.Collections.Generic.IComparer<T0> comparer);
    void Add(string name, T0 value, string description = null) => Register(name, value, description);
    void AddItem(string name, T0 value, string description = null) => Register(name, value, description);
    void Define(string name, T0 value, string description = null) => Register(name, value, description);
    void AddDefault(string name, T0 value, string description = null) => RegisterDefault(name, value, description);
    /// <summary>
    /// Build, Finish, Prepare, Complete and the member after them forward to WithOptions with the
    /// same strict and lenient flags; SortedBy forwards to WithComparer.
    /// </summary>
    IBuilder<T0> Build(bool strict = false, bool lenient = false) => WithOptions(strict, lenient);
    IBuilder<T0> Finish(bool strict = false, bool lenient = false) => WithOptions(strict, lenient);
    IBuilder<T0> Prepare(bool strict = false, bool lenient = false) => WithOptions(strict, lenient);
    IBuilder<T0> Complete(bool strict = false, bool lenient = false) => WithOptions(strict, lenient);
    IBuilder<T0> __n30c3185ea1a1cf4601c9e0d3(bool strict = false, bool lenient = false) => WithOptions(strict, lenient);
    IBuilder<T0> SortedBy(System.Collections.Generic.IComparer<T0> comparer) => WithComparer(comparer);
}

/// <summary>
/// BuildConfig yields an IFactory, whose ToConfig gives a ConfigValue again; Apply returns nothing
/// and takes an ErrorCollector beside the config.
/// </summary>
internal interface IResolverFactory : INamed, IDirectoryProvider
{
    [Configure]
    IFactory BuildConfig(ConfigValue config);
    void Apply(ConfigValue config, ErrorCollector errors);
}

internal interface IMerger<T0>
{
    T0 Merge(T0 first, T0 second);
    int[] MatchIndices(T0 item, IReadOnlyList<T0> items);
}
#endregion

#region Collections
/// <summary>
/// IReadOnlyList here is the program's own interface, not the System.Collections.Generic one. Both
/// Count members return Length, so Count is the same through either interface; Items returns Array
/// and Get calls GetAt.
/// </summary>
internal interface IReadOnlyArray<T0> : IReadOnlyList<T0>, ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, System.IEquatable<IReadOnlyList<T0>>
{
    T0[] Array { get; }
    int Count => Length;
    T0[] Items => Array;
    T0 Get(int index) => GetAt(index);
}

/// <summary>
/// Add comes from IMatchTest and, like the other adding and removing members, returns bool;
/// RemoveWhere takes the program's Filter delegate.
/// </summary>
internal interface IMutableList<T0> : ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, IMatchTest<T0>
{
    bool AddRange(System.Collections.Generic.IEnumerable<T0> items);
    bool AddRange(T0[] items, int start = 0, int count = -1);
    void Clear();
    bool Remove(T0 item);
    bool RemoveRange(System.Collections.Generic.IEnumerable<T0> items);
    bool RemoveWhere(Filter<T0> filter);
}

/// <summary>
/// Length is the count to implement: akta and the Count members of derived interfaces return it.
/// ToArray may take a Comparison2 to order the result.
/// </summary>
internal interface ISequence<T0> : System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable
{
    int Length { get; }
    int akta => Length;
    [HotPath]
    bool Contains(T0 item);
    bool ContainsAll(System.Collections.Generic.IEnumerable<T0> items);
    bool ContainsAll(ISequence<T0> items);
    bool ContainsAll(IReadOnlyList<T0> items);
    [HotPath]
    T0 First();
    [HotPath]
    T0 Last();
    [HotPath]
    T0[] ToArray();
    [HotPath]
    T0[] ToArray(Comparison2<T0> comparison);
    T0[] CopyTo(T0[] array, int index = 0);
}

/// <summary>
/// Lookups go both ways through IMapView's GetValue and GetKey, each with a fallback that defaults
/// to default(T); RemoveKey and RemoveValue remove from either side.
/// </summary>
internal interface IBiMap<T0, T1> : IMapView<T0, T1>
{
    void Clear();
    void Set(T0 key, T1 value);
    T1 RemoveKey(T0 key);
    T0 RemoveValue(T1 value);
}

internal interface IMapView<T0, T1>
{
    int Size { get; }
    ISequence<MapEntry<T0, T1>> Pairs { get; }
    ISequence<T0> Keys { get; }
    ISequence<T1> Values { get; }
    bool ContainsKey(T0 key);
    bool ContainsValue(T1 value);
    T1 GetValue(T0 key, T1 fallback = default);
    T0 GetKey(T1 value, T0 fallback = default);
}

internal interface ISizedBuffer : IAllocator
{
    int Capacity { get; }
    void EnsureCapacity(int capacity);
    void TrimExcess();
}

/// <summary>
/// T0 is contravariant, so an IMatchTest&lt;object&gt; serves where an IMatchTest&lt;string&gt; is
/// wanted.
/// </summary>
internal interface IMatchTest<in T0>
{
    bool Add(T0 item);
}

internal interface IDeque<T0> : IReadOnlyList<T0>, ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, System.IEquatable<IReadOnlyList<T0>>, IMatchTest<T0>
{
    void Clear();
    T0 PeekFirst();
    T0 PeekLast();
    T0 PopFirst();
    T0 PopLast();
    void PushFirst(T0 item);
    void PushLast(T0 item);
}

/// <summary>
/// SetValue and Remove both return a T1; Remove's fallback defaults to default(T1).
/// </summary>
internal interface IDictionaryBase<T0, T1> : IPairCollection<T0, T1>, ISequence<MapEntry<T0, T1>>, System.Collections.Generic.IEnumerable<MapEntry<T0, T1>>, System.Collections.IEnumerable
{
    void Clear();
    T1 SetValue(T0 key, T1 value);
    T1 Remove(T0 key, T1 fallback = default);
}

internal interface IPairCollection<T0, T1> : ISequence<MapEntry<T0, T1>>, System.Collections.Generic.IEnumerable<MapEntry<T0, T1>>, System.Collections.IEnumerable
{
    ISequence<T0> FirstKeys { get; }
    ISequence<T1> SecondValues { get; }
    bool ContainsKey(T0 key);
    T1 GetValueOrDefault(T0 key, T1 fallback = default);
}

/// <summary>
/// Adds removal at either end, yielding the whole pair or only its key, to the dictionary and the
/// first and last views of IPairView.
/// </summary>
internal interface IPairDeque<T0, T1> : IDictionaryBase<T0, T1>, IPairCollection<T0, T1>, ISequence<MapEntry<T0, T1>>, System.Collections.Generic.IEnumerable<MapEntry<T0, T1>>, System.Collections.IEnumerable, IPairView<T0, T1>
{
    MapEntry<T0, T1> RemoveLast();
    T0 RemoveLastKey();
    MapEntry<T0, T1> RemoveFirst();
    T0 RemoveFirstKey();
}

internal interface IPairView<T0, T1> : IPairCollection<T0, T1>, ISequence<MapEntry<T0, T1>>, System.Collections.Generic.IEnumerable<MapEntry<T0, T1>>, System.Collections.IEnumerable
{
    MapEntry<T0, T1> FirstPair { get; }
    T0 FirstItem { get; }
    MapEntry<T0, T1> LastPair { get; }
    T0 LastItem { get; }
}

/// <summary>
/// With IRange it exposes Minimum and Maximum and counts, gets or removes by value between a low
/// and a high bound.
/// </summary>
internal interface IArrayList<T0> : IMutableList<T0>, ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, IMatchTest<T0>, IRange<T0>
{
    int CountBetween(T0 low, T0 high);
    T0[] GetBetween(T0 low, T0 high);
    T0 RemoveMinimum();
    T0 RemoveMaximum();
}

internal interface IRange<T0> : ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable
{
    T0 Minimum { get; }
    T0 Maximum { get; }
}

/// <summary>
/// Besides RemoveRange(IEnumerable&lt;T0&gt;) from IMutableList, which returns bool, it adds the
/// index-based RemoveRange(int, int), which returns nothing; SetAt returns nothing while ReplaceAt
/// returns a T0.
/// </summary>
internal interface IIndexedList<T0> : IMutableList<T0>, ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, IMatchTest<T0>, IReadOnlyList<T0>, System.IEquatable<IReadOnlyList<T0>>
{
    void SetAt(int index, T0 item);
    T0 RemoveAt(int index);
    /// <summary>
    /// RemoveRange removes count elements starting at index.
    /// </summary>
    void RemoveRange(int index, int count);
    T0 ReplaceAt(int index, T0 item);
}

/// <summary>
/// GetAt and IndexOf are the members to implement; Count returns Length and ItemAt calls GetAt.
/// </summary>
internal interface IReadOnlyList<T0> : ISequence<T0>, System.Collections.Generic.IEnumerable<T0>, System.Collections.IEnumerable, System.IEquatable<IReadOnlyList<T0>>
{
    [HotPath]
    T0 GetAt(int index);
    [HotPath]
    int IndexOf(T0 item);
    int Count => Length;
    T0 ItemAt(int index) => GetAt(index);
}
#endregion

#region Streams
/// <summary>
/// Works on sbyte arrays rather than byte; Copy, UpdateWith and UpdateBytes return an IByteStream,
/// so calls can be chained.
/// </summary>
internal interface IByteStream
{
    int Position { get; }
    IByteStream Copy();
    sbyte[] ToByteArray(sbyte[] target = null, int offset = 0);
    [Configure]
    ByteBuffer ProcessBlock([Borrowed] ByteBuffer buffer = null);
    IByteStream UpdateWith(ByteBuffer buffer);
    IByteStream UpdateBytes(sbyte[] data, int offset = 0, int count = -1);
}

/// <summary>
/// The two CopyTo overloads take either ByteBuffers or sbyte arrays with explicit source and target
/// offsets.
/// </summary>
internal interface IByteRegion
{
    int Offset { get; }
    int Size { get; }
    PayloadKind Kind { get; }
    string Label { get; }
    void CopyTo(ByteBuffer source, ByteBuffer target);
    void CopyTo(sbyte[] source, int sourceOffset, sbyte[] target, int targetOffset);
}

internal interface IIndexedSink<T0> : ISink<T0>
{
    /// <summary>
    /// Extends ISink's Fetch(key) with a WriteMode2 and a create flag; Lock, Unlock, IsPinned and
    /// IsDetached take an int index, the type Fetch returns.
    /// </summary>
    int Fetch(T0 key, WriteMode2 mode, bool create);
    bool IsDetached(int index);
    bool IsPinned(int index);
    void Lock(int index);
    void Unlock(int index);
}

/// <summary>
/// Keys and int positions convert both ways: Fetch and IndexOf give an int for a key, KeyAt returns
/// the key for an int, and RemoveAt and Touch act on a position.
/// </summary>
internal interface ISink<T0>
{
    int Capacity { get; }
    T0 Current { get; }
    int Used { get; }
    void ReleaseAll();
    void Remove(T0 key);
    void RemoveAt(int index);
    int Fetch(T0 key);
    T0 KeyAt(int index);
    int IndexOf(T0 key, bool exact = false);
    void Touch(int index);
}

internal interface ISlot<in T0>
{
    bool ShouldKeep(int index, bool force);
    void OnMoved(int from, int to, T0 item, int previous, T0 previousItem);
}

/// <summary>
/// Offsets are long, so they can exceed int.MaxValue, while page, slot and length stay int.
/// </summary>
internal interface IBitWriter
{
    void DetachPage(int page, bool flush);
    void LoadPage(int page, int slot, long offset, int length);
    bool CanReleasePage(int page, bool force);
    void StorePage(int page, int slot, long offset, bool release);
}
#endregion

#region Geometry
internal interface IHasPrimary
{
    ViewFrame Primary { get; set; }
}

internal interface IHasSecondary
{
    FloatVector4 Secondary { get; set; }
}

internal interface IHasTertiary
{
    CameraSettings Tertiary { get; set; }
}

/// <summary>
/// Add and Remove take and return IVector, and TrySet reports through bool whether a value was set
/// at x, y, z.
/// </summary>
internal interface IVector : IVisitable
{
    [HotPath]
    IVector Add(IVector other);
    [HotPath]
    bool Contains(IVector other);
    [HotPath]
    bool TrySet(int x, int y, int z, double value);
    void Normalize();
    [HotPath]
    IVector Remove(IVector other);
    /// <summary>Brings derived data up to date after the vector changed.</summary>
    void Update();
}

internal interface IScalar
{
    int Classify(double a, double b, double c, double d);
    IScalar Combine(IScalar other);
}

/// <summary>
/// Reads one element at an index and Channel as double, float, int or long; Layout reports the
/// stored Format.
/// </summary>
internal interface IDenseBuffer : IPatch, IAllocator, IBufferView
{
    int Stride { get; }
    Format Layout { get; }
    double GetDouble(int index, Channel channel);
    float GetSingle(int index, Channel channel);
    int GetInt32(int index, Channel channel);
    long GetInt64(int index, Channel channel);
}

internal interface IVisitable
{
    void Visit(Mesh mesh);
}

internal interface IPatch : IAllocator
{
    void Copy(int source, int target);
    void Copy(int target, IPatch source, int sourceIndex, int count);
}

/// <summary>
/// Write takes only an index; the ByteBuffer is passed to Begin alone, and End takes nothing.
/// </summary>
internal interface IUpdatable : IVisitable
{
    VertexElement State { get; }
    void Begin(ByteBuffer buffer);
    void End();
    [MemberTag]
    void Write(int index);
}

/// <summary>
/// Begin may also take an IGridBuffer, null by default, and WriteVertices takes an optional index
/// array.
/// </summary>
internal interface IVertexWriter : IVisitable, IBoundsProvider
{
    void Begin(ByteBuffer buffer, IGridBuffer grid = null);
    void End();
    [MemberTag]
    void WriteRange(int start, int count);
    [MemberTag]
    void WriteVertices(int start, int count, int[] indices = null);
}

internal partial interface INumber : ISerializable, IFactory, System.IEquatable<INumber>
{
    /// <summary>
    /// WithOffset takes a long, Scale a factor with a weight defaulting to 1, and ColorAt returns a
    /// long for a position.
    /// </summary>
    Interval Unit { get; }
    long ColorAt(double position);
    double IndexAt(double position);
    INumber WithOffset(long offset);
    INumber Scale(double factor, double weight = 1d);
}

internal partial interface IVectorLike : System.IEquatable<IVectorLike>, ISerializable, IFactory, ConfigBase
{
    /// <summary>
    /// Category uses Kind, where Position, Smooth, Tangent and Curvature alias Linear, CatmullRom
    /// and UniformBSpline. Add takes one to four coordinates and Append one to four x, y pairs (2,
    /// 4, 6 or 8 doubles); Reset, Add and Append return IVectorLike.
    /// </summary>
    [Indexed]
    Kind Category { get; }
    int Dimension { get; }
    [Indexed]
    bool IsValid { get; }
    double Magnitude { get; }
    Interval Frame { get; }
    IVectorLike Add(double x);
    IVectorLike Add(double x, double y);
    IVectorLike Add(double x, double y, double z);
    IVectorLike Add(double x, double y, double z, double w);
    IVectorLike Append(double x0, double y0);
    IVectorLike Append(double x0, double y0, double x1, double y1);
    IVectorLike Append(double x0, double y0, double x1, double y1, double x2, double y2);
    IVectorLike Append(double x0, double y0, double x1, double y1, double x2, double y2, double x3, double y3);
    IVectorLike Reset();
    [HotPath]
    double Evaluate(double position);
    [HotPath]
    Point2 EvaluateSegment(double position);
    [HotPath]
    Vector3 SampleBasis(double position);
    [HotPath]
    DoubleVector4 EvaluateTangent(double position);
    /// <summary>
    /// Takes a key index rather than a position; outgoing defaults to false.
    /// </summary>
    [HotPath]
    DoubleVector4 GetKeyTangents(int index, bool outgoing = false);
    [HotPath]
    double Integrate(double from, double to);
    [HotPath]
    double Distance(double from, double to);
}
#endregion

#region Sources
/// <summary>
/// InZipEntry returns another IFlagged for an entry name that defaults to null; OpenStream returns
/// a BinaryStream.
/// </summary>
internal interface IFlagged : ErrorContext, IDescribable, IFactory, System.IEquatable<IFlagged>
{
    bool IsFlagged { get; }
    [Configure]
    BinaryStream OpenStream();
    IFlagged InZipEntry(string entry = null);
    FilePath Path { get; }
    /// <summary>Same as <see cref="Path"/>.</summary>
    FilePath DataPath => Path;
}

/// <summary>
/// Lookups come in pairs: Matches and FindNode by ByteBuffer, Matches and FindNodeByKey by string
/// key with ignoreCase defaulting to false, and ContainsName and FindByName by name.
/// </summary>
internal interface IStringLike : IDirectoryProvider
{
    string Text { get; }
    string Prefix { get; }
    string Suffix { get; }
    [Synchronized]
    IStringLike Empty { get; }
    int Length { get; }
    string Separator { get; }
    bool Matches(ByteBuffer buffer);
    bool Matches(string key, bool ignoreCase = false);
    IStringLike FindNode(ByteBuffer buffer);
    IStringLike FindNodeByKey(string key, bool ignoreCase = false);
    bool ContainsName(string name);
    IStringLike FindByName(string name);
}
#endregion
