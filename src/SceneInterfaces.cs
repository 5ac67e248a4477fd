/// <summary>
/// Declares the shared contracts of a scene, geodata and rendering layer as interfaces, flag enums
/// and a few plain data types. The only method bodies are the two default members on IVectorMath.
/// Many contracts are fluent: query, converter, range and builder methods return their own
/// interface type so calls chain, and a final call such as IQueryBuilder.Execute or
/// IDocumentBuilder.Build ends the chain. Data is often read through paired accessors, either by
/// index and by time (IBoundedReference) or by read and save (IDocumentNode2). Several flag enums
/// define combined masks next to single bits and place further values above their All mask, so a
/// test against All says nothing about those values.
/// </summary>
internal interface IDrawSession : Disposable, IDisposableResource, System.IDisposable {
    void RegisterDelegate(TerrainPrimitive primitive);
    void UnregisterDelegate(TerrainPrimitive primitive);
    void RegisterTarget(TerrainObject target);
    void UnregisterTarget(TerrainObject target);
    void NotifyChanged();
}
/// <summary>
/// Callback with no return value that takes a RenderContext, a Rect and a double, so any result has
/// to go back through the context or through captured state.
/// </summary>
internal delegate void SampleHandler(RenderContext p0, Rect p1, double p2);
/// <summary>
/// First through Sixth are the single bits 0x1 to 0x20, and All is their union: 1+2+4+8+16+32 = 63
/// = 0x3f. Updatable, 64, lies outside All, so flags &amp; All drops it and a check against All
/// does not cover it.
/// </summary>
[System.Flags]
internal enum RenderFlags3 {
    None = 0,
    First = 0x000001,
    Second = 0x000002,
    Third = 0x000004,
    Fourth = 0x000008,
    Fifth = 0x000010,
    Sixth = 0x000020,
    All = 0x00003f,
    Updatable = 64,
}
internal partial interface ISceneNode2 : ConfigBase, IPathHolder {
    /// <summary>
    /// Clear empties the node in place, while Combine returns an ISceneNode2. The signature does
    /// not say whether that result is the receiver or another node.
    /// </summary>
    bool IsEmpty { get; }
    Affine3d Transform { get; }
    ISceneNode2 Combine(ISceneNode2 node);
    void Clear();
    bool Contains(Vector3 point);
}
/// <summary>
/// CoordinateSystem and Rotation are writable. Per-axis data is read by AxisKind: GetAxisValue
/// returns a long and GetAxisShape returns an IVectorShape for the same axis.
/// </summary>
internal interface IBindingSource : ConfigBase {
    CoordinateSystem CoordinateSystem { get; set; }
    Matrix3 Rotation { get; set; }
    long GetAxisValue(AxisKind axis);
    IVectorShape GetAxisShape(AxisKind axis);
}
/// <summary>
/// Plain ordinals, not flags. Horizontal is 0, so default(AxisKind) is Horizontal.
/// </summary>
internal enum AxisKind {
    Horizontal = 0,
    Vertical = 0x000001,
    Diagonal = 0x000002,
}
/// <summary>
/// Shift through Super are the five low bits, and Standard, 0x1f, is exactly their union, so (keys
/// &amp; ~Standard) == 0 means that only these modifiers are present. Example: Shift | Alt is 0x1 |
/// 0x4 = 0x5.
/// </summary>
[System.Flags]
internal enum ModifierKeys {
    None = 0,
    Shift = 0x000001,
    Control = 0x000002,
    Alt = 0x000004,
    Meta = 0x000008,
    Super = 0x000010,
    Standard = 0x00001f,
}
/// <summary>
/// Adds a ValueDescriptor to INamedValue, so a timed source keeps Range, Flags, Accept, WithFlags
/// and Matches from its base.
/// </summary>
internal interface ITimedSource : INamedValue {
    ValueDescriptor Descriptor { get; }
}
/// <summary>
/// Every method except Execute returns IQueryBuilder, so filters chain, and Execute ends the chain
/// with an IReadOnlyList&lt;INamedValue&gt;. The flag filters take ValueFlags, InInterval takes an
/// Interval and AtTime takes a long stamp.
/// </summary>
internal interface IQueryBuilder {
    IQueryBuilder Any();
    [HotPath]
    IQueryBuilder WithFlags(ValueFlags flags);
    [HotPath]
    IQueryBuilder WithoutFlags(ValueFlags flags);
    [HotPath]
    IQueryBuilder InInterval(Interval interval);
    [HotPath]
    IQueryBuilder AtTime(long stamp);
    [HotPath]
    IQueryBuilder Distinct();
    [HotPath]
    [Indexed]
    IReadOnlyList<INamedValue> Execute();
}
/// <summary>
/// A listener receives the session, the node and an IValueMatcher together, so it can test the
/// matcher's Range, flags or intervals through Accepts before it reacts.
/// </summary>
internal interface IChangeListener {
    void OnChanged(IDocumentSession session, ISceneGraphNode node, IValueMatcher matcher);
}
/// <summary>
/// Joins a readable and writable Value of any T0 with OnChanged, so one object both holds a value
/// and is told of changes.
/// </summary>
internal interface IListeningValueHolder<T0> : IChangeListener {
    T0 Value { get; set; }
}
/// <summary>
/// Flags is get-only here, so a different flag set is obtained through WithFlags, which returns an
/// INamedValue. The context argument of Accept defaults to null when omitted.
/// </summary>
internal interface INamedValue {
    Interval Range { get; }
    ValueFlags Flags { get; }
    void Accept(INodeVisitor visitor, object context = null);
    INamedValue WithFlags(ValueFlags flags);
    bool Matches(INamedValue other);
}
/// <summary>
/// The three Accepts overloads are chosen by argument type: a long mask, an Interval or a
/// ValueFlags value. C# has no implicit conversion from an enum to long, so a ValueFlags argument
/// always binds to the ValueFlags overload.
/// </summary>
internal interface IValueMatcher : CacheObject {
    Interval Range { get; }
    [MemberTag]
    void Add(INamedValue value);
    bool Accepts(long mask);
    bool Accepts(Interval interval);
    bool Accepts(ValueFlags kind);
}
/// <summary>
/// One Visit overload exists per concrete value type, plus one for INamedValue. Overloads are
/// resolved at compile time from the argument's static type, so a variable typed INamedValue always
/// reaches Visit(INamedValue, object). A typed overload is reached only from code where the
/// concrete type is known.
/// </summary>
internal interface INodeVisitor {
    void Visit(BoolValue value, object context);
    void Visit(ColorValue value, object context);
    void Visit(DoubleValue value, object context);
    void Visit(INamedValue value, object context);
    void Visit(EnumValue value, object context);
    void Visit(IntValue value, object context);
    void Visit(LongValue value, object context);
    void Visit(PointValue value, object context);
    void Visit(StringValue value, object context);
    void Visit(TimeValue value, object context);
    void Visit(VectorValue value, object context);
}
/// <summary>
/// Position through Radius are thirteen consecutive bits, 0x1 to 0x1000, with union 0x1fff. All
/// adds Reference (0x40000000) to give 0x40001fff. Any, Entity, Screen, Surface and View (0x2000 up
/// to 0x20000) lie outside All, so masking with All strips them. Example: Position | Color is
/// 0x101.
/// </summary>
[System.Flags]
internal enum ValueFlags {
    None = 0,
    Position = 0x000001,
    Rotation = 0x000002,
    Scale = 0x000004,
    Offset = 0x000008,
    Width = 0x000010,
    Height = 0x000020,
    Anchor = 0x000040,
    Enabled = 0x000080,
    Color = 0x000100,
    Opacity = 0x000200,
    Parent = 0x000400,
    Label = 0x000800,
    Radius = 0x001000,
    Reference = 0x40000000,
    All = 0x40001fff,
    Any = 8192,
    Entity = 16384,
    Screen = 32768,
    Surface = 65536,
    View = 131072,
}
internal interface IPositioned {
    GeoPosition Position { get; set; }
}
internal interface IRotated {
    Vector3 Rotation { get; set; }
}
/// <summary>
/// Scale is an integral long here, unlike Opacity and Radius, which are doubles.
/// </summary>
internal interface IScaled {
    long Scale { get; set; }
}
internal interface IOffsetted {
    long Offset { get; set; }
}
internal interface IWidthted {
    long Width { get; set; }
}
internal interface IHeighted {
    long Height { get; set; }
}
internal interface IAnchored {
    IComparableKey Anchor { get; set; }
}
internal interface IEnabled {
    bool Enabled { get; set; }
}
/// <summary>
/// The only member is a DashPattern property named Pattern.
/// </summary>
internal interface IColored {
    DashPattern Pattern { get; set; }
}
internal interface IOpacity {
    double Opacity { get; set; }
}
internal interface IParentNode {
    ISceneNode2 Parent { get; set; }
}
internal interface ILabeled {
    string Label { get; set; }
}
internal interface IRadius {
    double Radius { get; set; }
}
/// <summary>
/// Set-only: an implementer accepts an angle but has no getter, so the value cannot be read back
/// through this interface.
/// </summary>
internal interface IWriteOnlyAngle {
    double Angle { set; }
}
/// <summary>
/// The writable Interval here is named Reference, while IReadOnlyReference exposes a get-only
/// Interval named TimeRange. Because the names differ, a type that implements both needs two
/// separate properties.
/// </summary>
internal interface IReferenced {
    Interval Reference { get; set; }
}
internal interface IReadOnlyReference {
    Interval TimeRange { get; }
}
internal interface IWeighted {
    double Weight { get; set; }
}
/// <summary>
/// GetBounds gives two results from one call: it returns a double and fills a Box through its out
/// parameter.
/// </summary>
internal interface IMetricsSource {
    bool ContainsTime(double time);
    bool ContainsPoint(Vector3 point);
    double GetBounds(out Box bounds);
    bool IsValidAt(double time);
}
/// <summary>
/// Current is a public mutable field that any holder can replace. Original is readonly, so it can
/// be assigned only in a constructor or initializer and stays fixed afterwards.
/// </summary>
internal sealed class MapShapeHolder {
    public MapShape Current;
    public readonly MapShape Original;
}
/// <summary>
/// Ordinals 0 to 5, returned per component by IComponentLayout.GetAlignment. Start is 0, so
/// default(Alignment3) is Start.
/// </summary>
internal enum Alignment3 {
    Start = 0,
    Center = 0x000001,
    End = 0x000002,
    Angle = 3,
    Latitude = 4,
    Linear = 5,
}
[TestHook]
[Flag]
internal partial struct PointBounds2 : System.IEquatable<PointBounds2> {
    /// <summary>
    /// All five fields are readonly, so a PointBounds2 never changes after construction. Value
    /// equality is declared through IEquatable&lt;PointBounds2&gt;.
    /// </summary>
    public readonly Vector3 Minimum;
    public readonly Vector3 Maximum;
    public readonly Vector3 Center;
    public readonly double Radius;
    public readonly double Length;
}
/// <summary>
/// Ordinals that name the columns of a point layout. None is 0 and is the default value.
/// IBoundedReference.IndexOfChannel, IIndexedSource2.IndexOfComponent and
/// IComponentLayout.IndexOfKind all map one of these to a column number.
/// </summary>
internal enum SlotKind {
    None = 0,
    Longitude = 0x000001,
    Latitude = 0x000002,
    Altitude = 0x000003,
    Time = 0x000004,
    Heading = 0x000005,
    Pitch = 0x000006,
    Roll = 0x000007,
    Speed = 0x000008,
    AltitudeAgl = 9,
    AltitudeMsl = 10,
    Height = 11,
    // The time column of a trajectory layout.
    Key = Time,
}
/// <summary>
/// A point sequence over a struct T0, whose modifying methods return IVectorValue&lt;T0&gt; so
/// calls chain. The two Transform overloads pick the target column either by SlotKind or by
/// component index, each with a scale and an offset. Points are read either by int index or at a
/// double time.
/// </summary>
internal interface IVectorValue<T0> : IBoundedReference, IReadOnlyReference, IMatchTest<T0> where T0 : struct {
    IVectorValue<T0> AppendAll(ISequence<T0> points);
    [HotPath]
    IVectorValue<T0> Clone();
    [HotPath]
    T0 GetValueAtIndex(int index);
    [HotPath]
    T0 GetValueAt(double time);
    [HotPath]
    IVectorValue<T0> Transform(SlotKind kind, double scale, double offset);
    [HotPath]
    IVectorValue<T0> Transform(int component, double scale, double offset);
}
/// <summary>
/// Most accessors come in pairs, one taking an index and one taking a double time, such as
/// GetStateAtIndex and GetStateAt. FindIndex maps a time to an index. Every GeocentricTransform
/// parameter with a default defaults to null, and ellipsoidal defaults to true.
/// </summary>
internal interface IBoundedReference : IReadOnlyReference {
    int PointCount { get; }
    Datum Datum { get; }
    int ChannelCount { get; }
    SlotKind Kind { get; }
    [HotPath]
    IBoundedReference Resample(GeocentricTransform transform, Interval altitudeRange, Interval excludedTimes, double speedLimit, bool alignStart = true, bool alignEnd = true);
    [HotPath]
    AircraftState GetStateAtIndex(int index, GeocentricTransform transform = null, bool ellipsoidal = true);
    [HotPath]
    AircraftState GetStateAt(double time, GeocentricTransform transform = null, bool ellipsoidal = true);
    [HotPath]
    CameraPose GetPointAtIndex(int index, GeocentricTransform transform = null, bool ellipsoidal = true);
    [HotPath]
    CameraPose GetPointAt(double time, GeocentricTransform transform = null, bool ellipsoidal = true);
    [HotPath]
    int FindIndex(double time);
    [HotPath]
    LatLon GetCoordinateAtIndex(int index);
    [HotPath]
    GeoPosition GetVectorAtIndex(int index, bool ellipsoidal = true);
    [HotPath]
    GeoPosition GetVectorAt(double time, bool ellipsoidal = true);
    [HotPath]
    LatLon GetCoordinateAt(double time);
    [HotPath]
    Vector3 GetTransformAtIndex(GeocentricTransform transform, int index);
    [HotPath]
    Vector3 GetTransformAt(GeocentricTransform transform, double time);
    [HotPath]
    double GetKnot(int index);
    /// <summary>
    /// Channel values are read by component number. IndexOfChannel turns a SlotKind into that
    /// number.
    /// </summary>
    [HotPath]
    double GetChannelValueAtIndex(int index, int component);
    [HotPath]
    int IndexOfChannel(SlotKind kind);
    [HotPath]
    double GetChannelValueAt(double time, int component);
    [HotPath]
    Vector3 GetOffsetAtIndex(int index);
    [HotPath]
    Vector3 GetOffsetAt(double time);
}
/// <summary>
/// Converts T0 points to T1, one at a time or as a whole IVectorValue. Each SetFrames overload
/// returns the map, so frame setup can chain before Convert. Frames are given as one or two Datums
/// or GeocentricTransforms, and the ICopyable shift defaults to null.
/// </summary>
internal interface IConverterMap<T0, T1> where T0 : struct where T1 : struct {
    IVectorValue<T1> Convert(IVectorValue<T0> points);
    T1 ConvertPoint(T0 point);
    IConverterMap<T0, T1> SetFrames(Datum datum);
    IConverterMap<T0, T1> SetFrames(Datum source, Datum target, ICopyable shift = null);
    IConverterMap<T0, T1> SetFrames(GeocentricTransform transform);
    IConverterMap<T0, T1> SetFrames(GeocentricTransform source, GeocentricTransform target, ICopyable shift = null);
}
/// <summary>
/// Points of T0 are read either one at a time, through the bool-and-out pattern of TryReadNext, or
/// in bulk through ToArray, ReadAllTo, ReadAll and ToTrajectory. The list argument of ReadAll and
/// the Datum of ToTrajectory both default to null. WithCorrection returns an
/// IBufferSource&lt;T0&gt; set up with a transform and a Corner.
/// </summary>
internal interface IBufferSource<T0> : IIndexedSource2, Disposable, IDisposableResource, System.IDisposable where T0 : struct {
    [Releases]
    T0[] ToArray();
    [Releases]
    void ReadAllTo(IMatchTest<T0> target);
    [Releases]
    IReadOnlyList<T0> ReadAll(IIndexedList<T0> list = null);
    [Releases]
    IVectorValue<T0> ToTrajectory(Datum datum = null);
    bool TryReadNext(out T0 point);
    [Releases]
    [Configure]
    IBufferSource<T0> WithCorrection(GeocentricTransform transform, Corner reference);
}
/// <summary>
/// IndexOfComponent maps a SlotKind to the number of the component that holds it.
/// </summary>
internal interface IIndexedSource2 : Disposable, IDisposableResource, System.IDisposable {
    [HotPath]
    int IndexOfComponent(SlotKind kind);
}
/// <summary>
/// Merges a T0 point with latitude, longitude and altitude doubles into one T1.
/// </summary>
internal interface IFunction<in T0, out T1> where T0 : struct where T1 : struct {
    T1 Compose(T0 point, double latitude, double longitude, double altitude);
}
/// <summary>
/// Describes a struct T0 as ComponentCount double components. T0 is passed by value, so
/// WithComponent cannot alter the caller's point: the caller must keep the returned T0. Build
/// assembles one T0 from a jagged array and a column number.
/// </summary>
[ValueLayout]
internal interface IComponentLayout<T0> where T0 : struct {
    int ComponentCount { get; }
    SlotKind Kind { get; }
    [HotPath]
    Alignment3 GetAlignment(int index);
    [HotPath]
    double GetComponent(T0 p0, int index);
    [HotPath]
    int IndexOfKind(SlotKind index);
    [HotPath]
    T0 Build(double[][] data, int column);
    [HotPath]
    T0 WithComponent(T0 p0, int index, double value);
}
/// <summary>
/// The seven named DocumentFlags bits share names with the Bounds, GeoBounds, Extent, Datum,
/// CoordinateSystem, Scene and Name properties. Children are reached by GetItem and located by
/// IndexOfName or IndexOf. Every Read and Save method takes an IProgress that defaults to null.
/// </summary>
internal interface IDocumentNode2 : Disposable, IDisposableResource, System.IDisposable {
    Bounds3 Bounds { get; }
    GeoBox GeoBounds { get; }
    Rect2d Extent { get; }
    int ChildCount { get; }
    DocumentFlags Flags { get; }
    Datum Datum { get; }
    CoordinateSystem CoordinateSystem { get; }
    ISceneNode2 Scene { get; }
    CoordinateSystem SourceCoordinateSystem { get; }
    bool IsReadOnly { get; }
    string Name { get; }
    double MinimumResolution { get; }
    double MaximumResolution { get; }
    [Configure]
    IDocumentBuilder CreateOptions();
    IDocumentNode2 GetItem(int index);
    int IndexOfName(string name);
    int IndexOf(IDocumentNode2 node);
    /// <summary>
    /// Each payload has a Read and a Save: custom shape, model, pyramid, pyramid shape, raster and
    /// raster shape. Models alone also have AppendModel.
    /// </summary>
    [Synchronized]
    IVectorShape ReadCustomShape(IProgress handler = null);
    [Synchronized]
    IUnitValue ReadModel(IProgress handler = null);
    [Synchronized]
    IModelNode ReadLayer(IProgress handler = null);
    [Configure]
    [Synchronized]
    PyramidSourceData ReadPyramid(IProgress handler = null);
    [Synchronized]
    MapShape ReadPyramidShape(IProgress handler = null);
    [Configure]
    [Synchronized]
    ILayerCanvas ReadRaster(IProgress handler = null);
    [Synchronized]
    Shape ReadRasterShape(IProgress handler = null);
    [Synchronized]
    void SaveCustomShape(IVectorShape data, IProgress handler = null);
    [Synchronized]
    void AppendModel(IUnitValue data, IProgress handler = null);
    [Synchronized]
    void SaveModel(IUnitValue data, IProgress handler = null);
    [Synchronized]
    void SavePyramid(PyramidSourceData data, IProgress handler = null);
    [Synchronized]
    void SavePyramidShape(MapShape data, IProgress handler = null);
    [Synchronized]
    void SaveRaster(ILayerCanvas data, IProgress handler = null);
    [Synchronized]
    void SaveRasterShape(Shape data, IProgress handler = null);
}
/// <summary>
/// Has one With method per DocumentFlags name, plus the source coordinate system and the two
/// resolutions. Each With method returns the builder so calls chain, and Build yields the
/// IDocumentNode2. IDocumentNode2.CreateOptions returns an instance.
/// </summary>
internal interface IDocumentBuilder : Disposable, IDisposableResource, System.IDisposable {
    IDocumentBuilder WithBounds(Bounds3 bounds);
    IDocumentBuilder WithGeoBounds(GeoBox geoBounds);
    IDocumentBuilder WithExtent(Rect2d extent);
    [Releases]
    IDocumentNode2 Build();
    IDocumentBuilder WithDatum(Datum datum);
    IDocumentBuilder WithCoordinateSystem(CoordinateSystem coordinateSystem);
    IDocumentBuilder WithScene(ISceneNode2 scene);
    IDocumentBuilder WithSourceCoordinateSystem(CoordinateSystem coordinateSystem);
    IDocumentBuilder WithName(string name);
    IDocumentBuilder WithMinimumResolution(double resolution);
    IDocumentBuilder WithMaximumResolution(double resolution);
}
/// <summary>
/// SetValue, SetColumn and SetTransform each take an index first and return the source for
/// chaining. SetTransform defaults locationCorrection to 0 and scaleCorrection to 1.
/// </summary>
internal interface IRangeSource<T0> : ICountedSource, IIndexedSource2, Disposable, IDisposableResource, System.IDisposable, IBufferSource<T0> where T0 : struct {
    IRangeSource<T0> SetValue(int index, double value);
    IRangeSource<T0> SetColumn(int index, int includedIndex);
    IRangeSource<T0> SetTransform(int index, double locationCorrection = 0, double scaleCorrection = 1);
}
/// <summary>
/// FindColumn maps a column name to its index, and GetColumnName maps an index back to the name.
/// </summary>
internal interface ICountedSource : IIndexedSource2, Disposable, IDisposableResource, System.IDisposable {
    int ValueCount { get; }
    int ColumnCount { get; }
    int FindColumn(string name);
    string GetColumnName(int index);
}
/// <summary>
/// Seven single bits from 0x1 to 0x40. All, 0x7f, is exactly their union, so Flags == All means
/// every named bit is set. Example: Bounds | Name is 0x41.
/// </summary>
[System.Flags]
internal enum DocumentFlags {
    None = 0,
    Bounds = 0x000001,
    GeoBounds = 0x000002,
    Extent = 0x000004,
    Datum = 0x000008,
    CoordinateSystem = 0x000010,
    Scene = 0x000020,
    Name = 0x000040,
    All = 0x00007f,
}
internal partial interface IRenderGroup : IGridCell, IAcquirable<IGridCell>, Disposable, IDisposableResource, System.IDisposable, IBufferView {
    /// <summary>
    /// These three properties match the vertices, indices and instances parameters of
    /// IElementNode.CreateGroup, where indices and instances may be left as null.
    /// </summary>
    [Indexed]
    IndexBuffer Indices { get; }
    [Indexed]
    VertexArray Vertices { get; }
    [Indexed]
    VertexArray Instances { get; }
}
/// <summary>
/// IRenderContext inherits these members and adds a parameterless Begin and its own End.
/// </summary>
internal interface IRenderEvents {
    void Begin(RenderContext context);
    void End();
    void TrySetSize(Size2 size);
    void Reserve(int count);
}
internal partial interface IElementNode : CacheObject, IResourceHandle, Disposable, IDisposableResource, System.IDisposable {
    [Indexed]
    IGridSource GridSource { get; }
    [Indexed]
    GpuResourceCache Cache { get; }
    Rect Viewport { get; }
    [Indexed]
    string Name { get; }
    [Configure]
    [Indexed]
    RenderContext Context { get; }
    [Indexed]
    bool IsActive { get; }
    [Indexed]
    bool IsVisible { get; }
    [Indexed]
    bool IsLost { get; }
    [Indexed]
    IGridController Controller { get; }
    [Indexed]
    string Description { get; }
    [Indexed]
    IGridState State { get; }
    [Indexed]
    int FrameIndex { get; }
    [Indexed]
    FilePath Path { get; }
    Size2 Size { get; }
    [Indexed]
    IGridFactory Factory { get; }
    Rect ClipRect { get; }
    [Indexed]
    IStateProvider StateProvider { get; }
    bool Supports(GraphicsObject2 technique);
    bool CanLoad(IDocumentSource document);
    void Invalidate();
    [MemberTag]
    void Clear(PaintFlags flags, long color = 0, float depth = 1, int stencil = 0);
    [Configure]
    IDirtyTracker CreateDirtyTracker();
    [Configure]
    IRenderGroup CreateGroup([Borrowed] VertexArray vertices, [Borrowed] IndexBuffer indices = null, [Borrowed] VertexArray instances = null);
    [Configure]
    IItemSource2 CreateItemSource(GraphicsObject2 technique);
    [Configure]
    IContainerNode CreateContainer(int width, int height, SurfaceFlags flags, long color = 0, float depth = 1, int stencil = 0);
    [Configure]
    IRefreshableNode CreateRefreshable(IDocumentSource document);
    /// <summary>
    /// levels defaults to 1 and mipmapped defaults to true.
    /// </summary>
    [Configure]
    IRasterNode CreateRaster(int size, PixelFormat format, int levels = 1, bool mipmapped = true);
    [Configure]
    IFloatSource CreateTimer();
    ResourceBindings CreateBindings();
    [MemberTag]
    ColorBuffer ReadColors(int index = 0, bool p1 = true);
    /// <summary>
    /// A filter's Accepts and CreateSource both receive this node and a GraphicsObject2.
    /// </summary>
    void AddFilter(IFilterRule filter);
    [MemberTag]
    void SetViewport(Rect rect);
    /// <summary>
    /// Every parameter is optional: group defaults to null, count to -1 and start to 0.
    /// </summary>
    [MemberTag]
    void DrawGroup(IRenderGroup group = null, int count = -1, int start = 0);
    [MemberTag]
    void ApplyBindings(ResourceBindings bindings);
    [MemberTag]
    void Flush();
    [MemberTag]
    void SwapBuffers();
    [MemberTag]
    void SetScissor(Rect rect);
    bool IsReady();
    bool SupportsSurface(SurfaceFlags flags);
    bool TryComplete();
}
/// <summary>
/// GetGraphicsContext returns an IElementNode. Key and IsAvailable are read-only, while the size,
/// depth, multisample, label and enabled settings are writable.
/// </summary>
internal interface IStyleKey : IFactory, System.IEquatable<IStyleKey> {
    int Width { get; set; }
    int Height { get; set; }
    bool IsAvailable { get; }
    int Depth { get; set; }
    Multisample Multisample { get; set; }
    string Key { get; }
    FilePath Label { get; set; }
    bool IsEnabled { get; set; }
    [Configure]
    IElementNode GetGraphicsContext();
}
/// <summary>
/// IElementNode.CreateDirtyTracker returns one of these. TryComplete returns a bool, and its
/// timeout defaults to 0.
/// </summary>
internal interface IDirtyTracker : Disposable, IDisposableResource, System.IDisposable {
    [MemberTag]
    void Start();
    [MemberTag]
    bool TryComplete(int timeout = 0);
}
/// <summary>
/// IElementNode.CreateTimer returns one of these. GetElapsedTime returns a double.
/// </summary>
internal interface IFloatSource : Disposable, IDisposableResource, System.IDisposable, CacheObject {
    [MemberTag]
    double GetElapsedTime();
}
internal interface IFloatStyle : IThemed {
    float Value { get; set; }
}
internal partial interface IStyleRef : IComparableKey, System.IEquatable<IComparableKey> {
    bool IsStreamed { get; }
    [Configure]
    [Synchronized]
    ResolvedTexture CreateLoader();
}
/// <summary>
/// IStreamSource closes T0 as TerrainTechnique, so TerrainTechnique must meet the GraphicsObject2
/// constraint.
/// </summary>
internal interface IEventSource<out T0> : IItemSource2, Disposable, IDisposableResource, System.IDisposable, CacheObject, IDescribable where T0 : GraphicsObject2 {
    [Indexed]
    T0 Source { get; }
}
/// <summary>
/// Select and Contains both take a pass number and return bool. Count and Capacity are separate
/// read-only values.
/// </summary>
internal interface IItemSource2 : Disposable, IDisposableResource, System.IDisposable, CacheObject, IDescribable {
    [Configure]
    IValueSet<string> Names { get; }
    int Count { get; }
    int Capacity { get; }
    [MemberTag]
    void Update();
    bool HasChanged();
    [MemberTag]
    bool Select(int pass);
    bool Contains(int pass);
}
internal interface IFilterRule {
    bool Accepts(IElementNode p0, GraphicsObject2 p1);
    [Configure]
    IItemSource2 CreateSource(IElementNode p0, GraphicsObject2 p1);
}
internal partial interface ITableSource : IItemSource2, Disposable, IDisposableResource, System.IDisposable, CacheObject, IDescribable {
    /// <summary>
    /// AddSlot takes a LayerKind, a name and a count that defaults to 0, and returns the slot
    /// number. FindSlot recovers that number from the name. Every setter and ClearSlot address a
    /// value by slot and index, and IsSet checks a slot for a pass.
    /// </summary>
    int SlotCount { get; }
    void SetBuffer(int slot, int index, IGridBuffer value);
    int AddSlot(LayerKind kind, string name, int count = 0);
    void SetFloat(int slot, int index, float value);
    [HotPath]
    int FindSlot(string name);
    [HotPath]
    ShaderBinding GetBinding(int id);
    void SetInt(int slot, int index, int value);
    void SetMatrix4(int slot, int index, Matrix4 value);
    void SetAffine(int slot, int index, AffineMatrix value);
    void SetBlend(int slot, int index, BlendMode value);
    void SetBlendAlpha(int slot, int index, BlendMode value);
    /// <summary>
    /// One SetTexture overload takes an IGridSlice, such as IContainerNode.Slice, and the other
    /// takes an IRasterNode.
    /// </summary>
    void SetTexture(int slot, int index, IGridSlice value);
    void SetTexture(int slot, int index, IRasterNode value);
    void ClearSlot(int slot, int index);
    [HotPath]
    bool IsSet(int slot, int pass);
    [HotPath]
    TextRecord[] GetRecords();
    void SetVector2(int slot, int index, Vector2f value);
    void SetVector3(int slot, int index, Vector32 value);
    void SetVector4(int slot, int index, FloatVector4 value);
}
internal interface IIntStyle {
    int Value { get; set; }
}
internal partial interface IContainerNode : IResourceHandle, Disposable, IDisposableResource, System.IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView {
    /// <summary>
    /// IElementNode.CreateContainer builds these from a width, a height and SurfaceFlags. Every
    /// property is read-only.
    /// </summary>
    [Indexed]
    SurfaceFlags Flags { get; }
    [Indexed]
    bool HasColor { get; }
    [Indexed]
    bool HasDepth { get; }
    [Indexed]
    bool HasStencil { get; }
    [Indexed]
    bool IsMultisampled { get; }
    [Indexed]
    bool IsShared { get; }
    [Indexed]
    Size2 Size { get; }
    [Indexed]
    IGridSlice Slice { get; }
    [MemberTag]
    void Present();
}
internal partial interface IResourceSet : Disposable, IDisposableResource, System.IDisposable {
    /// <summary>
    /// Keyed by IComparableKey. TryGetValue returns an IGridCell rather than a bool, GetOrCreate
    /// takes a fallback key that defaults to null, and GetError and Remove act on one key.
    /// </summary>
    IGridSource Buffers { get; }
    int UsedMegabytes { get; }
    int TotalMegabytes { get; }
    void Flush();
    ErrorInfo GetError(IComparableKey key);
    void Remove(IComparableKey key);
    IGridCell TryGetValue(IComparableKey key);
    IGridCell GetOrCreate(IComparableKey key, IComparableKey fallback = null);
    [Configure]
    IGridCell Acquire(IComparableKey key);
}
/// <summary>
/// Store takes a name, a key, a borrowed resource and an ErrorInfo in a single call.
/// </summary>
internal interface IEventRegistry {
    void Store(string name, IComparableKey key, [Borrowed] IGridCell resource, ErrorInfo error);
}
/// <summary>
/// Keys provide typed equality through IEquatable&lt;IComparableKey&gt;, and Create builds the
/// IGridCell for a RenderContext.
/// </summary>
[Singleton]
internal interface IComparableKey : System.IEquatable<IComparableKey> {
    [Configure]
    IGridCell Create(RenderContext context);
}
/// <summary>
/// Adds Refresh and IsReady to IContainerNode. IElementNode.CreateRefreshable builds one from an
/// IDocumentSource.
/// </summary>
internal interface IRefreshableNode : IContainerNode, IResourceHandle, Disposable, IDisposableResource, System.IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView {
    void Refresh();
    bool IsReady();
}
internal partial interface IRasterNode : IGridRange, IResourceHandle, Disposable, IDisposableResource, System.IDisposable, IGridCell, IAcquirable<IGridCell>, IBufferView {
    /// <summary>
    /// IElementNode.CreateRaster builds these. CopyFace takes a level and a face, and x and y
    /// default to 0.
    /// </summary>
    [Indexed]
    int MipLevels { get; }
    void CopyFace(SampleLevel level, Orientation face, int x = 0, int y = 0);
}
/// <summary>
/// Ordinals 0 to 24 that name slot types for ITableSource.AddSlot. Unknown is 0, so
/// default(LayerKind) is Unknown.
/// </summary>
internal enum LayerKind {
    Unknown = 0,
    Float = 0x000001,
    Int = 0x000002,
    Vector2 = 0x000003,
    Vector3 = 0x000004,
    Vector4 = 0x000005,
    Matrix3 = 0x000006,
    Matrix4 = 0x000007,
    Texture = 0x000008,
    Sampler = 0x000009,
    Buffer = 0x00000a,
    Structure = 0x00000b,
    Affine = 12,
    Float2 = 13,
    Float2x2 = 14,
    Float3 = 15,
    Float3x3 = 16,
    Float3x4 = 17,
    Float4 = 18,
    Float4x4 = 19,
    Matrix = 20,
    Matrix3x4 = 21,
    Texture2D = 22,
    Texture3D = 23,
    TextureCube = 24,
}
/// <summary>
/// Option01 to Option12 are the bits 0x1 to 0x800, and All, 0xfff, is their union. GroupMask,
/// 0x3c0, is Option07 through Option10: 0x40 + 0x80 + 0x100 + 0x200. AlphaBlend and every later
/// value start at 4096, outside All.
/// </summary>
[System.Flags]
internal enum FieldFlags {
    None = 0,
    Option01 = 0x000001,
    Option02 = 0x000002,
    Option03 = 0x000004,
    Option04 = 0x000008,
    Option05 = 0x000010,
    Option06 = 0x000020,
    Option07 = 0x000040,
    Option08 = 0x000080,
    Option09 = 0x000100,
    Option10 = 0x000200,
    GroupMask = 0x0003c0,
    Option11 = 0x000400,
    Option12 = 0x000800,
    All = 0x000fff,
    AlphaBlend = 4096,
    ColorWrite = 8192,
    CullBack = 16384,
    CullNone = 32768,
    DepthLessEqual = 65536,
    DepthTest = 131072,
    DepthWrite = 262144,
    FilterMag = 524288,
    FilterMin = 1048576,
    NoDepthWrite = 2097152,
    Transparent = 4194304,
    Wireframe = 8388608,
}
/// <summary>
/// Color, Depth and Stencil are 1, 2 and 4, and All, 7, is their union. IElementNode.Clear takes
/// this type.
/// </summary>
[System.Flags]
internal enum PaintFlags {
    None = 0,
    Color = 0x000001,
    Depth = 0x000002,
    Stencil = 0x000004,
    All = 0x000007,
}
/// <summary>
/// The enum is backed by long because Staged, 2147483648 (0x80000000), does not fit in int.
/// OptionMask, 0x1fff, covers Option01 to Option13. ModeMask, 0xe000, holds Mode1 (0x2000) plus two
/// unnamed bits. SampleMask, 0xf0000, holds Sample1 to Sample3 plus one unnamed bit. All, 0xfffff,
/// is the union of the three masks, and ColorTarget upward starts at 0x100000.
/// </summary>
[System.Flags]
internal enum SurfaceFlags : long {
    None = 0,
    Option01 = 0x000001,
    Option02 = 0x000002,
    Option03 = 0x000004,
    Option04 = 0x000008,
    Option05 = 0x000010,
    Option06 = 0x000020,
    Option07 = 0x000040,
    Option08 = 0x000080,
    Option09 = 0x000100,
    Option10 = 0x000200,
    Option11 = 0x000400,
    Option12 = 0x000800,
    Option13 = 0x001000,
    Mode1 = 0x002000,
    Sample1 = 0x010000,
    Sample2 = 0x020000,
    Sample3 = 0x040000,
    OptionMask = 0x001fff,
    ModeMask = 0x00e000,
    SampleMask = 0x0f0000,
    All = 0x0fffff,
    ColorTarget = 1048576,
    CpuReadable = 2097152,
    DepthFormat = 4194304,
    DepthStencilMask = 8388608,
    DepthTarget = 16777216,
    Float16 = 33554432,
    Float32 = 67108864,
    Multisampled = 134217728,
    RenderTarget = 268435456,
    ShaderVisibleMask = 536870912,
    ShadowCompare = 1073741824,
    Staged = 2147483648,
}
/// <summary>
/// The composite masks are unions of single bits. Mask03 is Mask01 | Mask06 (0x4a | 0x1 = 0x4b),
/// Mask10 is Mask13 | Mask16 | Mask22 (0x1c), and Mask18 is Mask12 | Mask15 (0x24 | 0x48 = 0x6c).
/// Mask05 and Mask08 both equal 0x3, and Mask24 and HighBits both equal 0xf00, so Enum.ToString may
/// print either name. AnisotropicClamp upward lies outside All.
/// </summary>
[System.Flags]
internal enum MaskFlags {
    None = 0,
    Mask01 = 0x00004a,
    Mask02 = 0x000092,
    Mask03 = 0x00004b,
    Mask04 = 0x000093,
    Mask05 = 0x000003,
    Mask06 = 0x000001,
    Mask07 = 0x000002,
    Mask08 = 0x000003,
    Mask09 = 0x0000fc,
    Mask10 = 0x00001c,
    Mask11 = 0x0000e0,
    Mask12 = 0x000024,
    Mask13 = 0x000004,
    Mask14 = 0x000020,
    Mask15 = 0x000048,
    Mask16 = 0x000008,
    Mask17 = 0x000040,
    Mask18 = 0x00006c,
    Mask19 = 0x00000c,
    Mask20 = 0x000060,
    Mask21 = 0x000090,
    Mask22 = 0x000010,
    Mask23 = 0x000080,
    Mask24 = 0x000f00,
    Mask25 = 0x000100,
    Mask26 = 0x000200,
    Mask27 = 0x000400,
    Mask28 = 0x000800,
    HighBits = 0x000f00,
    All = 0x000fff,
    AnisotropicClamp = 4096,
    AnisotropicWrap = 8192,
    ClampU = 16384,
    ClampV = 32768,
    Linear = 65536,
    LinearClamp = 131072,
    LinearWrap = 262144,
    Mipmap = 524288,
    WrapU = 1048576,
    WrapV = 2097152,
}
/// <summary>
/// PackCoord turns a T1 coordinate into an int code, and UnpackCoord turns a code back into a T1.
/// EncodeRegion maps a T0 region to an int, and GetBlockSize, GetBlockOffset and GetRect each read
/// from an int offset.
/// </summary>
internal interface IMapper<in T0, T1, out T2> : IAllocator where T0 : struct where T1 : struct where T2 : struct {
    int BlockCount { get; }
    int EncodeRegion(T0 region);
    [HotPath]
    int GetBlockSize(int offset);
    [HotPath]
    int GetBlockOffset(int offset);
    [HotPath]
    T2 GetRect(int offset);
    bool Free(int size);
    void Reset();
    [HotPath]
    int PackCoord(T1 coord);
    [HotPath]
    T1 UnpackCoord(int code);
}
internal partial interface IRenderContext : Disposable, IDisposableResource, System.IDisposable, IRenderEvents {
    /// <summary>
    /// Prepare, Begin, Activate and Deactivate share names with IRenderObserver callbacks.
    /// WrapWithListener returns an IRenderContext built around an observer. The parameterless Begin
    /// overloads the Begin(RenderContext) inherited from IRenderEvents, while End has the same
    /// signature as the inherited End.
    /// </summary>
    IResourceSet RenderTarget { get; }
    IElementNode Device { get; }
    BlendMode3 Flags { get; }
    GeometryBatch Batch { get; }
    RenderContext Scene { get; }
    RenderSurfaceManager RenderSurface { get; }
    void Shutdown();
    void Begin();
    void Prepare();
    void Activate();
    /// <summary>
    /// The RenderOptions of Draw defaults to null. TryDraw takes a single ShadowCascade and returns
    /// a bool.
    /// </summary>
    void Draw(CascadedShadowMap map, RenderOptions options = null);
    bool TryDraw(ShadowCascade cascade);
    void Deactivate();
    [Configure]
    [Releases]
    IRenderContext WrapWithListener(IRenderObserver observer);
    void End();
    void Reset();
}
/// <summary>
/// Every callback receives an IRenderContext, and OnElementDrawn also receives an int index.
/// </summary>
internal interface IRenderObserver {
    void OnPrepare(IRenderContext context);
    void OnBegin(IRenderContext context);
    void OnActivate(IRenderContext context);
    void OnElementDrawn(IRenderContext context, int index);
    void OnDeactivate(IRenderContext context);
}
/// <summary>
/// Source and Destination are 1 and 2, and Both, 3, is their union. Composite (4) and Shadows (8)
/// are separate bits. IRenderContext.Flags has this type.
/// </summary>
[System.Flags]
internal enum BlendMode3 {
    None = 0,
    Source = 0x000001,
    Destination = 0x000002,
    Both = 0x000003,
    Composite = 4,
    Shadows = 8,
}
internal interface IThemed {
    Direction3 Direction { get; }
}
/// <summary>
/// AddShaders takes a pass and up to five shader names, each defaulting to null. AddVertexAttribute
/// defaults start to 0 and count to 1.
/// </summary>
internal interface ILogSink {
    void AddConstantBuffer(string name);
    void Reset();
    void AddPass(int pass);
    void AddShaders(int pass, string shader1 = null, string shader2 = null, string shader3 = null, string shader4 = null, string shader5 = null);
    void AddDefine(string name, bool p1 = false);
    void AddSampler(string name, string sampler = null);
    void AddVertexAttribute(string name, int location, Direction2 semantic, int start = 0, int count = 1);
}
internal partial interface IStreamSource : IEventSource<TerrainTechnique>, IItemSource2, Disposable, IDisposableResource, System.IDisposable, CacheObject, IDescribable, ITableSource {
    /// <summary>
    /// Combines an IEventSource over TerrainTechnique with ITableSource slots and adds an Edge2
    /// value.
    /// </summary>
    Edge2 Edge { get; }
}
/// <summary>
/// Only Current is writable. Previous and Default are get-only.
/// </summary>
internal interface IStatePair {
    Edge2 Current { get; set; }
    Edge2 Previous { get; }
    Edge2 Default { get; }
}
/// <summary>
/// None aliases Direct3D9 (3) and Scaled aliases Direct3D10 (2), so each pair compares equal and
/// ToString may print either name. default(Direction3) is Forward, 0, not None.
/// </summary>
internal enum Direction3 {
    Forward = 0,
    Backward = 0x000001,
    Direct3D10 = 2,
    Direct3D9 = 3,
    Dx10 = 4,
    Dx9 = 5,
    None = Direct3D9,
    Scaled = Direct3D10,
}
/// <summary>
/// Low, High and Highest alias Basic (4), Tessellation (6) and Compute (7), so Low &lt; High &lt;
/// Highest holds numerically. default(Edge2) is Left, 0.
/// </summary>
internal enum Edge2 {
    Left = 0,
    Top = 0x000001,
    Right = 0x000002,
    Bottom = 0x000003,
    Basic = 4,
    Geometry = 5,
    Tessellation = 6,
    Compute = 7,
    Low = Basic,
    High = Tessellation,
    Highest = Compute,
}
/// <summary>
/// For each Dimension, GetTracker returns a reader and GetStatistic returns a writer. GetUnitFactor
/// maps a Unit to an Interval.
/// </summary>
internal interface IAudioSource {
    IReadOnlyList<Dimension> Dimensions { get; }
    IGainReader GetTracker(Dimension dimension);
    bool Contains(Dimension dimension);
    IGainWriter GetStatistic(Dimension dimension);
    Interval GetUnitFactor(Unit unit);
}
internal interface IAudioObserver {
    void SetStatsTarget(IAudioSource p0);
    void ClearStatsTarget();
}
internal interface IGainReader {
    double GetValue(Unit unit);
}
internal interface IGainWriter {
    void AddValue(double value, Unit unit);
}
/// <summary>
/// Plain ordinals. Default is 0, so default(Orientation2) is Default.
/// </summary>
internal enum Orientation2 {
    Default = 0,
    Horizontal = 0x000001,
    Vertical = 0x000002,
    Normal = 3,
}
/// <summary>
/// Extends IComparableKey, so a hash key can also serve as an IResourceSet key. Sample returns an
/// int for a group and a target.
/// </summary>
internal interface IHashKey : IAllocator, IComparableKey, System.IEquatable<IComparableKey> {
    Vector3 Anchor { get; set; }
    bool IsSupportedSource(object source);
    int Sample(int group, object target);
}
/// <summary>
/// Chain takes another IVectorMath and returns one. Initialize and Update are default interface
/// members, so an implementer need only supply Step and ProcessRange. They are reachable only
/// through the interface type unless a class declares its own.
/// </summary>
internal interface IVectorMath : CacheObject {
    IVectorMath Chain(IVectorMath next);
    void Begin();
    void End();
    [MemberTag]
    void Step(int start, int count);
    void SetTimeStep(float step);
    void Bind(Mesh mesh);
    [MemberTag]
    void ProcessRange(int start, int count);
    /// <summary>Sets up newly written particles (Step).</summary>
    void Initialize(int start, int count) => Step(start, count);
    /// <summary>Advances live particles (ProcessRange).</summary>
    void Update(int start, int count) => ProcessRange(start, count);
}
internal partial interface IStyleSheet : System.IEquatable<IStyleSheet>, IFactory {
    /// <summary>
    /// Most properties are MaterialParameter&lt;Color&gt; or MaterialParameter&lt;float&gt;, but
    /// LineThickness and Refraction are plain floats. Clone returns a Material rather than an
    /// IStyleSheet, and Normalize's folding dictionary defaults to null.
    /// </summary>
    MaterialParameter<Color> BaseColor { get; }
    MaterialParameter<float> Roughness { get; }
    MaterialParameter<Color> Emissive { get; }
    MaterialParameter<float> Metalness { get; }
    float LineThickness { get; }
    MaterialParameter<float> Normal { get; }
    MaterialParameter<float> Occlusion { get; }
    MaterialParameter<float> Displacement { get; }
    MaterialParameter<float> Glossiness { get; }
    MaterialParameter<Color> Reflectivity { get; }
    float Refraction { get; }
    MaterialParameter<float> Transmission { get; }
    MaterialParameter<float> Specularity { get; }
    MaterialParameter<Color> Translucency { get; }
    MaterialParameter<float> Opacity { get; }
    Material Clone();
    [HotPath]
    IStyleSheet Normalize(IDictionaryBase<IComparableKey, IComparableKey> folding = null);
}
internal partial interface IFrameState : System.IEquatable<IFrameState> {
    /// <summary>
    /// Mode, Flags and Texture are all writable. IsDefault takes includeTexture and includeValue,
    /// both defaulting to true.
    /// </summary>
    int Mode { get; set; }
    SymbolKinds Flags { get; set; }
    IScopeNode Texture { get; set; }
    void ResetToDefault();
    [HotPath]
    bool IsDefault(bool includeTexture = true, bool includeValue = true);
}
