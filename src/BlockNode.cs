/// <summary>
/// A block of documentation content, such as the body of a page: its children are emitted one after
/// the other with no tags of its own. <see cref="StyleDescriptor"/> is the config form of the
/// inline text styles.
/// </summary>
internal sealed class BlockNode : ContainerNode
{
    public BlockNode()
        : base(Descriptor)
    {
    }

    protected override string OpenTag => null;

    protected override string CloseTag => null;

    public override void Accept(IContentVisitor visitor, object state)
    {
        VisitChildren(visitor, state, state, null);
    }

    public static readonly ReadContext Descriptor = new ComponentFormatOf<BlockNode>("BlockNode", 1);

    private static readonly SingletonBase<IBinder<EmphasisKind>> styles = new FactorySingleton<IBinder<EmphasisKind>>(new FactoryMethod<IBinder<EmphasisKind>>(CreateStyles));

    public static IBinder<EmphasisKind> StyleDescriptor => styles.GetInstance();

    private static IBinder<EmphasisKind> CreateStyles()
    {
        IBuilder<EmphasisKind> builder = EnumFactory<EmphasisKind>.Create("Tinman.Content.TextStyle", DiagnosticsModule.Instance);
        builder.Add("Normal", EmphasisKind.Normal, null);
        builder.Add("Bold", EmphasisKind.Bold, null);
        builder.Add("Italic", EmphasisKind.Italic, null);
        builder.Add("Code", EmphasisKind.Code, null);
        builder.Add("Underline", EmphasisKind.Underline, null);
        return builder.Build(false, false);
    }
}
