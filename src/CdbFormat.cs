/// <summary>
/// Format registered under the CDB id whose Read always throws a file error stating it is not yet
/// available.
/// </summary>
internal sealed class CdbFormat : SceneDataFormat
{
    public override IDocumentNode2 Read(IFlagged stream, Severity usage = default, DocumentFlags options = DocumentFlags.All) => throw ArchiveIoException.ForFileError("SceneDataFormat_CDB.Dataset", "not yet available");

    internal CdbFormat() : base("CDB", "OGC CDB (Common Database)", null, false) { }
}
