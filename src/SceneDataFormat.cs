/// <summary>
/// Base for scene data formats: each subclass passes its id, description and availability flag to
/// FileNode under the SceneData category and implements Read. The four formats are created once as
/// static instances.
/// </summary>
[Singleton]
internal abstract class SceneDataFormat : FileNode
{
    [Configure]
    public abstract IDocumentNode2 Read(IFlagged stream, Severity usage = default, DocumentFlags options = DocumentFlags.All);

    protected SceneDataFormat(string formatID, string resourceID, string logPath, bool notAvailable = false) : base(formatID, resourceID, "SceneData", logPath, notAvailable) { }

    public static readonly SceneDataFormat Automatic = new AutomaticFormat();
    public static readonly SceneDataFormat Cdb = new CdbFormat();
    public static readonly SceneDataFormat Gml = new GmlFormat();
    public static readonly SceneDataFormat Tdb = new TdbFormat();
}
