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

    FloatVector4 IHasSecondary.Secondary
    {
        get { return this.Parent; }
        set { this.Parent = value; }
    }
}
