internal sealed class UrlTilePyramid : HttpTilePyramid
{
	private Rect2d bounds;
	private readonly Point2 maxCorner;
	private readonly Point2 minCorner;
	private readonly Priority2 mode;
	private TextTemplate urlTemplate;
	private string[] levelNames;

	public override ConfigValue ToConfig()
	{
		return PyramidNodeSchema.Instance.GetInstance().UrlSchema.CreateValue().NewInstance()
			.SetString("url", urlTemplate.ToString())
			.SetLong("tile", TileSize)
			.SetLong("levels", LevelCount)
			.SetChild("mode", PyramidOptions.Modes.ToValue(mode))
			.SetChild("flags", PyramidOptions.Flags.ToValue(PixelFormat))
			.SetConfigured("georef", (IFactory)ZoomLevelExtensions.GetFullResolutionView(this))
			.Resolve(this);
	}

	public UrlTilePyramid(TextTemplate urlTemplate, int tileSize, int levelCount, Priority2 mode, Fit fit = default(Fit), Raster raster = null, [Borrowed] IWebClient webClient = null, bool useCache = true)
		: base(tileSize, levelCount, fit, DefaultRaster(raster), webClient, useCache, true)
	{
		this.urlTemplate = urlTemplate;
		this.mode = mode;
		Point2 min, max;
		Rect2d area;
		if (mode == Priority2.BoundingBox)
		{
			if (raster == null)
			{
				min = Point2.Zero;
				max = new Point2(1d, 1d);
			}
			else
			{
				min = raster.Transform.TransformPoint(0d, 0d, 0d);
				// In bounding-box mode the raster transform is sampled at raster origin and at
				// 2^30 on both axes to find the world extent that tile requests are split over.
				max = raster.Transform.TransformPoint(1073741824d, 1073741824d, 0d);
			}
			area = Rect2d.FromCorners(min, max);
		}
		else
		{
			// Level names are the decimal level index. Plain tiled mode keeps one name per level;
			// TiledFromLevelOne uses one fewer because it serves a synthetic level 0.
			levelNames = new string[mode == Priority2.TiledFromLevelOne ? LevelCount - 1 : LevelCount];
			for (int i = 0; i < levelNames.Length; i++)
				levelNames[i] = TextBuilder.FormatDouble(i, NumberStyle.None);
			// Non-bounding-box modes never read the corners or the bounds, so they stay empty or
			// zero.
			area = Rect2d.Empty;
			min = Point2.Zero;
			max = Point2.Zero;
		}
		bounds = area;
		minCorner = min;
		maxCorner = max;
	}

	protected override void ReleaseResources()
	{
		urlTemplate = null;
		levelNames = null;
		base.ReleaseResources();
	}

	/// <summary>
	/// For TiledFromLevelOne, level 0 is built from the server's level 0 tiles, and every other
	/// level n is fetched as server level n-1.
	/// </summary>
	protected override Result FillTile(Orientation orientation, int level, int x, int y, ColorBuffer target, int offsetX, int offsetY)
	{
		switch (mode)
		{
			case Priority2.Tiled:
			case Priority2.BoundingBox:
				return base.FillTile(orientation, level, x, y, target, offsetX, offsetY);
			case Priority2.TiledFromLevelOne:
				if (level == 0)
				{
					// Level 0 is a 2x2 mosaic of server tiles that is downsampled to one tile.
					// With TileSize 256 that is a 512x512 buffer.
					ColorBuffer buffer = ColorBuffer.Create(TileSize * 2, TileSize * 2);
					bool loaded, pending;
					loaded = pending = false;
					for (int i = 0; i < 4; i++)
					{
						// The index i goes 0..3 and maps to (column,row) =
						// (0,0),(1,0),(0,1),(1,1).
						int column = i & 1;
						int row = i >> 1;
						Result result = base.FillTile(Orientation.Default, 0, column, row, buffer, column * TileSize, row * TileSize);
						loaded |= result == Result.Success;
						pending |= result == Result.Pending;
					}
					// One loaded quadrant is enough to produce the tile. If none loaded, any
					// pending quadrant gives Pending so the caller can retry; otherwise the result
					// is Failure.
					if (loaded)
					{
						buffer.Downsample((ColorBuffer)target.Crop(offsetX, offsetY, TileSize, TileSize), PlanTier.Default, true);
						buffer.MarkDirty();
						return Result.Success;
					}
					buffer.MarkDirty();
					if (!pending)
						return Result.Failure;
					return Result.Pending;
				}
				return base.FillTile(orientation, level - 1, x, y, target, offsetX, offsetY);
			default:
				return Result.Failure;
		}
	}

	protected override bool HasTile(Orientation orientation, int level, int x, int y)
	{
		switch (mode)
		{
			case Priority2.Tiled:
			case Priority2.BoundingBox:
				return base.HasTile(orientation, level, x, y);
			case Priority2.TiledFromLevelOne:
				// The synthetic level 0 always reports a tile, because it is assembled from its
				// four children.
				if (level == 0)
					return true;
				return base.HasTile(orientation, level - 1, x, y);
			default:
				return false;
		}
	}

	protected override string BuildUrl(int level, int x, int y)
	{
		TemplateSession session = urlTemplate.Session;
		if (mode == Priority2.BoundingBox)
		{
			double minX, maxX, minY, maxY;
			// Each level halves the extent per axis. With min 0, max 1 and level 2, tile x=1 spans
			// 0.25 to 0.5.
			double step = (maxCorner.X - minCorner.X) / (1 << level);
			minX = minCorner.X + x * step;
			maxX = minCorner.X + (x + 1) * step;
			step = (maxCorner.Y - minCorner.Y) / (1 << level);
			minY = minCorner.Y + y * step;
			maxY = minCorner.Y + (y + 1) * step;
			Rect2d tile = Rect2d.FromCorners(minX, minY, maxX, maxY);
			// Tiles that lie wholly outside the bounds get no URL. Tiles that only touch an edge
			// also count as outside.
			if (tile.MinX >= bounds.MaxX)
				return null;
			if (tile.MaxX <= bounds.MinX)
				return null;
			if (tile.MinY >= bounds.MaxY)
				return null;
			if (tile.MaxY <= bounds.MinY)
				return null;
			// In bounding-box mode the template arguments are tile size, minX, minY, maxX and
			// maxY, in that order. Round-trip formatting keeps the coordinates exact.
			session.SetArgument(0, (long)TileSize, NumberStyle.None);
			session.SetArgument(1, minX, NumberStyle.RoundTrip);
			session.SetArgument(2, tile.MinY, NumberStyle.RoundTrip);
			session.SetArgument(3, maxX, NumberStyle.RoundTrip);
			session.SetArgument(4, tile.MaxY, NumberStyle.RoundTrip);
			return session.Render();
		}
		// Levels outside levelNames get no URL, and this covers the top level that TiledFromLevelOne
		// does not name.
		if (level < 0 || level >= levelNames.Length)
			return null;
		session.SetArgument(0, levelNames[level], null);
		session.SetArgument(1, (long)x, NumberStyle.None);
		session.SetArgument(2, (long)y, NumberStyle.None);
		return session.Render();
	}

	protected override bool IsMissingResponse(WebResponse response)
	{
		// An HTTP 400 reply is treated as a missing tile rather than an error.
		return response.StatusCode == 400 || base.IsMissingResponse(response);
	}

	[HotPath]
	private static Raster DefaultRaster(Raster raster)
	{
		if (raster == null)
			return Raster.WebMercator;
		return raster;
	}
}
