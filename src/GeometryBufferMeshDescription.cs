/*
 * Holds a mesh source's buffer together with its materials, textures, effects, lights and cameras,
 * and exposes each through a read-only property. IsReady always returns true and FormatVersion
 * always 1, and disposal releases the held objects.
 */
using System;

internal sealed partial class
MeshSource
:   DisposableBase
,   IDataSource
,   Disposable
,   IDisposableResource
,   IDisposable
,   ConfigBase
,   IAllocator
{
    #region Properties

    public int VertexTotal
    {
        get
        {
            // Reads the count from the buffer object each time, not from a stored value.
            return mBuffer.Count;
        }
    }

    public IMathModel Materials
    {
        get
        {
            return mMaterials;
        }
    }

    public ILayerCanvas Textures
    {
        get
        {
            return mTextures;
        }
    }

    public bool IsReady
    {
        get
        {
            return true;
        }
    }

    public IContext Effects
    {
        get
        {
            return mEffects;
        }
    }

    public MeshTree Lights
    {
        get
        {
            return mLights;
        }
    }

    public Triangulator3 Cameras
    {
        get
        {
            return mCameras;
        }
    }

    public int FormatVersion
    {
        get
        {
            return 1;
        }
    }

    public Mesh Buffer
    {
        get
        {
            return mBuffer;
        }
    }
    #endregion

    #region Protected Method Overrides

    /// <summary>
    /// Textures, effects and the sample level values are disposed. Materials, source, lights,
    /// cameras and buffer are only dereferenced here, and the base class release runs last.
    /// </summary>
    protected override void ReleaseResources()
    {
        if(mTextures != null)
        {
            mTextures.Dispose();
            mTextures = null;
        }
        if(mEffects != null)
        {
            mEffects.Dispose();
            mEffects = null;
        }
        if(mSampleLevels != null)
        {
            DictionaryDisposer<string, SampleLevel>.DisposeValues(mSampleLevels);
            mSampleLevels = null;
        }
        mMaterials = null;
        mSource = null;
        mLights = null;
        mCameras = null;
        mBuffer = null;
        base.ReleaseResources();
    }
    #endregion
}
