/// <summary>
/// Format registered under the GML id for CityGML 3.0, whose Read always throws a not-yet-available
/// file error.
/// </summary>
internal sealed class GmlFormat : SceneDataFormat
{
    public override IDocumentNode2 Read(IFlagged stream, Severity usage = default, DocumentFlags options = DocumentFlags.All) => throw ArchiveIoException.ForFileError("SceneDataFormat_GML.Dataset", "not yet available");

    internal GmlFormat() : base("GML", "OGC City Geography Markup Language (CityGML) 3.0", null, false) { }
}
