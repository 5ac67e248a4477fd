using System;

/// <summary>The document-node view of the writer: the interface's names for the writer's own members.</summary>
internal abstract partial class SceneDataWriter
{
    Bounds3 IDocumentNode2.Bounds => Scene;
    GeoBox IDocumentNode2.GeoBounds => Geometry;
    Rect2d IDocumentNode2.Extent => Materials;
    int IDocumentNode2.ChildCount => Version;
    DocumentFlags IDocumentNode2.Flags => Options;
    Datum IDocumentNode2.Datum => Transform;
    CoordinateSystem IDocumentNode2.CoordinateSystem => Origin;
    ISceneNode2 IDocumentNode2.Scene => Styles;
    CoordinateSystem IDocumentNode2.SourceCoordinateSystem => Extent;
    double IDocumentNode2.MinimumResolution => MinHeight;
    double IDocumentNode2.MaximumResolution => MaxHeight;

    void IDocumentNode2.AppendModel(IUnitValue data, IProgress handler) => SaveDecal(data, handler);
}
