internal sealed partial class
MeshRegion
:   DisposableBase
,   IDescribable
,   IHasSecondary
{
    #region Properties

    /// <summary>
    /// A plain stored value; the setter does no checking.
    /// </summary>
    public FloatVector4 Parent
    {
        get
        {
            return mParent;
        }
        set
        {
            mParent = value;
        }
    }

    /// <summary>
    /// The base-2 log of the canvas count, minus 8. A count of 65536 gives 16, so the maximum level
    /// is 8.
    /// </summary>
    private int MaxLevel
    {
        get
        {
            return MathUtil.Log2((long)mCanvas.Count) - 8;
        }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Adds an error under the "region" key when the level exceeds MaxLevel, and another when the
    /// face lies outside the canvas layer's MinFace to MaxFace range. Both checks always run, so
    /// one call can record two errors, and nothing is thrown.
    /// </summary>
    public void Validate(ErrorCollector errors)
    {
        int maxLevel = MaxLevel;
        if(mSettings.Level > maxLevel)
        {
            errors.Add("region", ConfigMessageFactory.Create("Invalid region level.", ConfigMessageKind.Error), null);
        }
        if((int)mSettings.Face < (int)mCanvas.Layer.MinFace || (int)mSettings.Face > (int)mCanvas.Layer.MaxFace)
        {
            errors.Add("region", ConfigMessageFactory.Create("Invalid region face.", ConfigMessageKind.Error), null);
        }
    }

    /// <summary>
    /// Disposes the canvas and the values of both level dictionaries. Every other member is
    /// released only by clearing its reference, and the base release runs last.
    /// </summary>
    protected override void ReleaseResources()
    {
        if(mCanvas != null)
        {
            mCanvas.Dispose();
            mCanvas = null;
        }
        if(mLevels != null)
        {
            DictionaryDisposer<string, RegionLevel>.DisposeValues(mLevels);
            mLevels = null;
        }
        if(mSampleLevels != null)
        {
            DictionaryDisposer<string, SampleLevel>.DisposeValues(mSampleLevels);
            mSampleLevels = null;
        }
        mSource = null;
        mOwner = null;
        mName = null;
        mTransform = null;
        mMaterial = null;
        mTexture = null;
        mEffect = null;
        mLight = null;
        mCamera = null;
        mVertices = null;
        mIndices = null;
        mNormals = null;
        mColors = null;
        mCoordinates = null;
        mBounds = null;
        mChildren = null;
        mSiblings = null;
        mLayers = null;
        mSamples = null;
        mTags = null;
        mEdges = null;
        mPoints = null;
        mFaces = null;
        mGrid = null;
        mScanner = null;
        mSolver = null;
        mTree = null;
        mLookup = null;
        base.ReleaseResources();
    }
    #endregion
}
