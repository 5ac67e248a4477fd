/*
 * Abstract scene data document that exposes extents, coordinate systems, metadata and typed Read
 * methods, all supplied by subclasses. By default every Save method only calls ThrowIfReadOnly. A
 * read-only document therefore throws a no-write-access error naming the operation, while a
 * writable one does nothing unless the subclass overrides the method. CloneSceneData returns
 * another reference obtained through TryAcquire.
 */
using System;

internal abstract partial class SceneDataWriter : DisposableBase, IDocumentNode2, Disposable, IDisposableResource, IDisposable, IAcquirable<SceneDataWriter>
{
    public abstract Bounds3 Scene { get; }
    public abstract GeoBox Geometry { get; }
    public abstract Rect2d Materials { get; }
    public abstract int Version { get; }
    public abstract DocumentFlags Options { get; }
    public abstract Datum Transform { get; }
    public abstract CoordinateSystem Origin { get; }
    public abstract ISceneNode2 Styles { get; }
    public abstract CoordinateSystem Extent { get; }
    public abstract bool IsReadOnly { get; }
    public abstract string Name { get; }
    public abstract double MinHeight { get; }
    public abstract double MaxHeight { get; }

    public abstract IDocumentBuilder CreateOptions();
    public abstract IDocumentNode2 GetItem(int index);
    public abstract int IndexOfName(string name);
    public abstract int IndexOf(IDocumentNode2 node);

    // Read:
    public abstract IVectorShape ReadCustomShape(IProgress handler = null);
    public abstract IUnitValue ReadModel(IProgress handler = null);
    public abstract IModelNode ReadLayer(IProgress handler = null);
    public abstract PyramidSourceData ReadPyramid(IProgress handler = null);
    public abstract MapShape ReadPyramidShape(IProgress handler = null);
    public abstract ILayerCanvas ReadRaster(IProgress handler = null);
    public abstract Shape ReadRasterShape(IProgress handler = null);

    /// <summary>
    /// The cast expects TryAcquire to return a SceneDataWriter, and a null result passes through as
    /// null.
    /// </summary>
    public SceneDataWriter CloneSceneData() => (SceneDataWriter)TryAcquire();

    // Save:
    public virtual void SaveCustomShape(IVectorShape data, IProgress handler = null) =>
        ThrowIfReadOnly("SceneData.SaveCustomShape");

    public virtual void SaveDecal(IUnitValue data, IProgress handler = null) =>
        ThrowIfReadOnly("SceneData.SaveDecal");

    public virtual void SaveModel(IUnitValue data, IProgress handler = null) =>
        ThrowIfReadOnly("SceneData.SaveModel");

    public virtual void SavePyramid(PyramidSourceData data, IProgress handler = null) =>
        ThrowIfReadOnly("SceneData.SavePyramid");

    public virtual void SavePyramidShape(MapShape data, IProgress handler = null) =>
        ThrowIfReadOnly("SceneData.SavePyramidShape");

    public virtual void SaveRaster(ILayerCanvas data, IProgress handler = null) =>
        ThrowIfReadOnly("SceneData.SaveRaster");

    public virtual void SaveRasterShape(Shape data, IProgress handler = null) =>
        ThrowIfReadOnly("SceneData.SaveRasterShape");

    /// <summary>
    /// Location reported in write-access errors; it is null unless a subclass supplies one.
    /// </summary>
    protected virtual FilePath ErrorLocation => null;

    /// <summary>
    /// name is the operation label, such as SceneData.SaveModel, and is put into the error.
    /// </summary>
    protected void ThrowIfReadOnly(string name)
    {
        if (IsReadOnly)
            throw ArchiveIoException.ForNoWriteAccess(name, ErrorLocation);
    }

    protected SceneDataWriter() : base(false) { }
}
