/*
 * Rasterizes a list of vector shapes into pages of a shared BlockCache, registered under
 * Store_Index, and serves samples, tile draws and coverage queries from those pages. LoadPage
 * fills a page by routing each shape that reaches it on that face, and drops the page if nothing
 * was covered. Store and Touch change the shape list under the cache lock, clear the sorted
 * snapshot that Shape_Infos_Init rebuilds on demand, and evict overlapping pages. Once the lock is
 * released they request those regions again. Reads take the same lock and treat a missing page as
 * empty.
 */
using System;

internal sealed class ShapeHeightmap : BaseLayer, IShapeSource, ILayerCanvas, IRenderLayer, Disposable, IDisposableResource, IDisposable, ISourced, ILayerInfo, FlushTarget, IFactory, ICanvasOps, IOptioned, IAcquirable<ILayerCanvas>, IItemCache<Shape>, IBitWriter
{
	public override ConfigValue ToConfig()
	{
		ConfigValue info = HeightmapFactory.Serializer.Get().MapShapesOp.Describe().NewInstance();

		if (Topology == SwitchState.On)
		{
			info.SetLong("size", Size);
		}
		else
		{
			info.SetLong("width", Width).SetLong("height", Height);
		}

		info.SetChild("layers", LayerSet.Configurator.ToValue(Layers_Base_Base)).SetConfigured("georef", ZoomLevelExtensions.GetFullResolutionView(this)).SetNumber("accuracy", Shape_Accuracy_Base)
			.SetChild("shapes", Shape.Type.ToValueArray(Shape_Infos_Init().First));

		// A vertical range is written only when the layers include elevation or displacement.
		if ((Flags & (BufferOptions.Elevation | BufferOptions.Displacement)) != 0)
		{
			info.SetChild("range", VerticalRange.Descriptor.ToValue(Range));
		}

		return info.Resolve(this);
	}

	public override Raster Georeference => Spatial_Base_Base;

	public override BufferOptions Flags => Layers_Base_Base;

	public override VerticalRange Range => Height_Range_Base;

	private static int Shape_Sort(Shape a, Shape b) => ArrayUtil.Compare(a.Layer, b.Layer);

	/// <summary>
	/// Shared page cache. buffers holds one region per page slot, and every access to it in this
	/// class takes the cache lock.
	/// </summary>
	[Borrowed]
	private BlockCache Height_Infos;

	private readonly BufferOptions Layers_Base_Base;

	private Raster Spatial_Base_Base;

	private readonly double World_Scale;

	private double Shape_Accuracy_Base;

	/// <summary>
	/// Shape_Infos is the authoritative list. Shapes_Arr and Shape_Bounds_Infos_Arr are a sorted
	/// snapshot of it with matching transform tables, and each change to the list sets them to
	/// null.
	/// </summary>
	private ArrayList<Shape> Shape_Infos;

	private Shape[] Shapes_Arr;

	private TransformTable[] Shape_Bounds_Infos_Arr;

	private readonly int Store_Index;

	private SimplePool<LodPartList> Height_Cache_Array_Indices_Pool;

	private readonly VerticalRange Height_Range_Base;

	private CandidateSearch<CubemapRect> Hzmps_Shapes_Active_Map;

	public double Weight
	{
		get
		{
			return Shape_Accuracy_Base;
		}
		set
		{
			Shape_Accuracy_Base = value;
		}
	}

	public IReadOnlyList<Shape> Items => Shape_Infos;

	public void DetachPage(int index, bool value)
	{
	}

	public void LoadPage(int index, int access_index, long tile_id, int age)
	{
		// The tile id carries the face in its level part, and the rest decodes to the tile's
		// extent within LimitX by LimitY.
		Orientation face = LodCodec.LevelOf(tile_id);

		LodTile tile_bounds_on_lod = LodCodec.DecodeTile(LodCodec.StripLevel(tile_id), LimitX, LimitY);

		HeightmapRegion height_Load_Info;

		// A page buffer is allocated once at full 256x256 size and reused through a subregion
		// sized to the tile. It is cleared on every load, since a reused buffer still holds the
		// tile it had before.
		if ((height_Load_Info = Height_Infos.buffers[index]) == null)
		{
			Height_Infos.buffers[index] = height_Load_Info = HeightmapRegion.Create(256, 256, Flags, false);
		}

		height_Load_Info.ResetLayers(true, height_Load_Info.Width, height_Load_Info.Height, BufferOptions.Elevation | BufferOptions.Texture | BufferOptions.Color | BufferOptions.Displacement | BufferOptions.Coverage, 0, 0, 1);

		Rect2d bounds_2d = Rect2d.FromCorners(tile_bounds_on_lod.ColumnAt(0), tile_bounds_on_lod.RowAt(0), tile_bounds_on_lod.ColumnAt(tile_bounds_on_lod.Extent - 1), tile_bounds_on_lod.RowAt(tile_bounds_on_lod.Depth - 1));

		height_Load_Info = height_Load_Info.Subregion(0, 0, tile_bounds_on_lod.Extent, tile_bounds_on_lod.Depth);

		Pair<Shape[], TransformTable[]> sorted = Shape_Infos_Init();

		HeightmapRegion scratch = height_Load_Info;

		// Shapes are visited from the last sorted entry to the first. A shape is skipped if it has
		// no transform table, has no transform for this face, or is a per-face shape with no
		// version for this face.
		int shapeIndex = sorted.First.Length;

		while ((shapeIndex = shapeIndex - 1) >= 0)
		{
			TransformTable table;

			if ((table = sorted.Second[shapeIndex]) != null)
			{
				ViewTransform transform;

				if ((transform = table.Lookup(face)) != null)
				{
					Shape shape_Info_Base = sorted.First[shapeIndex];

					IVectorShape vector_Shape = shape_Info_Base.VectorShape;

					if (vector_Shape.Mode != Alignment.PerFace || (vector_Shape = vector_Shape.WithMode(face)) != null)
					{
						Rect2d other = transform.TransformRect(bounds_2d);

						double scale = transform.ScaleValue(World_Scale, false);

						// The falloff, divided by the transform's scale, is passed negated to
						// Measure. A shape is routed only if Measure does not return -1, and it
						// counts only if TryRoute succeeds.
						if (vector_Shape.Measure(other, -shape_Info_Base.Falloff / scale, transform.Simplify()) != -1 && shape_Info_Base.Tiles.TryRoute(scratch, other, scale, Visibility.Visible, face, transform.Simplify()))
						{
							scratch.ApplyTransform(0, 0, scratch.Width, scratch.Height, transform.Matrix);

							// The first successful shape writes straight into the page region. A
							// separate scratch region with the same size and layers then takes
							// each later shape, has its transform applied, and is copied into the
							// page.
							if (scratch == height_Load_Info)
							{
								scratch = HeightmapRegion.Create(height_Load_Info.Width, height_Load_Info.Height, height_Load_Info.Layers, false);
							}
							else
							{
								height_Load_Info.CopyFrom(scratch, 0, 0, 0, 0, height_Load_Info.Width, height_Load_Info.Height, height_Load_Info.Layers, false);
							}
						}
					}
				}
			}
		}

		if (scratch != height_Load_Info)
		{
			scratch.Recycle();
		}

		// A page with no coverage is recycled and its slot set to null. SampleCell then returns
		// Sample.Empty for it, and DrawTileInto resets that area.
		if (height_Load_Info.MeasureCoverage(0, 0, -1, -1, 1, false) == MirrorMode.None)
		{
			Height_Infos.buffers[index].Recycle();
			Height_Infos.buffers[index] = null;
		}
	}

	public bool CanReleasePage(int index, bool evict)
	{
		if (evict)
		{
			return true;
		}

		HeightmapRegion height_Load_Info;

		if ((height_Load_Info = Height_Infos.buffers[index]) == null)
		{
			return false;
		}

		// An eviction request is always granted and an empty slot is never released. A held page
		// is releasable only if it is the full 256 by 256 buffer with the current layers.
		return height_Load_Info.Width == 256 && height_Load_Info.Height == 256 && height_Load_Info.Layers == Flags;
	}

	public void StorePage(int index_initial, int index_final, long tile_id, bool success)
	{
	}

	public Shape Store(Shape item, bool replace = false)
	{
		Height_Infos.EnterLock();

		Shape shape_Info_Base;

		CubemapRect[] array;

		try
		{
			if (Shape_Infos.Contains(item))
			{
				return item;
			}

			if ((shape_Info_Base = Evict(item, replace)) == null)
			{
				return null;
			}

			Shape_Infos.Add(shape_Info_Base);

			Shapes_Arr = null;

			Shape_Bounds_Infos_Arr = null;

			// Bounds are taken after the shape is added and the snapshot cleared, so
			// Bounds_Of_Shapes rebuilds the sorted arrays with the new shape in them. Overlapping
			// pages are evicted while the lock is still held.
			Bounds_Of_Shapes_Evict(array = Bounds_Of_Shapes(shape_Info_Base));
		}
		finally
		{
			Height_Infos.ExitLock();
		}

		// Regions are requested again only after the lock is released. A null array, which comes
		// from a shape without a transform table, requests nothing.
		Bounds_Of_Shapes_Loaded(array);

		return shape_Info_Base;
	}

	/// <summary>
	/// Prepares a shape for storage. With force set it is rescaled for cubemaps, or reprojected into
	/// the grid's coordinate system. The falloff is scaled by the unit ratio, so a falloff of 10
	/// with feet-to-meters (0.3048/1) becomes 3.048.
	/// </summary>
	public Shape Evict(Shape item, bool force = false)
	{
		Shape shape_Info_Base = item;

		if (force)
		{
			if (IsCubemap)
			{
				shape_Info_Base = item.CreateScaled(Shape_Accuracy_Base);
			}
			else
			{
				double unitRatio = item.VectorShape.Anchor.PrimaryUnit.Factor / Spatial_Base_Base.CoordSystem.PrimaryUnit.Factor;

				shape_Info_Base = item.CreateAt(Spatial_Base_Base.CoordSystem, Shape_Accuracy_Base).WithFalloff(item.Falloff * unitRatio);
			}
		}

		// Even without force, the vector shape is normalized and the result is rebuilt through
		// CreateFrom.
		return shape_Info_Base.CreateFrom(shape_Info_Base.VectorShape.Normalize());
	}

	/// <summary>
	/// Removes a shape. Its bounds must be taken before it leaves the list and the sorted arrays
	/// are cleared, because Bounds_Of_Shapes finds the shape in those arrays.
	/// </summary>
	public void Touch(Shape item)
	{
		Height_Infos.EnterLock();

		CubemapRect[] array;

		try
		{
			array = Bounds_Of_Shapes(item);

			if (!Shape_Infos.Remove(item))
			{
				return;
			}

			Shapes_Arr = null;

			Shape_Bounds_Infos_Arr = null;

			Bounds_Of_Shapes_Evict(array);
		}
		finally
		{
			Height_Infos.ExitLock();
		}

		Bounds_Of_Shapes_Loaded(array);
	}

	protected override void ReleaseResources()
	{
		if (Height_Infos != null)
		{
			Height_Infos.EnterLock();

			try
			{
				// A failure to unregister is logged when logging is enabled and otherwise ignored,
				// so disposal still releases the cache and clears the fields.
				Height_Infos.UnregisterSource(Store_Index, false);
			}
			catch (ArchiveIoException ex)
			{
				if (Logger.IsLogging(DisposableBase.TypeTag))
				{
					Logger.Log(DisposableBase.TypeTag, ex);
				}
			}
			finally
			{
				Height_Infos.ExitLock();
			}

			Height_Infos.Dispose();

			Height_Infos = null;
		}

		Spatial_Base_Base = null;

		Shape_Infos = null;

		Shapes_Arr = null;

		Shape_Bounds_Infos_Arr = null;

		Height_Cache_Array_Indices_Pool = null;

		Hzmps_Shapes_Active_Map = null;

		base.ReleaseResources();
	}

	protected override void DrawTileInto(CubemapRect bounds, int level_of_detail, HeightmapRegion arr, int x, int y, int child_x, int child_y, BufferOptions layers, bool prefetch)
	{
		Height_Infos.EnterLock();

		try
		{
			// The requested bounds are split into per-page parts, each with a page key and the
			// offsets used for the copy. A page missing from the cache leaves its part of arr
			// reset instead of copied.
			LodPartList heights = Height_Cache_Array_Indices_Request(bounds, level_of_detail);

			int index = 0;

			while (index < heights.Count)
			{
				LodPart height_Loaded_Entry = heights.GetAt(index);

				HeightmapRegion height;

				if ((height = Height_Infos.buffers[Height_Infos.AcquirePage(Store_Index, height_Loaded_Entry.Key, WriteMode2.None)]) == null)
				{
					arr.ResetLayers(true, height_Loaded_Entry.Flags, height_Loaded_Entry.Level, layers, x + height_Loaded_Entry.Offset, y + height_Loaded_Entry.Stride, height_Loaded_Entry.Height);
				}
				else
				{
					height.CopyLayersFrom(arr, height_Loaded_Entry.Flags, height_Loaded_Entry.Level, layers, height_Loaded_Entry.X, height_Loaded_Entry.Width, x + height_Loaded_Entry.Offset, y + height_Loaded_Entry.Stride, height_Loaded_Entry.Y, height_Loaded_Entry.Height, ErrorCode.None);
				}

				index++;
			}

			Height_Cache_Array_Indices_Pool.Return(heights);
		}
		finally
		{
			Height_Infos.ExitLock();
		}
	}

	protected override Sample SampleCell(int tile_x, int tile_y, int tile_z)
	{
		MortonCell cell;

		long key = Height_Cache_Direct_Xyz_Of_Xyz(tile_x, tile_y, tile_z, out cell);

		Height_Infos.EnterLock();

		try
		{
			HeightmapRegion region;

			if ((region = Height_Infos.buffers[Height_Infos.AcquirePage(Store_Index, key, WriteMode2.None)]) == null)
			{
				return Sample.Empty;
			}

			return region.GetCellAt(cell.X, cell.Y);
		}
		finally
		{
			Height_Infos.ExitLock();
		}
	}

	protected override void PrepareNodes(Edge[] points, int count, ChannelIndex channels, BufferOptions layers)
	{
		// The sort buffer is cached on channels and is replaced only when it is missing or smaller
		// than count, which avoids allocating on every call.
		SortBuffer buffer = channels.Pool as SortBuffer;

		if (buffer == null || buffer.Capacity < count)
		{
			channels.Pool = buffer = new SortBuffer(count);
		}

		for (int i = 0; i < count; i++)
		{
			MortonCell cell;

			Edge point = points[i];

			buffer.Order[i] = i;

			// Each point is shifted down by TileShift to tile coordinates, the same unit that
			// SampleCell passes to the key function.
			buffer.Keys[i] = Height_Cache_Direct_Xyz_Of_Xyz(point.X >> TileShift, point.Y >> TileShift, point.Z >> TileShift, out cell);

			buffer.Bounds[i] = new Size2(cell.X, cell.Y);
		}

		// After sorting, walking Order visits points grouped by page key. For keys 5, 3, 5, point
		// 1 comes first, followed by points 0 and 2 as one group.
		ArrayUtil2<long>.Sort(buffer.Keys, buffer.Order, 0, count, ArrayUtil.LongComparison);

		Height_Infos.EnterLock();

		try
		{
			int start = 0;

			// current_Key starts at -1 so the first point opens a group, and the -2 sentinel after
			// the last point flushes the final group. The flush at i = 0 covers an empty range.
			long current_Key = -1L;

			HeightmapRegion region = null;

			for (int i = 0; i <= count; i++)
			{
				long key = i < count ? buffer.Keys[buffer.Order[i]] : -2L;

				if (key != current_Key)
				{
					// Points on a missing page are filled one at a time, while points on a loaded
					// page are written in one call.
					if (region == null)
					{
						for (int j = start; j < i; j++)
						{
							channels.Fill(true, buffer.Order[j], 1, layers);
						}
					}
					else
					{
						region.WriteChannels(channels, buffer.Bounds, buffer.Order, start, i - start, layers);
					}

					start = i;

					current_Key = key;

					if (key >= 0L)
					{
						region = Height_Infos.buffers[Height_Infos.AcquirePage(Store_Index, key, WriteMode2.None)];
					}
				}
			}
		}
		finally
		{
			Height_Infos.ExitLock();
		}
	}

	protected override MirrorMode GetRegionMode(CubemapRect bounds, MirrorMode given)
	{
		Pair<Shape[], TransformTable[]> sorted = Shape_Infos_Init();

		// The tile rectangle is scaled up by TileShift before it is transformed for each shape.
		Rect2d other = Rect2d.FromCorners(bounds.Left << TileShift, bounds.Top << TileShift, bounds.Right << TileShift, bounds.Bottom << TileShift);

		Orientation tds = bounds.Face;

		for (int index = 0; index < sorted.First.Length; index++)
		{
			TransformTable table;

			if ((table = sorted.Second[index]) == null)
			{
				continue;
			}

			ViewTransform transform;

			if ((transform = table.Lookup(tds)) == null)
			{
				continue;
			}

			Shape shape_Info_Base = sorted.First[index];

			IVectorShape vector_Shape = shape_Info_Base.VectorShape;

			if (vector_Shape.Mode == Alignment.PerFace && (vector_Shape = vector_Shape.WithMode(tds)) == null)
			{
				continue;
			}

			Rect2d other2 = transform.TransformRect(other);

			IVectorFactory other3 = transform.Simplify();

			// The first shape that reaches the rectangle decides the result. A Measure of 0 or 1
			// gives Partial, and 2 gives Full for an empty shape and Partial otherwise. A value of
			// -1 gives Partial only if the falloff-widened measure reaches the tile, and any other
			// value skips the shape. None is returned when no shape reaches the rectangle.
			switch (vector_Shape.Measure(other2, 0.0, other3))
			{
			default:
				continue;
			case 0:
			case 1:
				break;
			case 2:
				if (shape_Info_Base.IsEmpty)
				{
					return MirrorMode.Full;
				}
				break;
			case -1:
				if (vector_Shape.Measure(other2, -shape_Info_Base.Falloff / transform.ScaleValue(World_Scale, false), other3) >= 0)
				{
					break;
				}
				continue;
			}

			return MirrorMode.Partial;
		}

		return MirrorMode.None;
	}

	internal ShapeHeightmap(SwitchState warp, int x_bounds, int y_bounds, BufferOptions layers, Raster spatial, VerticalRange height_range, [Borrowed] BlockCache storage_index_pool)
	{
		try
		{
			Layers_Base_Base = layers | BufferOptions.Coverage;

			Spatial_Base_Base = spatial;

			Height_Range_Base = height_range;

			Height_Infos = storage_index_pool;

			Height_Cache_Array_Indices_Pool = new SimplePool<LodPartList>(DefaultPoolPolicy<LodPartList>.Instance, 16);

			// Registration happens under the cache lock, and the returned index identifies this
			// source in every later page call.
			storage_index_pool.EnterLock();

			try
			{
				Store_Index = storage_index_pool.RegisterSource(this);
			}
			finally
			{
				storage_index_pool.ExitLock();
			}

			Initialize(warp, 0, x_bounds, y_bounds);

			Shape_Infos = new ArrayList<Shape>(12);

			// The extent is (x_bounds - 1) shifted by TileShift, plus one, because a shift binds
			// looser than subtraction. The last argument is 256 shifted the same way.
			Hzmps_Shapes_Active_Map = new TileQuadtree(warp, (x_bounds - 1 << TileShift) + 1, (y_bounds - 1 << TileShift) + 1, 256 << TileShift);

			// World_Scale is 1 unless warp is Off and the coordinate system is geographic, in
			// which case it is the ellipsoid's semi-major axis. Falloff distances are divided by
			// it, directly or through ScaleValue.
			World_Scale = (warp != SwitchState.Off || !spatial.CoordSystem.IsGeographic) ? 1.0 : spatial.CoordSystem.Geographic.Ellipsoid.SemiMajorAxisValue;
		}
		catch (Exception)
		{
			Dispose();

			throw;
		}
	}

	private Pair<Shape[], TransformTable[]> Shape_Infos_Init()
	{
		Height_Infos.EnterLock();

		try
		{
			// The cached snapshot is returned while it is set, and the next call after any list
			// change rebuilds it.
			if (Shapes_Arr != null)
			{
				return Pair<Shape[], TransformTable[]>.Create(Shapes_Arr, Shape_Bounds_Infos_Arr);
			}

			ArrayList<Shape> memory_Pool = new ArrayList<Shape>(12);

			for (int i = 0; i < Shape_Infos.Count; i++)
			{
				memory_Pool.Add(Shape_Infos.GetAt(i));
			}

			int arr_len;

			int[] array = new int[arr_len = memory_Pool.Count];

			for (int j = 0; j < array.Length; j++)
			{
				array[j] = j;
			}

			// An index array is sorted alongside the shapes by Shape_Sort and then used to fill
			// Shapes_Arr in Layer order.
			ArrayUtil2<Shape>.Sort(memory_Pool.Items, array, 0, arr_len, new Comparison2<Shape>(Shape_Sort));

			Shapes_Arr = new Shape[arr_len];

			for (int k = 0; k < array.Length; k++)
			{
				Shapes_Arr[k] = memory_Pool.GetAt(array[k]);
			}

			// Transform tables are built from the sorted array, so Second[i] belongs to First[i].
			// A null entry marks a shape that the callers skip.
			Shape_Bounds_Infos_Arr = TileBuilder<Shape>.BuildTiles(this, Shapes_Arr);

			return Pair<Shape[], TransformTable[]>.Create(Shapes_Arr, Shape_Bounds_Infos_Arr);
		}
		finally
		{
			Height_Infos.ExitLock();
		}
	}

	private LodPartList Height_Cache_Array_Indices_Request(CubemapRect bounds, int level = 1)
	{
		return LodCodec.PartitionRegion(bounds.ScaleByPowerOfTwo(TileShift), level << TileShift, Height_Cache_Array_Indices_Pool.Take());
	}

	private long Height_Cache_Direct_Xyz_Of_Xyz(int tile_x, int tile_y, int tile_z, out MortonCell tile_bounds)
	{
		if (IsCubemap)
		{
			CubeCoord cube_Coord = CubemapMath.IntPointToCubeCoord(tile_x, tile_y, tile_z, CubeSize);

			tile_bounds = LodCodec.EncodeCell(cube_Coord.X << TileShift, cube_Coord.Y << TileShift);

			return LodCodec.WithLevel(tile_bounds.Key, cube_Coord.Face);
		}

		tile_bounds = LodCodec.EncodeCell(tile_x << TileShift, tile_y << TileShift);

		return LodCodec.WithLevel(tile_bounds.Key, Orientation.Flat);
	}

	private CubemapRect[] Bounds_Of_Shapes(Shape shape)
	{
		Pair<Shape[], TransformTable[]> sorted = Shape_Infos_Init();

		int index = sorted.First.Length;

		while (--index >= 0)
		{
			// Shapes are matched by reference. A shape that has no transform table, or is not in
			// the snapshot, yields null.
			if (sorted.First[index] == shape)
			{
				TransformTable table;

				if ((table = sorted.Second[index]) == null)
				{
					break;
				}

				return Hzmps_Shapes_Active_Map.SelectCandidates(shape.VectorShape, -shape.Falloff / World_Scale, table, 100);
			}
		}

		return null;
	}

	private void Bounds_Of_Shapes_Evict(CubemapRect[] hzmps_bounds)
	{
		if (hzmps_bounds == null)
		{
			return;
		}

		int Length = Height_Infos.entries.Length;

		int slot = 0;

		while (slot < Length)
		{
			long pageKey;

			if ((pageKey = Height_Infos.FindPageKey(Store_Index, slot)) != -1)
			{
				LodTile current = LodCodec.DecodeTile(LodCodec.StripLevel(pageKey), 1073741824, 1073741824);

				CubemapRect[] array = hzmps_bounds;

				foreach (CubemapRect rect in array)
				{
					// This is an inclusive overlap test between the page's first and last cell and
					// each rectangle. The first overlap evicts the page and stops checking it, and
					// an eviction failure is reported before the scan continues.
					if (current.OriginX <= rect.Right && current.OriginY <= rect.Bottom && current.ColumnAt(current.Extent - 1) >= rect.Left && current.RowAt(current.Depth - 1) >= rect.Top)
					{
						try
						{
							Height_Infos.EvictPage(Store_Index, pageKey);
						}
						catch (ArchiveIoException ex)
						{
							TinmanException.ReportImpossible("Heightmap_Shapes.ShapeBoundsEvict", ex);
						}

						break;
					}
				}
			}

			slot++;
		}
	}

	[Synchronized]
	private void Bounds_Of_Shapes_Loaded(CubemapRect[] hzmps_bounds)
	{
		if (hzmps_bounds == null)
		{
			return;
		}

		CubemapRect[] array = hzmps_bounds;

		foreach (CubemapRect rect in array)
		{
			// Each rectangle is scaled back down by TileShift before the region change is
			// requested.
			RequestTiles(new RegionChange(this, rect.ScaleByPowerOfTwo(-TileShift)));
		}
	}
}
