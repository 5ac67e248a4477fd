/// <summary>
/// Defines the configuration schema for raster transforms and turns config values back into IOrigin
/// instances. The constructor builds one base class type and eight subtypes derived from it, each
/// with its fields and defaults. Deserialize compares a value's type with those subtypes and feeds
/// the matching fields into a RasterTransform factory or wrapper. Subtypes that nest another
/// transform under "raster" read it through this registry's ReadField. The field names must match
/// the ones written by the transform classes' ToConfig methods.
/// </summary>
internal sealed class RasterSchemaRegistry : ConfiguratorObject<IOrigin>
	{
		internal readonly ClassType BarycentricType;
		internal readonly ClassType CubeType;
		internal readonly ClassType CubeFaceType;
		internal readonly ClassType MatrixType;
		internal readonly ClassType OffsetType;
		internal readonly ClassType ProjectType;
		internal readonly ClassType ScaleType;
		internal readonly ClassType TiepointScaleType;
		private readonly ClassType rasterType;

		public override ConfigType Schema
		{
			get
			{
				return this.rasterType;
			}
		}
		protected override IOrigin Deserialize(ConfigValue value)
		{
			ConfigType valueType = value.ValueType;
			// Reverses the affine ToConfig for axis-aligned matrices. Raster (0,0), map (m13,m23)
			// and scale (m11,m22) rebuild the matrix (m11,0,m13,0,m22,m23).
			if (valueType == this.TiepointScaleType)
			{
				Point2 rasterPoint = Converter.Point2Format.ReadField(value, "raster");
				Point2 mapPoint = Converter.Point2Format.ReadField(value, "map");
				Point2 scale = Converter.Point2Format.ReadField(value, "scale");
				return RasterTransform.CreateTiepointScale(rasterPoint, mapPoint, scale);
			}
			if (valueType == this.BarycentricType)
			{
				Point2 rasterA = Converter.Point2Format.ReadField(value, "rasterA");
				Point2 mapA = Converter.Point2Format.ReadField(value, "mapA");
				Point2 rasterB = Converter.Point2Format.ReadField(value, "rasterB");
				Point2 mapB = Converter.Point2Format.ReadField(value, "mapB");
				Point2 rasterC = Converter.Point2Format.ReadField(value, "rasterC");
				Point2 mapC = Converter.Point2Format.ReadField(value, "mapC");
				return RasterTransform.CreateBarycentric(rasterA, mapA, rasterB, mapB, rasterC, mapC);
			}
			// The face is applied to the nested transform, and a nested transform with Size 0
			// comes back unchanged from WithAngle.
			if (valueType == this.CubeFaceType)
			{
				IOrigin inner = this.ReadField(value, "raster");
				Orientation face = CubemapMath.FaceEnum.ReadField(value, "face");
				return inner.WithAngle(face);
			}
			if (valueType == this.MatrixType)
			{
				// The letters a, b, d, e, f and h map in order to m11, m12, m13, m21, m22 and m23,
				// the same order in which the affine ToConfig writes them.
				double m11 = value.GetNumber("a");
				double m12 = value.GetNumber("b");
				double m13 = value.GetNumber("d");
				double m21 = value.GetNumber("e");
				double m22 = value.GetNumber("f");
				double m23 = value.GetNumber("h");
				return RasterTransform.CreateAffine(m11, m12, m13, m21, m22, m23);
			}
			if (valueType == this.ScaleType)
			{
				IOrigin inner = this.ReadField(value, "raster");
				Point2 scale = Converter.Point2Format.ReadField(value, "scale");
				// Goes through Offset, so scaling a cube transform has no effect. The schema
				// default scale is (1,1), which leaves the inner transform as it is.
				return inner.Offset(scale.X, scale.Y);
			}
			if (valueType == this.OffsetType)
			{
				IOrigin inner = this.ReadField(value, "raster");
				Point2 offset = Converter.Point2Format.ReadField(value, "offset");
				return inner.Translate(offset.X, offset.Y);
			}
			if (valueType == this.CubeType)
			{
				// The size passes through ProjectionMath.ClampLevel with bounds 0 and 256 before
				// the cube is built. If the unit comes back null, CreateCube uses degrees, which
				// matches the cube ToConfig writing null for degrees.
				int size = ProjectionMath.ClampLevel(value.GetInt("size"), 0, 256);
				UnitOfMeasure unit = UnitOfMeasure.Descriptor.ReadField(value, "unit");
				return RasterTransform.CreateCube(size, unit);
			}
			// Only the matrix is read, so the new transform keeps the unbounded extent set by its
			// constructor. An extent survives binary Encode but not this config path.
			if (valueType == this.ProjectType)
			{
				Matrix3 map = MatrixCodec.Matrix3Format.ReadField(value, "matrix");
				RasterTransformMatrix result = new RasterTransformMatrix();
				result.SetMatrix(map);
				return result;
			}
			// Types not matched above are handed to the base class.
			return base.Deserialize(value);
		}
		[Constructor]
		public RasterSchemaRegistry()
		{
			// The base type must exist before the subtypes: each subtype passes it as its parent
			// through With(this.rasterType), and the nested "raster" fields use it as their type.
			this.rasterType = ClassType.NewBuilder("Tinman.Georef.Raster", TerrainCacheConfig.Instance).With().With(this).Build();
			this.BarycentricType = ClassType.NewBuilder("Tinman.Georef.Raster.Barycentric", TerrainCacheConfig.Instance).With(this.rasterType).With("rasterA", Converter.Point2Format, null).With("mapA", Converter.Point2Format, null).With("rasterB", Converter.Point2Format, null).With("mapB", Converter.Point2Format, null).With("rasterC", Converter.Point2Format, null).With("mapC", Converter.Point2Format, null).Build();
			// The cube size default comes with a rule that it be positive, and the unit defaults
			// to null, which becomes degrees on reading.
			this.CubeType = ClassType.NewBuilder("Tinman.Georef.Raster.Cube", TerrainCacheConfig.Instance).With(this.rasterType).With("size", ConfigType.Number, ConfigValue.NewNumber(1073741824.0), "# > 0").With("unit", UnitOfMeasure.Descriptor, null, null).Build();
			this.CubeFaceType = ClassType.NewBuilder("Tinman.Georef.Raster.CubeFace", TerrainCacheConfig.Instance).With(this.rasterType).With("raster", this.rasterType, null).With("face", CubemapMath.FaceEnum, null).Build();
			this.MatrixType = ClassType.NewBuilder("Tinman.Georef.Raster.Matrix", TerrainCacheConfig.Instance).With(this.rasterType).With("a", ConfigType.Number, null).With("b", ConfigType.Number, null).With("d", ConfigType.Number, null).With("e", ConfigType.Number, null).With("f", ConfigType.Number, null).With("h", ConfigType.Number, null).Build();
			// The offset defaults to (0,0), which Translate treats as a no-op.
			this.OffsetType = ClassType.NewBuilder("Tinman.Georef.Raster.Offset", TerrainCacheConfig.Instance).With(this.rasterType).With("raster", this.rasterType, null).With("offset", Converter.Point2Format, Converter.Point2Format.ToValue(Point2.Zero), null).Build();
			this.ProjectType = ClassType.NewBuilder("Tinman.Georef.Raster.Project", TerrainCacheConfig.Instance).With(this.rasterType).With("matrix", MatrixCodec.Matrix3Format, "# != null").Build();
			this.ScaleType = ClassType.NewBuilder("Tinman.Georef.Raster.Scale", TerrainCacheConfig.Instance).With(this.rasterType).With("raster", this.rasterType, null).With("scale", Converter.Point2Format, Converter.Point2Format.ToValue(new Point2(1.0, 1.0)), null).Build();
			// Here "raster" is a point, not a nested transform as in CubeFace, Offset and Scale.
			this.TiepointScaleType = ClassType.NewBuilder("Tinman.Georef.Raster.TiepointScale", TerrainCacheConfig.Instance).With(this.rasterType).With("raster", Converter.Point2Format, null).With("map", Converter.Point2Format, null).With("scale", Converter.Point2Format, null).Build();
		}
		internal static readonly SingletonBase<RasterSchemaRegistry> Instance = new DefaultSingleton<RasterSchemaRegistry>();
	}
