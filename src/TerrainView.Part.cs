/*
 * Implements the steps behind Start and Run: choosing and rebuilding the effect for a LOD level,
 * preparing index data on the CPU or through the GPU uploader, updating objects and attachments,
 * configuring lighting and shadow cascades, keeping per-layer draw commands, and issuing the
 * shadow, terrain, scene, background and bounds draws. Start drives UpdateEffect, UpdateShadows,
 * UpdateLayerNodes and UpdateSearch, while Run drives PrepareIndices, UpdateObjects and the Draw
 * methods. Fences on the chunk resources order CPU writes against GPU use: writers wait on
 * TerrainFence, ObjectFence or UploadFence before touching shared data, and the draws signal them.
 * UpdateSearch sets indicesDirty, and the next PrepareIndices consumes it.
 */
#region TerrainView

internal sealed partial class TerrainView
{
    /// <summary>
    /// Maps a LOD level to the index generator's quality. High and Highest give Highest, and every
    /// other level gives Low.
    /// </summary>
    [HotPath]
    private static Quality QualityOf(Edge2 level)
    {
        if(level == Edge2.High || level == Edge2.Highest)
        {
            return Quality.Highest;
        }

        return Quality.Low;
    }

    /// <summary>
    /// Picks one of three cases from the stored light vector. All zero derives a direction from the
    /// camera position through the tile's math model. A W of zero treats XYZ as a direction. Any
    /// other W scales XYZ by W and aims from the camera at that point, so (1, 2, 3, 2) becomes the
    /// point (2, 4, 6) minus the camera position, normalised.
    /// </summary>
    [HotPath]
    private Vector3 GetLightDirection()
    {
        IMathModel model = this.tile.Bounds.MathModel;
        Vector3 direction;

        if(this.lightDirection.Equals(DoubleVector4.Zero))
        {
            MathModelExtensions.ProjectPoint(model, this.camera.Position, out direction);

            return MathModelExtensions.ComputeDistortion(model, direction);
        }

        if(this.lightDirection.W == 0d)
        {
            direction = Converter.ToVector3(this.lightDirection);

            return direction.Normalize();
        }

        direction = Converter.ToVector3(this.lightDirection);
        direction = direction.Scale(this.lightDirection.W);
        direction = direction.Subtract(this.camera.Position);

        return direction.Normalize();
    }

    /// <summary>
    /// Rotates the sky source's direction into the visible frame and hands that frame back through
    /// bounds. UpdateShadows also uses the frame as the lighting transform.
    /// </summary>
    [HotPath]
    private Vector3 GetViewDirection(out Matrix3 bounds)
    {
        bounds = this.VisibleBounds;

        return bounds.Transform(DirectionExtensions.GetDirection(this.TerrainData)).Normalize();
    }

    /// <summary>
    /// Clamps lodLevel into the device's supported range. When that clamped level differs from the
    /// current effect's, it rebuilds the effect, uploader and upload binding; with a maximum of
    /// High, a requested Highest is built as High. The uploader needs the index buffer and vertex
    /// array from Begin. A TinmanException during the build is logged and leaves all three null, so
    /// Start and Run skip drawing.
    /// </summary>
    private void UpdateEffect()
    {
        Edge2 level = this.lodLevel;

        if(level < this.minLodLevel)
        {
            level = this.minLodLevel;
        }

        if(level > this.maxLodLevel)
        {
            level = this.maxLodLevel;
        }

        if(this.effect != null)
        {
            // An unchanged level returns before the tile search is invalidated, so the search
            // survives repeated Start calls.
            if(this.effect.Level == level)
            {
                return;
            }

            this.effect.Dispose();
            this.effect = null;

            if(this.uploadBinding != null)
            {
                this.uploadBinding.Dispose();
                this.uploadBinding = null;
            }

            if(this.uploader != null)
            {
                this.uploader.Dispose();
                this.uploader = null;
            }
        }

        if(this.effect == null && this.renderer.Device != null)
        {
            // High and Highest levels both turn on high-quality drawing and the GPU uploader.
            this.highQuality = level >= Edge2.High;
            this.useUploader = level >= Edge2.High;

            this.indexGenerator.Quality = QualityOf(level);

            try
            {
                this.effect    = (IStreamSource)this.renderer.Device.CreateEffect(new TerrainTechnique(level));
                this.technique = this.effect.Technique;

                if(this.useUploader)
                {
                    this.uploader = new ChunkUploader(this.renderer.Device, this.indexBuffer, this.chunkResources.Layout);
                    this.uploadBinding = this.renderer.Device.CreateBinding(
                            (VertexArray)this.vertexArray.AsBinding(),
                            (IndexBuffer)this.uploader.SecondaryBuffer.AsBinding(),
                            null);
                }
            }
            catch(TinmanException exception)
            {
                if(Logger.IsEnabled(logger))
                {
                    Logger.Error(logger, "TerrainView.CreateTerrainEffect", exception);
                }

                if(this.effect != null)
                {
                    this.effect.Dispose();
                    this.effect    = null;
                    this.technique = null;
                }

                if(this.uploader != null)
                {
                    this.uploader.Dispose();
                    this.uploader = null;
                }

                if(this.uploadBinding != null)
                {
                    this.uploadBinding.Dispose();
                    this.uploadBinding = null;
                }
            }
        }

        // The tile search is invalidated after every rebuild attempt, whether or not it succeeded.
        this.tileSearch.Invalidate();
    }

    /// <summary>
    /// When indicesDirty is set, writes index data for the current tile search; every frame it also
    /// uploads pending chunk cache data. GPU dispatch runs when the search uses the GPU and an
    /// uploader exists. CPU building is chosen for wireframe at Low quality, for Low quality with
    /// high-quality drawing and a used active layer, and for High or Highest quality without the
    /// uploader. Otherwise the generator writes the buffer directly, unless the GPU already did.
    /// </summary>
    private void PrepareIndices()
    {
        if(this.indicesDirty)
        {
            this.indicesDirty = false;

            if(this.tileSearch.UseGpu && this.uploader != null)
            {
                // UploadFence brackets the cache upload and the dispatch, so a later dispatch
                // waits, with 250 as the limit, until this one has signalled.
                this.chunkResources.UploadFence.Wait(250);
                this.transferredBytes += this.tile.Chunk.Cache.Upload(false, true);
                this.transferredBytes += this.uploader.Dispatch(
                        this.effect,
                        this.renderer.Device.CommandQueue,
                        this.indexGenerator,
                        this.tileSearch.Pool);
                this.chunkResources.UploadFence.Signal();
                this.gpuIndices = true;
                dispatchTimeStat.Record(this.statsTarget, this.uploader.ElapsedMs);
            }
            else
            {
                this.gpuIndices = false;
                dispatchTimeStat.Record(this.statsTarget, 0d);
            }

            this.cpuIndices = false;

            if(this.indexGenerator.Quality == Quality.Low && this.HasFlag(TerrainViewFlags.Wireframe))
            {
                this.cpuIndices = true;
            }

            if(this.indexGenerator.Quality == Quality.Low && this.highQuality && !this.tile.ActiveLayer.IsUnused)
            {
                this.cpuIndices = true;
            }

            if(this.indexGenerator.Quality == Quality.High || this.indexGenerator.Quality == Quality.Highest)
            {
                if(!this.useUploader)
                {
                    this.cpuIndices = true;
                }
            }

            if(this.cpuIndices)
            {
                // The previous index list is passed back in for reuse. Waiting on TerrainFence
                // keeps the overwrite behind the previous terrain draw. The write is clamped to
                // the buffer, so 25,000 indices into a 20,000-entry buffer writes 20,000.
                this.indexList = this.tileSearch.BuildIndices(this.indexGenerator, this.indexGenerator.Mode, this.indexList);
                this.chunkResources.TerrainFence.Wait(250);
                ((IGridBuffer)this.indexBuffer).WriteIndices(
                        0,
                        this.indexList.Items,
                        0,
                        MathUtil.Min(this.indexList.Count, this.indexBuffer.Capacity),
                        Anchor.Begin);
            }
            else if(!this.gpuIndices)
            {
                this.chunkResources.TerrainFence.Wait(250);

                if(this.indexGenerator.Write(this.indexBuffer, 0, Anchor.Begin))
                {
                    // Four bytes per index are counted, and only when Write reports that it wrote.
                    this.transferredBytes += this.indexGenerator.IndexCount * 4L;
                }
            }
        }
        else
        {
            dispatchTimeStat.Record(this.statsTarget, 0d);
        }

        // Runs every frame, dirty or not, so cache uploads keep flowing after the index data
        // settles.
        this.chunkResources.TerrainFence.Wait(250);
        this.transferredBytes += this.tile.Chunk.Cache.Upload(true, true);
    }

    /// <summary>
    /// Updates every object and, when attachments are shown and at least one is enabled, streams
    /// every attachment through the query. Animators and the attachment stream first wait on
    /// ObjectFence, so they leave alone data that the previous object draw may still use. The query
    /// is reset even when no attachment is enabled, which leaves it empty for the draw.
    /// </summary>
    private void UpdateObjects(bool objects, bool attachments)
    {
        if(objects)
        {
            for(int index = 0; index < this.tile.ObjectCount; ++index)
            {
                TerrainObject item = this.tile.GetObject(index);

                item.Update();

                if(item.AnimationCount != 0)
                {
                    ObjectAnimator animator;

                    if((animator = item.Animator) != null)
                    {
                        this.chunkResources.ObjectFence.Wait(250);
                        animator.Animate(item, this);
                    }
                }
            }
        }

        if(attachments)
        {
            bool enabled = false;

            for(int index = 0; index < this.tile.AttachmentCount; ++index)
            {
                if(this.tile.GetAttachment(index).IsEnabled)
                {
                    enabled = true;
                    break;
                }
            }

            this.attachmentQuery.Reset();

            if(enabled)
            {
                this.tile.Chunk.Attachments.Options = this.tile.Bounds.MathModel.Options;
                this.attachmentQuery.Stream = this.chunkResources.AttachmentStream;
                this.chunkResources.ObjectFence.Wait(250);
                // End runs in finally, so the stream is closed even if an attachment throws. Flush
                // is reached only when none did.
                this.chunkResources.AttachmentStream.Begin();

                try
                {
                    for(int index = 0; index < this.tile.AttachmentCount; ++index)
                    {
                        this.attachmentQuery.SetPlant((PlantSettings)this.tile.GetAttachment(index));
                        this.attachmentQuery.Apply(Orientation.Both);
                    }
                }
                finally
                {
                    this.chunkResources.AttachmentStream.End();
                }

                this.attachmentQuery.Flush();
            }
        }
    }

    /// <summary>
    /// Draws each shadow cascade that the renderer accepts: terrain with pass 5 from the light's
    /// view, then attachments within the cascade's range and objects in the shadow pass.
    /// renderer.End is called once per cascade whether or not TryDraw accepted it, and once more
    /// after the loop. Returns whether any attachment or object draw reported drawing, which Run
    /// uses to decide whether to signal ObjectFence.
    /// </summary>
    private bool DrawShadows(bool objects, bool attachments)
    {
        this.renderer.Draw(this.shadowCascades, this.technique.Material2);

        RenderSurfaceManager surfaces = this.renderer.Surfaces;
        IElementNode device = this.renderer.Device;
        IGridState state = device.State;
        int last = this.shadowCascades.Count - 1;
        bool drawn = false;

        for(int index = 0; index <= last; ++index)
        {
            ShadowCascade cascade = this.shadowCascades.GetCascade(index);

            if(this.renderer.TryDraw(cascade))
            {
                surfaces.ResetState();
                this.technique.Camera.LoadLightView(this.shadowCascades, index);
                this.effect.Begin();

                try
                {
                    this.effect.SetPass(5);
                    // The upload binding, whose index buffer comes from the uploader, is used only
                    // when the search runs on the GPU and that binding exists. DrawTerrain makes
                    // the same choice.
                    device.Bind(this.tileSearch.UseGpu && this.uploadBinding != null ? this.uploadBinding : this.binding, -1, 0);
                    state.Buffer = this.uploader == null ? null : this.uploader.PrimaryBuffer;
                    cascade.Output.WriteBatch(this.tileSearch, state, null, 0);
                    state.Buffer = null;
                    device.Bind(null, -1, 0);
                }
                finally
                {
                    this.effect.End();
                }

                if(objects | attachments)
                {
                    if(attachments)
                    {
                        drawn |= this.DrawAttachments(
                                (ICursor)cascade.Viewport,
                                this.shadowCascades.Frustum,
                                this.shadowCascades.Culling,
                                this.shadowCascades.RangeOf(index));
                    }

                    if(objects)
                    {
                        drawn |= this.DrawObjects(
                                (ICursor)cascade.Viewport,
                                this.cameraSettings,
                                ObjectDrawFlags.ShadowPass,
                                false,
                                false);
                    }
                }
            }

            this.renderer.End();
        }

        this.renderer.End();

        return drawn;
    }

    /// <summary>
    /// Draws terrain into the view rectangle layer by layer from the dominant layer up, each layer
    /// kind with its own pass. After each layer it draws the primitive batch for that layer index,
    /// and it ends with an optional wireframe pass. effect.End runs in finally, after which the
    /// buffer and binding are cleared.
    /// </summary>
    private void DrawTerrain(bool frozen, bool wireframe)
    {
        IElementNode device = this.renderer.Device;
        IGridState state = device.State;

        device.SetViewport(this.viewRect);
        device.SetScissor(this.viewRect);
        device.Bind(this.tileSearch.UseGpu && this.uploadBinding != null ? this.uploadBinding : this.binding, -1, 0);
        state.Buffer = this.uploader == null ? null : this.uploader.PrimaryBuffer;

        this.LoadCamera(this.technique.Camera, frozen);

        if((this.tile.Chunk.Flags & ExportFlags.VertexBlend) != 0)
        {
            this.technique.UpdateVertexBlend(this.cameraSettings, this.tile.Bounds);
        }
        else
        {
            // Without vertex-blend data in the chunk, the blend vector is set to (0, 0, -1, -1).
            this.technique.VertexBlend = new FloatVector4(0f, 0f, -1f, -1f);
        }

        this.effect.Begin();

        try
        {
            UnitMap activeRange;

            // For an enabled, masked active layer the range is its flipped tint. When that tint
            // has a slope, the range shrinks to a sliver one thousandth of the span above the
            // value at 0: inverting to 2 and 12 gives Between(2, 2.01). Every other case gets
            // Impossible.
            if(this.tile.ActiveLayer.IsEnabled && this.tile.ActiveLayer.HasMask)
            {
                activeRange = this.tile.ActiveLayer.Tint.Flip();

                if(activeRange.HasSlope)
                {
                    double low  = activeRange.Invert(0d);
                    double high = activeRange.Invert(1d);

                    activeRange = UnitMap.Between(low, low + (high - low) / 1000d);
                }
            }
            else
            {
                activeRange = UnitMap.Impossible;
            }

            // Each primitive is placed on the highest layer above the dominant one whose Opacity
            // is at most its Altitude, stopping at the first layer that fails. With dominant 1,
            // opacities 5 and 20 on layers 2 and 3 and an altitude of 10, the primitive goes on
            // layer 2.
            for(int index = 0; index < this.tile.Primitives.Count; ++index)
            {
                TerrainPrimitive primitive = this.tile.Primitives.ItemAt(index);

                primitive.Layer = this.tile.DominantLayerIndex;

                for(int layer = this.tile.DominantLayerIndex + 1; layer < this.tile.LayerCount; ++layer)
                {
                    if(!(this.tile.GetLayer(layer).Opacity <= primitive.Altitude))
                    {
                        break;
                    }

                    primitive.Layer = layer;
                }
            }

            this.technique.Terrain.DisplacementRange = new Vector2f(this.displacementMin, this.displacementMax);

            for(int index = this.tile.DominantLayerIndex; index < this.tile.LayerCount; ++index)
            {
                // A node is expected for every layer from the dominant one up, because
                // UpdateLayerNodes creates them during Start.
                DrawCommand node = this.layerNodes.Lookup(this.tile.GetLayer(index), null);

                if(node.layer.IsEnabled)
                {
                    UnitMap range = node.layer.Tint;

                    // A non-active layer whose tint is Impossible is drawn with the active layer's
                    // range instead.
                    if((object)node.layer != (object)this.tile.ActiveLayer && range.Equals(UnitMap.Impossible))
                    {
                        range = activeRange;
                    }

                    this.technique.Bounds = range;

                    LightingState environment = this.technique.Environment;
                    int shadows;

                    // A layer receives shadows only when shadows are on and it lacks NoShadows.
                    // This overrides the 1 that SetupLighting stored.
                    if(!this.shadowsEnabled || (node.layer.Flags & TerrainLayerFlags.NoShadows) != 0)
                    {
                        shadows = 0;
                    }
                    else
                    {
                        shadows = 1;
                    }

                    environment.ReceiveShadows = shadows;

                    switch(node.layer.Kind)
                    {
                        case TerrainLayerKind.Color:
                            if(node.colorLayer.Count > 0)
                            {
                                this.technique.HighlightColor = 0L;
                                this.effect.SetPass(0);
                                node.colorLayer.WriteBatch(this.tileSearch, state, null, 0);
                            }
                            break;

                        case TerrainLayerKind.Terrain:
                            if(node.edgeLayer.Count > 0)
                            {
                                this.technique.Terrain.GridLines = (this.layoutFlags & TerrainViewFlags.GridLines) == 0
                                        ? 0f
                                        : (float)node.layer.Mask.GridSpacing;
                                // Terrain batches run with state version 3 when high quality is
                                // on, and the version goes back to 0 straight after.
                                device.State.Version = this.highQuality ? 3 : 0;
                                node.edgeLayer.WriteBatch(this.tileSearch, device.State, this.surfaceBinding, (int)node.layer.Flags);
                                device.State.Version = 0;
                            }
                            break;

                        case TerrainLayerKind.Imagery:
                            if(node.imageryLayer.Count > 0)
                            {
                                this.technique.Highlight.Color = node.layer.Textures.HighlightColor;
                                this.effect.SetPass(6);
                                node.imageryLayer.WriteBatch(this.tileSearch, state, this.imageryBinding, (int)node.layer.Flags);
                            }
                            break;

                        case TerrainLayerKind.Overlay:
                            if(node.overlayLayer.Count > 0)
                            {
                                this.technique.HighlightColor = node.layer.Overlay.Color;
                                this.effect.SetPass(2);
                                node.overlayLayer.WriteBatch(this.tileSearch, state, null, 0);
                            }
                            break;
                    }
                }

                // The primitive batch is written after each layer with that layer's index,
                // matching the Layer values assigned to primitives above.
                if(this.primitiveBatch.Count > 0)
                {
                    this.decalsDirty = false;
                    this.primitiveBatch.WriteBatch(this.tileSearch, state, this.primitiveBinding, index);
                    this.technique.Decal.Texture = null;
                }
            }

            if(wireframe)
            {
                this.technique.Bounds = this.tile.ActiveLayer.IsEnabled && this.tile.ActiveLayer.HasMask
                        ? this.tile.ActiveLayer.Tint
                        : UnitMap.Everything;
                this.technique.Environment.Transform = MatrixCodec.ToAffine(this.tileGeometry.Transform);
                this.effect.SetPass(7);
                device.State.Version = this.highQuality ? 3 : 0;
                this.tileSearch.Wireframe().Draw(state);
                device.State.Version = 0;
            }
        }
        finally
        {
            this.effect.End();
        }

        state.Buffer = null;
        device.Bind(null, -1, 0);
    }

    /// <summary>
    /// Draws attachments and main-pass objects for the view camera, then closes the renderer pass,
    /// draws the background and deactivates. Attachments are limited to the distance limiter's
    /// distance only when DistanceLimit is set and that distance is non-zero; otherwise the range
    /// runs from 0 to double.MaxValue. Objects get shadows as shadowsEnabled says, and their
    /// secondary models are drawn too.
    /// </summary>
    private bool DrawScene(bool frozen, bool attachments, bool objects)
    {
        RenderSurfaceManager surfaces = this.renderer.Surfaces;

        this.LoadCamera(surfaces.CameraState, frozen);

        Interval range;

        if((this.layoutFlags & TerrainViewFlags.DistanceLimit) == 0 || this.distanceLimiter.Distance == 0d)
        {
            range = Interval.Create(0d, double.MaxValue);
        }
        else
        {
            range = Interval.Create(0d, this.distanceLimiter.Distance);
        }

        bool drawn = false;

        if(attachments)
        {
            drawn |= this.DrawAttachments((ICursor)this.viewState, this.viewCamera.Frustum, this.viewCamera.Culling, range);
        }

        if(objects)
        {
            drawn |= this.DrawObjects((ICursor)this.viewState, this.cameraSettings, ObjectDrawFlags.MainPass, this.shadowsEnabled, true);
        }

        this.renderer.End();
        this.DrawBackground();
        this.renderer.Deactivate();

        return drawn;
    }

    /// <summary>
    /// Draws up to three background layers inside one Prepare and End pair: a clear colour when it
    /// is non-zero, a tinted background image, and the environment map. Both the image and
    /// environment transforms are multiplied with the lighting transform read on entry, so the
    /// image transform does not carry into the environment pass.
    /// </summary>
    private void DrawBackground()
    {
        this.renderer.Prepare();

        AffineMatrix transform = this.backgroundRenderer.Technique.Lighting.Transform;

        if(this.skySettings.ClearColor != 0L)
        {
            this.backgroundRenderer.Technique.Color = this.skySettings.ClearColor;
            this.backgroundRenderer.Technique.Lighting.Texture = null;
            this.backgroundRenderer.Run();
        }

        if(this.skySettings.BackgroundImage != null)
        {
            this.backgroundRenderer.Technique.Color = this.skySettings.BackgroundImageTint;
            this.backgroundRenderer.Technique.Lighting.Transform = this.skySettings.BackgroundImageTransform.Multiply(transform);
            this.backgroundRenderer.Technique.Lighting.Texture
                = this.renderer.Resources.GetOrCreate(this.skySettings.BackgroundImage, null) as IRasterNode;
            this.backgroundRenderer.Start();
            this.backgroundRenderer.Run();
        }

        if(this.skySettings.ShowEnvironment)
        {
            this.backgroundRenderer.Technique.Color = this.skySettings.EnvironmentTint;
            this.backgroundRenderer.Technique.Lighting.Transform = this.skySettings.EnvironmentTransform.Multiply(transform);
            this.environmentMap.ApplyParameters(this.backgroundRenderer.Technique.Lighting);
            this.colorSettings.Apply(this.backgroundRenderer.Technique.Lighting);
            this.backgroundRenderer.Start();
            this.backgroundRenderer.Run();
        }

        this.renderer.End();
    }

    /// <summary>
    /// Submits the mesh at 1.5 zoom with two colours derived from one, then sets zoom back to 1.
    /// Their alphas come from the 16-bit alpha: 480 gives 30 for the first colour and 320 for the
    /// second, each paired with differently adjusted channels.
    /// </summary>
    private void DrawBounds(MarchingTetrahedra mesh, long color)
    {
        GeometryBatch geometry = this.renderer.Geometry;

        geometry.Zoom = 1.5f;
        geometry.SubmitMesh(
                mesh,
                PackedColor.SetAlphaBits(PackedColor.GetAlpha16(color) * 3 / 48, PackedColor.AdjustChannels(color, 650, -500)),
                PackedColor.SetAlphaBits(PackedColor.GetAlpha16(color) * 2 / 3, PackedColor.AdjustChannels(color, -950, -500)));
        geometry.Zoom = 1f;
    }

    /// <summary>
    /// Submits every object that is visible for the pass mask and pass. Check flags mark
    /// highlighted, unshaded and animated items. Shadows are suppressed when NoShadow is set alone,
    /// or when shadows are off and ForceShadow is not set alone, so both flags set with shadows off
    /// still suppresses them. With secondary set, an item's secondary model is also submitted,
    /// oriented by its attributes when it has any, with attributes cleared. Returns whether any
    /// item passed the visibility test.
    /// </summary>
    private bool DrawObjects(ICursor cursor, CameraSettings settings, ObjectDrawFlags pass, bool shadows, bool secondary)
    {
        TerrainObject[] items = this.tile.Objects.Items;
        int count = this.tile.Objects.Count;
        RenderSurfaceManager surfaces = this.renderer.Surfaces;

        surfaces.Cursor         = cursor;
        surfaces.CameraSettings = settings;
        surfaces.Limits         = Range.All;

        bool drawn = false;

        for(int index = 0; index < count; ++index)
        {
            TerrainObject item = items[index];

            if(item.IsVisible(this.passMask, pass))
            {
                ObjectDrawFlags flags = item.Flags;
                ObjectDrawFlags shadowMode = flags & (ObjectDrawFlags.ForceShadow | ObjectDrawFlags.NoShadow);
                CheckFlags check = CheckFlags.None;

                if((flags & ObjectDrawFlags.Highlighted) != 0)
                {
                    check |= CheckFlags.Highlight;
                }

                if(shadowMode == ObjectDrawFlags.NoShadow || !shadows && shadowMode != ObjectDrawFlags.ForceShadow)
                {
                    check |= CheckFlags.NoShadow;
                }

                if((flags & ObjectDrawFlags.Shaded) == 0)
                {
                    check |= CheckFlags.Unshaded;
                }

                if(item.AnimationCount > 0)
                {
                    check |= CheckFlags.Animated;
                }

                bool doubleSided = (flags & ObjectDrawFlags.DoubleSided) != 0;
                Affine3d transform = item.Transform;

                surfaces.SetTransform(transform);
                surfaces.CheckFlags = check;
                surfaces.Color      = item.Color;
                surfaces.Attributes = item.Attributes;
                surfaces.SetModel(item.Model, doubleSided);
                surfaces.Submit();

                if(secondary)
                {
                    IModelNode model = item.Secondary;

                    if(model != null)
                    {
                        if(item.Attributes != null)
                        {
                            transform = item.Attributes.GetOrientation(item.Model).Multiply(transform);
                        }

                        surfaces.SetTransform(transform);
                        surfaces.Attributes = null;
                        surfaces.SetModel(model, doubleSided);
                        surfaces.Submit();
                    }
                }

                drawn = true;
            }
        }

        return drawn;
    }

    /// <summary>
    /// Sets the sky elevation, shadow cascade range, light direction and both lighting states, then
    /// updates the cascades. With a positive shadowDistance, elevation is pi/2 minus acos of
    /// distance over falloff, capped at 1, so 500 over 1000 gives pi/6, about 0.52. Otherwise it is
    /// pi/2 minus atan of six decal radii over shadowScale. Globe mode always uses -1. A positive
    /// shadowRange overrides the light range.
    /// </summary>
    private void UpdateShadows()
    {
        double lightRange, cascadeRange;
        Matrix3 bounds;
        Vector3 direction;

        if(this.shadowDistance > 0d)
        {
            this.backgroundRenderer.Technique.Lighting.Elevation = this.skySettings.Mode == ResultMode.Globe
                    ? -1f
                    : (float)(1.5707963267948966 - MathUtil.Acos(MathUtil.Min(1d, this.shadowDistance / this.shadowFalloff)));
            // Cascades span half the frustum extent at shadowDistance, while the light covers the
            // whole extent.
            cascadeRange = GeometryUtil.ComputeExtent(this.viewCamera.Frustum, this.shadowDistance) / 2d;
            lightRange   = cascadeRange * 2d;
        }
        else
        {
            Bounds3 decals = this.tile.Decals.Bounds;

            this.backgroundRenderer.Technique.Lighting.Elevation = this.skySettings.Mode == ResultMode.Globe
                    ? -1f
                    : (float)(1.5707963267948966 - MathUtil.Atan(decals.Radius * 6d / this.shadowScale));
            cascadeRange = decals.Radius / 2d;
            lightRange   = decals.Radius * 2d;
        }

        if(this.shadowRange > 0d)
        {
            lightRange = this.shadowRange;
        }

        direction = this.GetViewDirection(out bounds);

        this.backgroundRenderer.Technique.Lighting.Transform = MatrixCodec.ToAffine(bounds);
        this.backgroundRenderer.Technique.Camera.ViewportExtent = MatrixCodec.FromBounds(this.skyViewport.SecondaryBounds);

        this.layerFilter.LightDirection    = direction;
        this.shadowCascades.LightDirection = direction;
        this.shadowCascades.Range          = Interval.Create(this.shadowNear, cascadeRange);

        this.SetupLighting(
                this.technique.Environment,
                (float)lightRange,
                this.backgroundRenderer.Technique.Lighting.Transform,
                this.backgroundRenderer.Technique.Lighting.Elevation);
        this.SetupLighting(
                this.renderer.Surfaces.Lighting,
                (float)lightRange,
                this.backgroundRenderer.Technique.Lighting.Transform,
                this.backgroundRenderer.Technique.Lighting.Elevation);

        // Cascades update when shadows are enabled and the renderer supports them, or whenever
        // shadow bounds are shown. The shadow visitor is passed only when objects or attachments
        // may be drawn.
        if(this.shadowsEnabled && (this.renderer.Features & BlendMode3.Shadows) != 0
                || (this.layoutFlags & TerrainViewFlags.ShadowBounds) != 0)
        {
            VisitorAction visitor;

            if((this.layoutFlags & (TerrainViewFlags.Objects | TerrainViewFlags.Attachments)) != 0)
            {
                visitor = this.shadowVisitor;
            }
            else
            {
                visitor = null;
            }

            this.shadowCascades.Update(visitor, !this.shadowsEnabled);
        }
    }

    /// <summary>
    /// Keeps one draw command per layer from the dominant index up and finishes the nodes of layers
    /// below it. Every existing node is marked unused; each current layer's node is then found or
    /// created and started, and nodes still unused afterwards are removed. New nodes are not in the
    /// snapshot taken first, so the same call cannot remove them. Any addition or removal clears
    /// the cached PatchNodes array.
    /// </summary>
    private void UpdateLayerNodes(int dominant)
    {
        DrawCommand[] nodes;
        bool changed;

        for(int index = 0; index < dominant; ++index)
        {
            DrawCommand node = this.layerNodes.Lookup(this.tile.GetLayer(index), null);

            if(node != null)
            {
                node.Finish();
            }
        }

        nodes = this.PatchNodes;

        foreach(DrawCommand node in nodes)
        {
            node.isUsed = false;
        }

        changed = false;

        for(int index = dominant; index < this.tile.LayerCount; ++index)
        {
            TerrainLayer2 layer = this.tile.GetLayer(index);
            DrawCommand node;

            if((node = this.layerNodes.Lookup(layer, null)) == null)
            {
                this.layerNodes.Put(layer, node = new DrawCommand(this, layer));
                changed = true;
            }

            if(layer.Kind == TerrainLayerKind.Imagery)
            {
                // Imagery layers bind three textures, one to each of the node's three selectors.
                for(int texture = 0; texture < 3; ++texture)
                {
                    this.chunkResources.Bind(layer.Textures.Get(texture), node.selectors[texture]);
                }
            }
            else if(layer.Kind == TerrainLayerKind.Terrain)
            {
                // Edge vertices carry three components at Low level and four at any other level.
                node.edgeLayer.VertexSize = this.effect.Level == Edge2.Low ? 3 : 4;
            }

            node.Start();

            if(layer.Kind == TerrainLayerKind.Terrain && node.edgeLayer.Count != 0)
            {
                this.tileGeometry.Bind(this.technique.Terrain);
            }
        }

        foreach(DrawCommand node in nodes)
        {
            if(!node.isUsed)
            {
                this.layerNodes.Remove(node.layer, null);
                changed = true;
            }
        }

        if(changed)
        {
            this.layerNodeArray = null;
        }

        if((this.layoutFlags & TerrainViewFlags.Primitives) != 0)
        {
            // The PassMask setter sets primitiveStamp one below the change stamp, which forces
            // this rebuild.
            if(this.primitiveStamp != this.tile.ChangeStamp)
            {
                this.primitiveStamp = this.tile.ChangeStamp;
                this.primitiveBatch.Clear();

                for(int index = 0; index < this.tile.Primitives.Count; ++index)
                {
                    TerrainPrimitive primitive = this.tile.Primitives.ItemAt(index);

                    this.primitiveBatch.Add((IColumnSpec)primitive);
                }
            }

            for(int index = 0; index < this.tile.Primitives.Count; ++index)
            {
                TerrainPrimitive primitive = this.tile.Primitives.ItemAt(index);

                primitive.IsActive = (primitive.PassMask & this.passMask) != 0L;
            }

            this.primitiveBatch.Flush();

            return;
        }

        this.primitiveBatch.Reset();
    }

    /// <summary>
    /// When shadows are enabled, adds a view for each cascade whose IsValid is false, then adds the
    /// frustum filter. It marks indices dirty when the search is not current for the generator, so
    /// the next PrepareIndices rewrites them.
    /// </summary>
    private void UpdateSearch()
    {
        if(this.shadowsEnabled)
        {
            for(int index = 0; index < this.shadowCascades.Count; ++index)
            {
                ShadowCascade cascade = this.shadowCascades.GetCascade(index);

                if(!cascade.IsValid)
                {
                    this.tileSearch.Result.AddView(cascade.Camera);
                }
            }
        }

        this.tileSearch.Result.AddFilter(this.frustumCuller);

        if(!this.tileSearch.IsCurrent(this.indexGenerator))
        {
            this.tileSearch.Update(this.indexGenerator);
            this.indicesDirty = true;
        }
    }

    /// <summary>
    /// Camera state is loaded before viewport state, with the frozen flag passed through.
    /// </summary>
    private void LoadCamera(CameraState state, bool frozen)
    {
        state.LoadCameraState(this.camera, frozen);
        state.LoadViewState(this.skyViewport, true);
    }

    /// <summary>
    /// Stores the range, transform and elevation, the environment parameters when a map exists, and
    /// the colour settings. ReceiveShadows is always set to 1 here.
    /// </summary>
    private void SetupLighting(LightingState lighting, float range, AffineMatrix transform, float elevation)
    {
        lighting.Range = range;

        if(this.environmentMap != null)
        {
            this.environmentMap.ApplyParameters(lighting);
        }

        lighting.ReceiveShadows = 1;
        lighting.Transform      = transform;
        lighting.Elevation      = elevation;

        this.colorSettings.Apply(lighting);
    }

    /// <summary>
    /// Points the terrain material's colour and normal slots at the active mask's entries and,
    /// above Low level, builds displacement maps. Loaded is set when any of the first 64 colour or
    /// normal slots reports non-zero flags. Only then are the combined textures rebuilt, from the
    /// span of indices holding albedo and the span holding normals, with DisplacementMode taking
    /// each span's first index, or 0 when empty. Otherwise the previous displacement textures are
    /// kept. Maps come from the resource cache with mid-gray as fallback.
    /// </summary>
    private void UpdateDisplacement()
    {
        TerrainMaterial material = this.technique.Terrain;
        ExportEntry[] entries = this.tile.ActiveLayer.Mask.Entries;
        bool loaded;

        for(int index = 0; index < entries.Length; ++index)
        {
            ExportEntry entry = entries[index];

            this.SetTexture(material.ColorTextures.Get(index), entry, true);
            this.SetTexture(material.NormalTextures.Get(index), entry, false);
        }

        if(this.effect.Level == Edge2.Low)
        {
            return;
        }

        material.HeightBlend = this.tile.ActiveLayer.Mask.HeightBlend;

        loaded = false;

        for(int index = 0; index < 64; ++index)
        {
            if(material.ColorTextures.Get(index).GetFlags() != 0L)
            {
                loaded = true;
            }

            if(material.NormalTextures.Get(index).GetFlags() != 0L)
            {
                loaded = true;
            }
        }

        if(loaded)
        {
            Point albedo = Point.Empty;
            Point normal = Point.Empty;
            IScopeNode[] sources;

            for(int index = 0; index < entries.Length; ++index)
            {
                ExportEntry entry = entries[index];

                if(entry != null)
                {
                    albedo = albedo.Include(index);

                    if(entry.Normal != null)
                    {
                        normal = normal.Include(index);
                    }
                }
            }

            material.DisplacementMode = new Size2(
                    albedo.IsEmpty ? 0 : albedo.Min,
                    normal.IsEmpty ? 0 : normal.Min);

            if(albedo.IsEmpty)
            {
                this.displacementTexture = null;
            }
            else
            {
                sources = new IScopeNode[albedo.Length];

                for(int index = 0; index < sources.Length; ++index)
                {
                    sources[index] = entries[albedo.Min + index].Albedo.Source;
                }

                this.displacementTexture = TextureSource.Combine(sources);
            }

            if(normal.IsEmpty)
            {
                this.displacementNormalTexture = null;
            }
            else
            {
                sources = new IScopeNode[normal.Length];

                for(int index = 0; index < sources.Length; ++index)
                {
                    TextureReference reference;

                    // An entry without a normal leaves a null source in the combined list.
                    if((reference = entries[normal.Min + index].Normal) != null)
                    {
                        sources[index] = reference.Source;
                    }
                }

                this.displacementNormalTexture = TextureSource.Combine(sources);
            }
        }

        material.DisplacementMap = this.displacementTexture == null
                ? null
                : (IGridSlice)this.renderer.Resources.GetOrCreate(this.displacementTexture, TextureSource.MidGray);
        material.DisplacementNormalMap = this.displacementNormalTexture == null
                ? null
                : (IGridSlice)this.renderer.Resources.GetOrCreate(this.displacementNormalTexture, TextureSource.MidGray);
    }

    /// <summary>
    /// A null entry clears both maps. Otherwise the albedo or normal reference and its scale are
    /// set, together with the active mask's sharpness.
    /// </summary>
    private void SetTexture(TerrainMaterialTexture texture, ExportEntry entry, bool albedo)
    {
        if(entry == null)
        {
            texture.AlbedoMap = null;
            texture.NormalMap = null;

            return;
        }

        texture.SetTexture(
                entry,
                albedo ? entry.Albedo : entry.Normal,
                albedo ? entry.AlbedoScale : entry.NormalScale,
                this.renderer.Resources,
                this.tile.ActiveLayer.Mask.Sharpness);
    }
}
#endregion
