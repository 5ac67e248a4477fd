using System;

internal sealed partial class MeshSource
{
    private Mesh mBuffer;
    private IMathModel mMaterials;
    private ILayerCanvas mTextures;
    private IContext mEffects;
    private MeshTree mLights;
    private Triangulator3 mCameras;
    private IPairCollection<string, SampleLevel> mSampleLevels;
    private IFlagged mSource;

    IMathModel IDataSource.Model => Materials;

    ILayerCanvas IDataSource.Layout => Textures;

    bool IDataSource.IsReady => IsReady;

    IContext IDataSource.Settings => Effects;

    MeshTree IDataSource.Renderer => Lights;

    Triangulator3 IDataSource.Palette => Cameras;

    Mesh IDataSource.Cache => Buffer;

    /// <summary>The vertex data of a geometry of this source.</summary>
    public Mesh GetMesh(ITypeRef geometry)
    {
        return geometry.GetVertexData();
    }

    /// <summary>The indices of a geometry of this source, or null when it is not indexed.</summary>
    public int[] GetIndexMap(ITypeRef geometry)
    {
        return geometry.GetIndices();
    }
}
