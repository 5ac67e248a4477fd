internal sealed partial class TerrainView
{
    /// <summary>
    /// Sets up the per-device state that Start, Run and Contains rely on: the supported LOD range,
    /// the chunk's cached resources, an index buffer, and the binding that pairs that buffer with
    /// the chunk's vertices. Run returns at once while chunkResources is null, so Begin must come
    /// first.
    /// </summary>
    public void Begin(RenderContext context)
    {
        this.renderer.Begin(context);

        this.minLodLevel = TerrainTechnique.FindMinLevel(context.Device);
        this.maxLodLevel = TerrainTechnique.FindMaxLevel(context.Device);

        this.chunkResources = (ChunkResources)ResourceCacheExtensions.GetOrThrow(
                (IResourceSet)context.Resources,
                (IComparableKey)this.tile.Chunk);

        this.vertexArray = (VertexArray)this.chunkResources.Vertices.AsBinding();
        // The index buffer holds twice as many entries as the vertex array has vertices, so a
        // 10,000-vertex array gets room for 20,000 indices. PrepareIndices clamps CPU-built index
        // lists to this capacity.
        this.indexBuffer = context.Device.Buffers.CreateIndexBuffer(
                this.vertexArray.Capacity * 2,
                ShapeFlags.Dynamic);
        this.binding = context.Device.CreateBinding(
                (VertexArray)this.vertexArray.AsBinding(),
                (IndexBuffer)this.indexBuffer.AsBinding(),
                null);

        // Forces the first PrepareIndices call to write indices, because the new buffer holds none
        // yet.
        this.indicesDirty = true;

        this.indexGenerator.GridDirty = context.Device.State.IsDirty;

        this.backgroundRenderer = new BackgroundRenderer(context.Device);
    }

    /// <summary>
    /// Releases what Begin and Start created. Each release has its own null check, so a second
    /// call, or a call before Begin, disposes only what exists. Once effect is null, Run returns at
    /// once until Start builds a new effect.
    /// </summary>
    public void Unload()
    {
        if(this.effect != null)
        {
            this.effect.Dispose();
            this.effect    = null;
            this.technique = null;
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

        // Resets the LOD range, so UpdateEffect clamps against the values that the next Begin
        // reads from the device.
        this.maxLodLevel = this.minLodLevel = Edge2.Low;

        // Dropping the cached array makes PatchNodes rebuild it from the emptied map.
        this.layerNodes.Clear();
        this.layerNodeArray = null;

        this.renderer.Unload();
    }

    public void TrySetSize(Size2 size)
    {
    }

    public void Reserve(int count)
    {
    }

    public void SetStatsTarget(IAudioSource target)
    {
        this.statsTarget = target;
    }

    public void ClearStatsTarget()
    {
        this.statsTarget = null;
    }

    /// <summary>
    /// Draws one frame in a fixed order: index and object updates, shadow cascades, terrain, then
    /// either objects and attachments or only the background, then optional bounds overlays. Each
    /// phase's elapsed microseconds go to its own statistic. Nothing is drawn until Begin has
    /// supplied chunk resources and Start has supplied an effect.
    /// </summary>
    public void Run()
    {
        if(this.chunkResources == null || this.effect == null)
        {
            return;
        }

        RenderSurfaceManager surfaces = this.renderer.Surfaces;

        surfaces.Reset();
        surfaces.Units = this.tile.Bounds.MathModel.Options;

        // Attachments are drawn only when the flag is set, the tile has at least one and an
        // attachment query exists. Objects need the flag and at least one object.
        bool attachments = (this.layoutFlags & TerrainViewFlags.Attachments) != 0
                && this.tile.AttachmentCount > 0
                && this.attachmentQuery != null;
        bool objects   = (this.layoutFlags & TerrainViewFlags.Objects) != 0 && this.tile.ObjectCount > 0;
        bool wireframe = (this.layoutFlags & TerrainViewFlags.Wireframe) != 0;
        bool frozen    = (this.layoutFlags & TerrainViewFlags.FrozenView) != 0;

        long started = PlatformInfo.ElapsedMicroseconds;
        this.PrepareIndices();
        prepareTimeStat.Record(this.statsTarget,
                (double)(PlatformInfo.ElapsedMicroseconds - started), Unit.Microsecond);

        started = PlatformInfo.ElapsedMicroseconds;
        this.UpdateObjects(objects, attachments);
        objectUpdateTimeStat.Record(this.statsTarget,
                (double)(PlatformInfo.ElapsedMicroseconds - started), Unit.Microsecond);

        // A graphics failure while the renderer begins is logged and abandons the frame. By then
        // the index and object updates above have already run.
        try
        {
            this.renderer.Begin();
        }
        catch(GraphicsException exception)
        {
            if(Logger.IsEnabled(logger))
            {
                Logger.Error(logger, exception);
            }

            return;
        }

        // Records whether any shadow or scene pass drew objects or attachments, so that
        // ObjectFence is signalled only in that case.
        bool signal = false;

        if(this.shadowsEnabled)
        {
            started = PlatformInfo.ElapsedMicroseconds;
            signal |= this.DrawShadows(objects, attachments);
            shadowTimeStat.Record(this.statsTarget,
                    (double)(PlatformInfo.ElapsedMicroseconds - started), Unit.Microsecond);
        }

        started = PlatformInfo.ElapsedMicroseconds;
        this.environmentMap.Run();
        this.renderer.Activate();
        this.DrawTerrain(frozen, wireframe);
        // TerrainFence is signalled after the terrain draw. PrepareIndices waits on it, with 250
        // as the limit, before it overwrites index or cache data.
        this.chunkResources.TerrainFence.Signal();
        terrainTimeStat.Record(this.statsTarget,
                (double)(PlatformInfo.ElapsedMicroseconds - started), Unit.Microsecond);

        started = PlatformInfo.ElapsedMicroseconds;

        // Without objects or attachments the background is still drawn, through the same End,
        // DrawBackground and Deactivate steps that DrawScene ends with.
        if(objects | attachments)
        {
            signal |= this.DrawScene(frozen, attachments, objects);
        }
        else
        {
            this.renderer.End();
            this.DrawBackground();
            this.renderer.Deactivate();
        }

        this.renderer.End();

        if(signal)
        {
            this.chunkResources.ObjectFence.Signal();
        }

        objectTimeStat.Record(this.statsTarget,
                (double)(PlatformInfo.ElapsedMicroseconds - started), Unit.Microsecond);

        this.renderer.End();

        bool shadowBounds = (this.layoutFlags & TerrainViewFlags.ShadowBounds) != 0;
        bool sceneBounds  = (this.layoutFlags
                & (TerrainViewFlags.ObjectBounds | TerrainViewFlags.AttachmentBounds)) != 0;

        // The bounds overlays go into the renderer's geometry batch after the frame's passes have
        // ended.
        if(shadowBounds | sceneBounds)
        {
            this.renderer.Geometry.Begin();

            if(shadowBounds)
            {
                // Cascades are visited from the last colour index down to zero, one per entry of
                // cascadeColors, so that array's length sets how many cascades are checked.
                for(int index = cascadeColors.Length - 1; index >= 0; --index)
                {
                    ShadowCascade cascade = this.shadowCascades.GetCascade(index);

                    // Bounds are drawn only for cascades whose IsValid is false; UpdateSearch adds
                    // search views for the same cascades.
                    if(!cascade.IsValid)
                    {
                        this.DrawBounds(cascade.LightData, cascadeColors[index]);
                    }
                }
            }

            if(sceneBounds)
            {
                // The mesh is created on first use and cleared on later frames, so its storage is
                // reused. Turning the overlay off drops it.
                if(this.boundsMesh == null)
                {
                    this.boundsMesh = new MarchingTetrahedra();
                }
                else
                {
                    this.boundsMesh.Clear();
                }

                if((this.layoutFlags & TerrainViewFlags.ObjectBounds) != 0)
                {
                    TerrainObject[] items = this.tile.Objects.Items;

                    for(int count = this.tile.Objects.Count, index = 0; index < count; ++index)
                    {
                        TerrainObject item = items[index];

                        // An object contributes bounds when either ShowBounds or DoubleSided is
                        // set in its flags.
                        if((item.Flags & (ObjectDrawFlags.ShowBounds | ObjectDrawFlags.DoubleSided)) != 0)
                        {
                            item.AddBounds(this.boundsMesh);
                        }
                    }
                }

                if((this.layoutFlags & TerrainViewFlags.AttachmentBounds) != 0 && this.attachmentQuery != null)
                {
                    for(int index = 0; index < this.attachmentQuery.Count; ++index)
                    {
                        PendingSector sector = this.attachmentQuery.ValueAt(index);

                        // Only level-0 sectors of the attachment query add their bounds to the
                        // mesh.
                        if(sector.Level == 0)
                        {
                            sector.ApplyTo(this.attachmentQuery, this.boundsMesh);
                        }
                    }
                }

                this.DrawBounds(this.boundsMesh, -9187343235540844545L);
            }
            else
            {
                this.boundsMesh = null;
            }

            this.renderer.Geometry.End();
        }

        // Atmosphere values are recorded last. ApplyAtmosphere returns without recording when no
        // stats target is set.
        ApplyAtmosphere(this.statsTarget, this.renderer.Surfaces.Atmosphere);
    }

    /// <summary>
    /// Readies a frame for Run. It rebuilds the effect when the clamped LOD level changed, acquires
    /// the environment map, and refreshes the camera unless the view is frozen. It then updates
    /// LOD, shadows, layer nodes and the tile search, and records usage statistics. If UpdateEffect
    /// leaves no effect, Start stops early and Run then draws nothing.
    /// </summary>
    public void Start()
    {
        this.UpdateEffect();

        if(this.effect == null)
        {
            return;
        }

        // The environment map is acquired on first need, and again after the TerrainData setter
        // has disposed it for a new sky source.
        if(this.environmentMap == null)
        {
            this.environmentMap = (EnvironmentMapRenderer)this.renderer.Resources.Acquire(this.terrainData);
            this.environmentMap.SampleCount = this.qualityLevel;
        }

        // With FrozenView set, the camera, sky viewport and culler keep their last values;
        // LoadCamera below still receives the frozen flag.
        if((this.layoutFlags & TerrainViewFlags.FrozenView) == 0)
        {
            this.camera.Update(this.viewCamera);
            this.camera.Update(this.cameraSettings);
            this.skyViewport.ApplyState(this.viewState, false);
            this.objectCuller.Position  = this.skyViewport.Context.Position;
            this.objectCuller.Direction = this.skyViewport.Context.Direction;
        }

        this.UpdateView();

        bool frozen = (this.layoutFlags & TerrainViewFlags.FrozenView) != 0;

        this.renderer.Geometry.ClipRect = this.Viewpoint;
        this.LoadCamera(this.renderer.Geometry.CurrentSettings.Camera, frozen);

        int dominant = this.tile.DominantLayerIndex;
        // Every culler and search gets half the decal size as its margin, so decals of size 40
        // give a margin of 20.
        float margin = (float)(this.tile.Decals.Size / 2d);

        this.objectCuller.Margin     = margin;
        this.objectSearch.Margin     = margin;
        this.attachmentSearch.Margin = margin;
        this.shadowCascades.Margin   = margin;

        long started = PlatformInfo.ElapsedMicroseconds;
        // The LOD statistic adds the times of UpdateLod and UpdateLayerNodes; shadow setup between
        // them is timed on its own.
        this.UpdateLod(dominant);
        long lodTime = PlatformInfo.ElapsedMicroseconds - started;

        started = PlatformInfo.ElapsedMicroseconds;
        this.UpdateShadows();
        long elapsed = PlatformInfo.ElapsedMicroseconds - started;
        shadowSetupTimeStat.Record(this.statsTarget, (double)elapsed, Unit.Microsecond);

        started = PlatformInfo.ElapsedMicroseconds;
        this.UpdateLayerNodes(dominant);
        lodTime += PlatformInfo.ElapsedMicroseconds - started;
        lodTimeStat.Record(this.statsTarget, (double)lodTime, Unit.Microsecond);

        started = PlatformInfo.ElapsedMicroseconds;
        this.UpdateSearch();
        elapsed = PlatformInfo.ElapsedMicroseconds - started;
        cullTimeStat.Record(this.statsTarget, (double)elapsed, Unit.Microsecond);

        // For each tree, collects the child and mask indices that the layer-node selectors
        // reference in that tree. Their count is taken as a whole-number percent of the tree's
        // node count, and the statistic keeps the highest tree: 300 entries against 1,200 nodes
        // records 25.
        long usage = 0L;

        foreach(ITree tree in this.chunkResources.Trees)
        {
            this.usedNodes.Clear();

            foreach(DrawCommand node in this.PatchNodes)
            {
                if(node.selectors != null)
                {
                    for(int index = 0; index < 3; ++index)
                    {
                        LodSelector selector = node.selectors[index];

                        for(int patch = 0; patch < selector.Count; ++patch)
                        {
                            RegionPatch region = selector.ValueAt(patch);

                            if((object)region.tree == (object)tree)
                            {
                                if(region.childIndex >= 0)
                                {
                                    this.usedNodes.Add(region.childIndex);
                                }

                                if(region.mask >= 0)
                                {
                                    this.usedNodes.Add(region.mask);
                                }
                            }
                        }
                    }
                }
            }

            usage = MathUtil.Max(usage, this.usedNodes.Count * 100L / tree.NodeCount);
        }

        treeUsageStat.Record(this.statsTarget, (double)usage);
        cacheUsageStat.Record(this.statsTarget,
                100d * this.renderer.Resources.Used / this.renderer.Resources.Capacity);
        chunkUsageStat.Record(this.statsTarget,
                100d * this.tile.Chunk.Cache.Used / this.tile.Chunk.Cache.Capacity);
        radiusStat.Record(this.statsTarget, this.tile.Bounds.Radius);

        // Contains compares these snapshots with the current values to report whether the camera
        // or the tile bounds changed since this Start.
        this.cameraRevision = this.camera.Revision;
        this.boundsVersion  = this.tile.Bounds.Version;
    }

    /// <summary>
    /// Advances the view's clock by up to elapsed, processes streaming, updates chunk resources and
    /// the environment map, rebuilds the layer filter ranges and accounts bandwidth. Returns true
    /// when anything needing a redraw changed: streamed updates, resource or environment changes, a
    /// new camera revision or bounds version, or pending attachment changes.
    /// </summary>
    public bool Contains(float elapsed)
    {
        bool changed = false;
        long started = PlatformInfo.ElapsedMicroseconds;

        // Once the clock has caught up with UpdatedTime, it steps at most to RequestedTime: at 12,
        // with RequestedTime 12.3 and elapsed 0.5, the step is 0.3 and both times become 12.3.
        // Otherwise the request is pushed out and the clock jumps to UpdatedTime: at 10 with
        // UpdatedTime 12, the step becomes 2. In both branches elapsed is replaced by the step
        // actually taken.
        if(this.currentTime >= this.tile.UpdatedTime)
        {
            this.currentTime += elapsed = MathUtil.Min(
                    (float)(this.tile.RequestedTime - this.currentTime), elapsed);
            this.tile.UpdatedTime = this.tile.RequestedTime = this.currentTime;
            changed |= this.tile.HasUpdates = this.tile.Chunk.Streamer.Process(false) > 0;
        }
        else
        {
            this.tile.RequestedTime = MathUtil.Max(this.tile.RequestedTime, this.currentTime + elapsed);
            elapsed = (float)(this.tile.UpdatedTime - this.currentTime);
            this.currentTime += elapsed;
            changed |= this.tile.HasUpdates;
        }

        if(this.chunkResources != null)
        {
            changed |= this.chunkResources.Update();
        }

        if(this.environmentMap != null && (this.layoutFlags & TerrainViewFlags.FrozenEnvironment) == 0)
        {
            this.environmentMap.SampleCount = this.qualityLevel;
            changed |= this.environmentMap.Contains(elapsed);
        }

        started = PlatformInfo.ElapsedMicroseconds - started;
        updateTimeStat.Record(this.statsTarget, (double)started, Unit.Microsecond);

        changed |= !(this.camera.Revision == this.cameraRevision);
        changed |= !(this.tile.Bounds.Version == this.boundsVersion);

        if(this.attachmentQuery != null)
        {
            changed |= this.attachmentQuery.HasChanges;
        }

        if((this.layoutFlags & TerrainViewFlags.FrozenView) == 0)
        {
            this.camera.Update(this.viewCamera);
            this.camera.Update(this.cameraSettings);
        }

        // Each range starts at Everything. It is then combined with the tint of every enabled
        // layer, from the dominant one up, that has negative priority, layer alpha or a mask
        // respectively.
        UnitMap alpha  = UnitMap.Everything;
        UnitMap mask   = UnitMap.Everything;
        UnitMap hidden = UnitMap.Everything;

        for(int index = this.tile.DominantLayerIndex; index < this.tile.LayerCount; ++index)
        {
            TerrainLayer2 layer = this.tile.GetLayer(index);

            if(layer.IsEnabled)
            {
                if(layer.Priority < 0)
                {
                    hidden = hidden.Combine(layer.Tint);
                }

                if(layer.HasLayerAlpha)
                {
                    alpha = alpha.Combine(layer.Tint);
                }

                if(layer.HasMask)
                {
                    mask = mask.Combine(layer.Tint);
                }
            }
        }

        this.layerFilter.MaskRange   = mask;
        this.layerFilter.AlphaRange  = alpha;
        this.layerFilter.HiddenRange = hidden;

        if(this.chunkResources != null)
        {
            foreach(ITree tree in this.chunkResources.Trees)
            {
                this.transferredBytes += tree.TakeTransferredBytes();
            }
        }

        // Bandwidth is reported once more than 0.1 of clock time has built up, as bytes divided by
        // 1,048,576 per unit of time: 5,242,880 bytes over 0.125 records 40. Both counters then
        // restart at zero.
        this.transferTime += elapsed;

        if(this.transferTime > 0.1f)
        {
            bandwidthStat.Record(this.statsTarget,
                    this.transferredBytes / 1.048576e+06 / this.transferTime);
            this.transferTime     = 0f;
            this.transferredBytes = 0L;
        }

        return changed;
    }
}
