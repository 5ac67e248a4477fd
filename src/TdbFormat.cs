/// <summary>
/// Format registered under the TDB id for Tinman 3D Database, whose Read always throws a
/// not-yet-available file error.
/// </summary>
internal sealed class TdbFormat : SceneDataFormat
{
    public override IDocumentNode2 Read(IFlagged stream, Severity usage = default, DocumentFlags options = DocumentFlags.All) => throw ArchiveIoException.ForFileError("SceneDataFormat_TDB.Dataset", "not yet available");

    internal TdbFormat() : base("TDB", "Tinman 3D Database", null, false) { }
}
