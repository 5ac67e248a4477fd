using System;

internal sealed partial class MeshRegion
{
    private FloatVector4 mParent;

    private ILayerCanvas mCanvas;

    private PatchKey mSettings;

    private IPairCollection<string, RegionLevel> mLevels;

    private IPairCollection<string, SampleLevel> mSampleLevels;

    private object mSource, mOwner, mTransform, mMaterial, mTexture, mEffect, mLight, mCamera;

    private string mName;

    private object mVertices, mIndices, mNormals, mColors, mCoordinates, mBounds, mChildren, mSiblings;

    private object mLayers, mSamples, mTags, mEdges, mPoints, mFaces, mGrid, mScanner, mSolver, mTree, mLookup;

    /// <summary>A region of the canvas (which the region then owns) at the level and face of settings.</summary>
    public MeshRegion(ILayerCanvas canvas, PatchKey settings)
    {
        mCanvas = canvas;
        mSettings = settings;
    }

    FloatVector4 IHasSecondary.Secondary
    {
        get { return this.Parent; }
        set { this.Parent = value; }
    }
}
