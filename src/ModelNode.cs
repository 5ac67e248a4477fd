using System;

/// <summary>
/// A node of a model read from a file: a name, scan flags, the drawn parts, and child nodes each
/// placed by a transform.
/// </summary>
internal sealed class ModelNode : IModelNode
{
    private readonly ArrayList<IMemberSymbol> parts = new ArrayList<IMemberSymbol>(4);
    private readonly ArrayList<IModelNode> children = new ArrayList<IModelNode>(4);
    private readonly ArrayList<Affine3d> transforms = new ArrayList<Affine3d>(4);

    /// <summary>The type descriptor that the resource package sets up at start.</summary>
    public static readonly ReadContext TypeInfo = new ReadContext();

    public ModelNode()
    {
    }

    public ModelNode(string name, ScanFlags flags)
    {
        Name = name;
        Flags = flags;
    }

    /// <summary>A node in the given unit, named after it.</summary>
    public ModelNode(UnitOfMeasure unit, ScanFlags flags)
    {
        Unit = unit;
        Name = unit == null ? null : unit.Name;
        Flags = flags;
    }

    public string Name { get; set; }

    string IModelNode.Text => Name;

    /// <summary>The number of drawn parts.</summary>
    public int Count => parts.Count;

    /// <summary>The bounds stored with the node, when Flags has HasBounds.</summary>
    public Bounds32 Bounds { get; private set; }

    public void SetBounds(Bounds32 bounds)
    {
        Bounds = bounds;
    }

    /// <summary>The name shown for the model, such as its file name.</summary>
    public string DisplayName { get; set; }

    public ScanFlags Flags { get; set; }

    /// <summary>The unit of the coordinates; metres unless a reader says otherwise.</summary>
    public UnitOfMeasure Unit { get; set; } = UnitOfMeasure.Metre;

    /// <summary>The collision shape of the node; the empty collider unless one is set.</summary>
    public ICollisionShape Container { get; set; } = EmptyCollider.Instance;

    /// <summary>The fade-in range; Impossible (the default) for none.</summary>
    public UnitMap SourceUnits { get; set; } = UnitMap.Impossible;

    /// <summary>The fade-out range; Everything (the default) for none.</summary>
    public UnitMap TargetUnits { get; set; } = UnitMap.Everything;

    UnitMap IModelNode.FadeIn => SourceUnits;

    UnitMap IModelNode.FadeOut => TargetUnits;

    ScanFlags IModelNode.Options => Flags;

    UnitOfMeasure IModelNode.Metadata => Unit;

    int IModelNode.Flags => parts.Count;

    public int Index => children.Count;

    public IMemberSymbol GetPart(int index) => parts.GetAt(index);

    public IModelNode GetChild(int index) => children.GetAt(index);

    public Affine3d GetChildTransform(int index) => transforms.GetAt(index);

    public void Add(IMemberSymbol part)
    {
        parts.Add(part);
    }

    /// <summary>Adds a drawn part and returns this node.</summary>
    public ModelNode AddDrawCall(IMemberSymbol drawCall)
    {
        parts.Add(drawCall);
        return this;
    }

    public void Add(IModelNode child, Affine3d transform)
    {
        children.Add(child);
        transforms.Add(transform);
    }

    public override string ToString() => DisplayName ?? Name;
}
