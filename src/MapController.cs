/*
 * Session that owns a priority-ordered list of scene nodes together with the terrain tile,
 * behaviors, clock and caches they work against. Load inserts a node by priority, attaches it and
 * gives each behavior whose mask matches a layer for it; Save undoes this, but while layerLock is
 * held it only queues the node. Contains is the update step: it drains that queue, updates nodes
 * under layerLock, then drains again so removals requested during the pass finish before it
 * returns. Terrain registration is forwarded to drawSession, and ReleaseResources tears nodes down
 * last to first before disposing the owned caches.
 */
using System;

internal sealed partial class MapController : DisposableBase, IDocumentSession, IDocumentStore, Disposable, IDisposableResource, System.IDisposable, IDrawSession, ICanvasProvider, ISampler, IHitTest
{
    public ResourceTracker PageRegistry
    {
        get
        {
            return pageRegistry;
        }
    }

    public DatasetFileCache Surface
    {
        get
        {
            return surface;
        }
    }

    public IReadOnlyArray<ISceneNode> Layers
    {
        get
        {
            return layers;
        }
    }

    public GeocentricTransform Compositor
    {
        get
        {
            return scene.Physics;
        }
    }

    public RenderBatch Overlay
    {
        get
        {
            return overlay;
        }
    }

    public TerrainTile Scene
    {
        get
        {
            return scene;
        }
    }

    public VerticalRange Camera
    {
        get
        {
            return scene.Bounds.Layout.Range;
        }
    }

    public IMathModel Projection
    {
        get
        {
            return scene.Bounds.Model;
        }
    }

    public ILayerCanvas Viewport
    {
        get
        {
            return scene.Bounds.Layout;
        }
    }

    public IPointEvaluator Input
    {
        get
        {
            return input;
        }
    }

    public RenderBatch Renderer
    {
        get
        {
            return scene.Chunk.Batch;
        }
    }

    public IReadOnlyList<MapBehavior> Behaviors
    {
        get
        {
            return behaviors;
        }
    }

    public ICalculator Clock
    {
        get
        {
            return clock;
        }
    }

    public long ElapsedTicks
    {
        get
        {
            return clock.Ticks;
        }

        set
        {
            clock.Ticks = value;
        }
    }

    /// <summary>
    /// Both lookups return -1 for a missing name. IndexOfName reads indexByName and FindName reads
    /// indexByKey.
    /// </summary>
    public int IndexOfName(string name)
    {
        return ((IPairCollection<string, int>)indexByName).GetValueOrDefault(name, -1);
    }

    public int FindName(string name)
    {
        return ((IPairCollection<string, int>)indexByKey).GetValueOrDefault(name, -1);
    }

    /// <summary>
    /// Begin commits the surface cache and End finishes the overlay; each step is skipped when that
    /// member is null.
    /// </summary>
    public void Begin()
    {
        if (surface != null)
        {
            surface.Commit();
        }
    }

    public void End()
    {
        if (overlay != null)
        {
            overlay.Finish();
        }
    }

    public void Flush()
    {
        scene.Chunk.Flush();
    }

    public double Measure(Vector3 point)
    {
        return scene.Heightmap.Query(point);
    }

    /// <summary>
    /// The loop moves queued entries to the back one at a time. If the node is found in the queue,
    /// it is not re-enqueued: it is disposed and not loaded, and the entries checked before it stay
    /// behind the rest.
    /// </summary>
    public void Load(ISceneNode node)
    {
        for (int remaining = pendingSaves.Length; remaining > 0; remaining--)
        {
            ISceneNode pending = pendingSaves.Dequeue();
            if ((object)pending == (object)node)
            {
                node.Dispose();
                return;
            }

            pendingSaves.Enqueue(pending);
        }

        // A node already present is disposed instead of being inserted twice.
        if (layers.Contains(node))
        {
            node.Dispose();
            return;
        }

        layers.Insert(FindInsertIndex(node, (IReadOnlyList<ISceneNode>)layers), node);
        node.Attach(this);
        behaviorLock.Enter();
        try
        {
            // Only behaviors whose Mask shares a bit with node.Ticks are asked, and a null layer
            // from Create adds nothing.
            for (int i = 0; i < behaviors.Length; i++)
            {
                MapBehavior behavior = behaviors.GetAt(i);
                if ((behavior.Mask & node.Ticks) != 0L)
                {
                    ISceneLayer layer;
                    if ((layer = node.Create(behavior)) != null)
                    {
                        behavior.AddLayer(layer, false);
                    }
                }
            }
        }
        finally
        {
            behaviorLock.Exit();
        }
    }

    /// <summary>
    /// While layerLock is held, as during Contains or ReleaseResources, removal is deferred to
    /// pendingSaves and replayed later by ProcessPendingSaves.
    /// </summary>
    public void Save(ISceneNode node)
    {
        if (layerLock.IsHeld)
        {
            pendingSaves.Add(node);
            return;
        }

        if (!layers.Remove(node))
        {
            return;
        }

        ISceneNode removed = node;
        behaviorLock.Enter();
        try
        {
            // Here behavior.Create(node) supplies the layer to remove, and it is asked of every
            // behavior regardless of mask.
            for (int i = 0; i < behaviors.Length; i++)
            {
                MapBehavior behavior = behaviors.GetAt(i);
                ISceneLayer layer;
                if ((layer = behavior.Create(node)) != null)
                {
                    behavior.Remove(layer);
                }
            }
        }
        finally
        {
            behaviorLock.Exit();
        }

        // Reset runs before Dispose, once the node is out of layers and out of every behavior.
        removed.Reset();
        removed.Dispose();
    }

    public void Draw(IComparableKey key)
    {
        if (key == null)
        {
            return;
        }

        for (int i = 0; i < behaviors.Length; i++)
        {
            behaviors.GetAt(i).Draw(key);
        }
    }

    [HotPath]
    public double Distance(Vector3 from, Vector3 to)
    {
        IMathModel model = scene.Bounds.Model;
        Vector3 projected;
        MathModelExtensions.ProjectPoint(model, from, out projected);
        Matrix3 rotation = MathModelExtensions.Frame(model, projected).Inverse;
        Vector3 direction = rotation.Transform(to).Normalize();
        double east = model.Axis == Axis.ZUp ? direction.X : -direction.X;
        double north = direction.Z;
        return LatLon.NormalizeBearing(GeorefUtil.AngleDifference(east, north), true);
    }

    public double Angle(Vector3 point, Vector3 direction)
    {
        Vector3 projected;
        if (!clock.TryProject(point, out projected))
        {
            return 0d;
        }

        // The factor 57.29577951308232 converts radians to degrees. If the dot product of
        // -direction and projected is 0, acos gives 90 degrees and the result is 0; if it is 1,
        // the result is -90. A point the clock cannot project gives 0.
        return MathUtil.Clamp(MathUtil.Acos(-direction.Normalize().Dot(projected)) * 57.29577951308232 - 90d, -90d, 90d);
    }

    public ISurfaceCanvas Acquire(FilePath path, bool writable = true)
    {
        // The callback ignores its handle and always supplies this controller's surface cache.
        return BaseLayer.Shared.OpenCanvas(path, writable, new ContextCallback(this.GetSurface));
    }

    public IQueryBuilder Resolve(IChangeListener listener)
    {
        return new SceneQuery((IDocumentSession)this, (ISceneGraphNode)null, listener);
    }

    public double HitDistance(Vector3 point, double maxDistance = 1.7976931348623157e+308, long mask = -1L)
    {
        // A ground result of 0 leaves maxDistance as given; otherwise the smaller of the two is
        // kept. Enabled layers then refine the value in order, each receiving the previous result.
        double groundDistance = scene.Heightmap.Query(point);
        if (groundDistance != 0d)
        {
            maxDistance = MathUtil.Min(maxDistance, groundDistance);
        }

        ISceneNode[] items = layers.Items;
        for (int count = layers.Count, i = 0; i < count; i++)
        {
            ISceneNode node;
            if ((node = items[i]).IsEnabled)
            {
                maxDistance = ((ISceneItem)node).HitDistance(mask, point, maxDistance);
            }
        }

        return maxDistance;
    }

    public void RegisterDelegate(TerrainPrimitive primitive)
    {
        drawSession.RegisterDelegate(primitive);
    }

    public void UnregisterDelegate(TerrainPrimitive primitive)
    {
        drawSession.UnregisterDelegate(primitive);
    }

    public void RegisterTarget(TerrainObject target)
    {
        drawSession.RegisterTarget(target);
    }

    public void UnregisterTarget(TerrainObject target)
    {
        drawSession.UnregisterTarget(target);
    }

    public void NotifyChanged()
    {
        drawSession.NotifyChanged();
    }

    [HotPath]
    public Affine3d GetFrame(GeoPosition position, Vector3 orientation)
    {
        // The origin comes from the geocentric transform and the base rotation from the model's
        // frame at the solved coordinates. The Euler rotation is multiplied on top, with the Y-up
        // flag taken from the model axis.
        Vector3 origin = Compositor.ToGeocentric(position);
        IMathModel model = scene.Bounds.Model;
        Matrix3 rotation = MathModelExtensions.Frame(model, model.Solve(position.Coordinates));
        rotation = rotation.Multiply(RotationUtil.FromEuler(orientation, model.Axis == Axis.YUp));
        return new Affine3d(origin, rotation);
    }

    public Affine3d Project(LatLon location, IPlacement placement, double height = 0d, bool clampToGround = true)
    {
        GeocentricTransform transform = Compositor;
        // clampToGround selects the corner passed to ToGeocentric and is also handed to the
        // placement, which computes the orientation from the frame before the Euler rotation is
        // applied.
        Vector3 origin = transform.ToGeocentric(location, 0d, clampToGround ? Corner.BottomLeft : Corner.BottomRight);
        IMathModel model = scene.Bounds.Model;
        Matrix3 rotation = MathModelExtensions.Frame(model, model.Solve(location));
        Vector3 orientation = placement.ComputeOrientation(transform, new Affine3d(origin, rotation), height, clampToGround);
        return new Affine3d(origin, rotation.Multiply(RotationUtil.FromEuler(orientation, model.Axis == Axis.YUp)));
    }

    /// <summary>
    /// Once updateCount reaches updateLimit and at least one behavior exists, the call returns
    /// false without advancing elapsedTime or touching any node.
    /// </summary>
    public bool Contains(float delta)
    {
        if (updateCount >= updateLimit && behaviors.Length != 0)
        {
            return false;
        }

        elapsedTime += delta;
        bool changed = false;
        // The queue is drained before locking, so queued removals are not iterated. It is drained
        // again after unlocking, so any Save made during the pass completes before the call
        // returns.
        this.ProcessPendingSaves();
        layerLock.Enter();
        try
        {
            ISceneNode[] items = layers.Items;
            for (int count = layers.Count, i = 0; i < count; i++)
            {
                ISceneNode node = items[i];
                // Every node is flushed, but only enabled nodes with the Updatable flag in
                // Registry are updated, and changed ORs their results.
                node.Flush();
                if ((node.Registry & RenderFlags3.Updatable) != 0 && node.IsEnabled)
                {
                    changed |= node.Contains(delta);
                }
            }
        }
        finally
        {
            layerLock.Exit();
        }

        this.ProcessPendingSaves();
        return wasChanged = changed;
    }

    protected override void ReleaseResources()
    {
        if (layers != null)
        {
            int count = layers.Count;
            // Holding layerLock makes any Save on this controller during the reset queue into
            // pendingSaves instead of changing layers mid-loop; that queue is then dropped.
            layerLock.Enter();
            try
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    ISceneNode node = layers.GetAt(i);
                    node.Reset();
                    node.Dispose();
                }
            }
            finally
            {
                layerLock.Exit();
            }

            layers = null;
        }

        if (scene != null)
        {
            scene.Dispose();
            scene = null;
        }

        if (renderCache != null)
        {
            renderCache.Dispose();
            renderCache = null;
        }

        if (pageRegistry != null)
        {
            pageRegistry.Dispose();
            pageRegistry = null;
        }

        if (overlay != null)
        {
            overlay.Dispose();
            overlay = null;
        }

        if (surface != null)
        {
            surface.Dispose();
            surface = null;
        }

        indexByKey = null;
        clock = null;
        layerLock = null;
        pendingSaves = null;
        behaviors = null;
        behaviorLock = null;
        indexByName = null;
        drawSession = null;
        input = null;
        base.ReleaseResources();
    }

    [HotPath]
    private static int FindInsertIndex(ISceneNode node, IReadOnlyList<ISceneNode> list)
    {
        int count;
        if ((count = list.Length) == 0)
        {
            return 0;
        }

        int priority;
        if ((priority = node.Priority) < list.GetAt(count - 1).Priority)
        {
            for (int i = 0; i < list.Length; i++)
            {
                if (priority < list.GetAt(i).Priority)
                {
                    return i;
                }
            }
        }

        return count;
    }

    private void ProcessPendingSaves()
    {
        while (pendingSaves.Length > 0)
        {
            Save(pendingSaves.Dequeue());
        }
    }

    /// <summary>
    /// Removes the behavior only from behaviors; layers already created for it are not removed
    /// here.
    /// </summary>
    internal void RemoveBehavior(MapBehavior behavior)
    {
        behaviors.Remove(behavior);
    }

    private DatasetFileCache GetSurface(FileHandle handle)
    {
        return surface;
    }
}
