/*
 * Declares the view's public surface: properties for the viewport rectangle, LOD level and range,
 * sky source, quality, pass mask and visible frame. It also holds the cached, sorted list of layer
 * draw commands and the helper that records atmosphere statistics. Several setters invalidate
 * derived state that Start or UpdateLayerNodes rebuilds. ReleaseResources tears everything down,
 * detaching helpers from the tile before disposing GPU objects and the renderer.
 */
#region TerrainView

internal sealed partial class TerrainView :
    DisposableBase, IRunnable, IStartable, IHitTest, IRenderEvents, IAudioObserver,
    IStatePair, IIdHolder, IScalarHolder
{
    /// <summary>
    /// Setting an equal rectangle does nothing. Otherwise the sky viewport takes the new size, and
    /// the camera settings take it only when the rectangle is non-empty, so an empty rectangle
    /// leaves their last size in place.
    /// </summary>
    public Rect Viewpoint
    {
        get
        {
            return this.viewRect;
        }
        set
        {
            if(this.viewRect.Equals(value))
            {
                return;
            }

            this.viewRect = value;

            this.skyViewport.Width  = this.viewRect.Width;
            this.skyViewport.Height = this.viewRect.Height;

            if(!this.viewRect.IsEmpty)
            {
                this.cameraSettings.SetSize(this.viewRect.Width, this.viewRect.Height);
            }
        }
    }

    /// <summary>
    /// The requested level is stored unclamped; UpdateEffect clamps it between the minimum and
    /// maximum levels on the next Start.
    /// </summary>
    public Edge2 LodLevel
    {
        get
        {
            return this.lodLevel;
        }
        set
        {
            this.lodLevel = value;
        }
    }

    public Edge2 MaxLodLevel
    {
        get
        {
            return this.maxLodLevel;
        }
    }

    public Edge2 MinLodLevel
    {
        get
        {
            return this.minLodLevel;
        }
    }

    public ColorSettings RenderBatches
    {
        get
        {
            return this.colorSettings;
        }
    }

    public ISkySource TerrainData
    {
        get
        {
            return this.terrainData;
        }
        // A different sky source disposes the environment map, and Start acquires a new one for
        // it.
        set
        {
            if((object)this.terrainData == (object)value)
            {
                return;
            }

            this.terrainData = value;

            if(this.environmentMap != null)
            {
                this.environmentMap.Dispose();
                this.environmentMap = null;
            }
        }
    }

    /// <summary>
    /// In globe mode with geocentric physics, the frame's axes are the geocentric points at the
    /// east antimeridian and the north pole plus their normalised cross product. Without physics
    /// the frame is the identity. Other modes use the tile geometry transform.
    /// </summary>
    public Matrix3 VisibleBounds
    {
        get
        {
            if(this.skySettings.Mode == ResultMode.Globe)
            {
                GeocentricTransform transform;

                if((transform = this.tile.Physics) != null)
                {
                    Vector3 east  = transform.ToGeocentric(LatLon.AntimeridianEast);
                    Vector3 north = transform.ToGeocentric(LatLon.NorthPole);

                    return Matrix3.FromAxes(east, north, east.Cross(north).Normalize(), 0).Matrix;
                }

                return Matrix3.Identity;
            }

            return this.tileGeometry.Transform;
        }
    }

    public int QualityLevel
    {
        get
        {
            return this.qualityLevel;
        }
        set
        {
            this.qualityLevel = value;
        }
    }

    public IRenderContext Renderer
    {
        get
        {
            return this.renderer;
        }
    }

    public TerrainTile PatchSet
    {
        get
        {
            return this.tile;
        }
    }

    /// <summary>
    /// Returns the integer mean of selector Progress over the loaded textures of layers that are
    /// enabled or visible, or 100 when there are none. Values of 50, 75 and 90 give 71.
    /// </summary>
    public int AverageQuality
    {
        get
        {
            DrawCommand[] nodes = this.PatchNodes;

            int sum   = 0;
            int count = 0;

            foreach(DrawCommand node in nodes)
            {
                if(node.selectors != null)
                {
                    if(node.layer.IsEnabled || node.layer.IsVisible)
                    {
                        for(int index = 0; index < 3; ++index)
                        {
                            if(node.layer.Textures.Get(index).IsLoaded)
                            {
                                sum += node.selectors[index].Progress;
                                ++count;
                            }
                        }
                    }
                }
            }

            if(count == 0)
            {
                return 100;
            }

            sum /= count;

            return sum;
        }
    }

    [Indexed]
    public SkyViewport CameraState
    {
        get
        {
            return this.skyViewport;
        }
    }

    public long PassMask
    {
        get
        {
            return this.passMask;
        }
        // Changing the mask makes primitiveStamp differ from the tile's change stamp, which forces
        // UpdateLayerNodes to rebuild the primitive batch.
        set
        {
            if(this.passMask == value)
            {
                return;
            }

            this.passMask = value;

            this.primitiveStamp = this.tile.ChangeStamp - 1;
        }
    }

    /// <summary>
    /// Built from the layer node map and sorted on first use after being cleared. UpdateLayerNodes
    /// and Unload clear it when the nodes change.
    /// </summary>
    internal DrawCommand[] PatchNodes
    {
        get
        {
            if(this.layerNodeArray == null)
            {
                this.layerNodeArray = this.layerNodes.Values.ToArray();

                DefaultComparers<DrawCommand>.Sort(this.layerNodeArray, 0, -1);
            }

            return this.layerNodeArray;
        }
    }

    public static void ApplyAtmosphere(IAudioSource target, AtmosphereInfo atmosphere)
    {
        if(target == null)
        {
            return;
        }

        densityStat.Record(target, (double)atmosphere.Density);
        scatteringStat.Record(target, (double)atmosphere.Scattering);
        // Turbidity is recorded as its base-10 logarithm, the natural log divided by ln 10.
        turbidityStat.Record(target, MathUtil.Log(atmosphere.Turbidity) / 2.302585092994046);
        exposureStat.Record(target, (double)atmosphere.Exposure);
        sunIntensityStat.Record(target, (double)atmosphere.SunIntensity);
        hazeStat.Record(target, (double)atmosphere.Haze);
    }

    [HotPath]
    public bool HasFlag(TerrainViewFlags flag)
    {
        return (this.layoutFlags & flag) != 0;
    }

    /// <summary>
    /// Detaches the tile-bound helpers and passes the layer filter to the tile before dropping the
    /// tile. It then disposes the same GPU objects that Unload does, plus the renderer, and clears
    /// every reference before the base release.
    /// </summary>
    protected override void ReleaseResources()
    {
        if(this.tile != null)
        {
            this.objectCuller.Detach();
            this.primitiveBatch.Detach();
            this.distanceLimiter.Detach();
            this.objectSearch.Detach();
            this.attachmentSearch.Detach();
            this.shadowCascades.Detach();

            if(this.attachmentQuery != null)
            {
                this.attachmentQuery.Detach();
            }

            this.tile.SetFilter(this.layerFilter);
            this.tile = null;
        }

        if(this.effect != null)
        {
            this.effect.Dispose();
            this.effect = null;
        }

        if(this.binding != null)
        {
            this.binding.Dispose();
            this.binding = null;
        }

        if(this.uploadBinding != null)
        {
            this.uploadBinding.Dispose();
            this.uploadBinding = null;
        }

        if(this.vertexArray != null)
        {
            this.vertexArray.Dispose();
            this.vertexArray = null;
        }

        if(this.indexBuffer != null)
        {
            this.indexBuffer.Dispose();
            this.indexBuffer = null;
        }

        if(this.uploader != null)
        {
            this.uploader.Dispose();
            this.uploader = null;
        }

        if(this.chunkResources != null)
        {
            this.chunkResources.Dispose();
            this.chunkResources = null;
        }

        if(this.backgroundRenderer != null)
        {
            this.backgroundRenderer.Dispose();
            this.backgroundRenderer = null;
        }

        if(this.environmentMap != null)
        {
            this.environmentMap.Dispose();
            this.environmentMap = null;
        }

        if(this.renderer != null)
        {
            this.renderer.Dispose();
            this.renderer = null;
        }

        this.boundsMesh                = null;
        this.camera                    = null;
        this.viewCamera                = null;
        this.tileGeometry              = null;
        this.skyViewport               = null;
        this.objectCuller              = null;
        this.primitiveBatch            = null;
        this.surfaceBinding            = null;
        this.primitiveBinding          = null;
        this.imageryBinding            = null;
        this.shadowVisitor             = null;
        this.displacementTexture       = null;
        this.displacementNormalTexture = null;
        this.distanceLimiter           = null;
        this.previousView              = null;
        this.frustumCuller             = null;
        this.viewState                 = null;
        this.objectSearch              = null;
        this.attachmentSearch          = null;
        this.layerNodes                = null;
        this.layerNodeArray            = null;
        this.terrainData               = null;
        this.attachmentQuery           = null;
        this.usedNodes                 = null;
        this.statsTarget               = null;
        this.shadowCascades            = null;
        this.technique                 = null;
        this.skySettings               = null;
        this.tileSearch                = null;
        this.indexGenerator            = null;
        this.indexList                 = null;
        this.colorSettings             = null;
        this.cameraSettings            = null;
        this.layerFilter               = null;

        base.ReleaseResources();
    }
}
#endregion
