/// <summary>
/// Holds a coordinate system and a raster-to-map transform (IOrigin) as an immutable named object.
/// The constructor fills in defaults for null arguments and puts a cube transform on a geographic
/// system without projection. Each With, Translate and Scale method asks the transform for a
/// changed copy. A new Raster is built only when a different instance comes back, so calls that
/// change nothing return this. The same two fields drive config export, Encode/Decode, Equals and
/// ComputeHash. CoversFullCircle projects sampled pixel columns through both fields to decide
/// whether the raster wraps the globe.
/// </summary>
[Singleton]
internal sealed class Raster : GeoObject
	{
		private CoordinateSystem coordSys;
		private IOrigin transform;

		public static IBinder<Raster> TypeInfo
		{
			get
			{
				return GeorefLoader.Loader.GetInstance();
			}
		}
		/// <summary>
		/// A system equal to WGS84 and a transform equal to the default cube are left out. These
		/// are the values the constructor substitutes for null, so a default raster exports with
		/// both fields null.
		/// </summary>
		public override ConfigValue ToConfigValue()
		{
			CoordinateSystem system = coordSys;
			if (CoordinateSystem.WGS84.Equals(system))
			{
				system = null;
			}
			IOrigin origin = transform;
			if (RasterTransform.CreateCube(1073741824, null).Equals(origin))
			{
				origin = null;
			}
			return GeorefLoader.Loader.GetInstance().geoSchema.CreateValue().NewInstance().SetConfigured("id", GeoObjectRef.From(this)).SetString("name", this.Name).SetConfigured("coordSys", system).SetConfigured("raster", origin).Resolve(this);
		}
		public CoordinateSystem CoordSystem
		{
			get
			{
				return coordSys;
			}
		}
		public Rect2d Bounds
		{
			get
			{
				return coordSys.Axes;
			}
		}
		/// <summary>
		/// On when the transform reports a non-zero Size. Among the shown transforms only
		/// RasterTransformCube does that; affine, barycentric and matrix transforms give Off.
		/// </summary>
		public SwitchState Dimension
		{
			get
			{
				if (transform.Size != 0)
				{
					return SwitchState.On;
				}
				return SwitchState.Off;
			}
		}
		public IOrigin Transform
		{
			get
			{
				return transform;
			}
		}
		/// <summary>
		/// Yields null for a null raster or when the raster's Dimension differs from
		/// position.Shape. Otherwise it resizes through IOrigin.WithSize, which only a cube
		/// transform reacts to.
		/// </summary>
		[Factory]
		public static Raster TransformFor(Raster raster, RasterGridPosition position)
		{
			if (raster == null)
			{
				return null;
			}
			if (raster.Dimension != position.Shape)
			{
				return null;
			}
			return raster.WithResolution(position.Extent);
		}
		public Raster(CoordinateSystem coordSys, IOrigin transform = null, string name = null) : base(Raster.TypeId, TokenKind.Raster, false, name)
		{
			CoordinateSystem system;
			// Null arguments fall back to WGS84 and to a default-size cube in degrees, so a Raster
			// built with only a coordinate system is cube-based.
			if (coordSys == null)
			{
				system = CoordinateSystem.WGS84;
			}
			else
			{
				system = coordSys;
			}
			IOrigin origin;
			if (transform == null)
			{
				origin = RasterTransform.CreateCube(1073741824, null);
			}
			else
			{
				origin = transform;
			}
			// For a cube transform the projection is stripped, and a result that is still not
			// geographic is replaced by WGS84. Non-cube transforms keep the system as given.
			if (origin.Size > 0)
			{
				system = system.WithoutProjection();
				if (!system.IsGeographic)
				{
					system = CoordinateSystem.WGS84;
				}
			}
			this.coordSys = system;
			this.transform = origin;
		}
		/// <summary>
		/// Only a cube changes here: RasterTransform.WithAngle returns the same instance when Size
		/// is 0, and the reference check then returns this raster.
		/// </summary>
		public Raster WithFace(Orientation face)
		{
			IOrigin result = this.transform.WithAngle(face);
			if (object.ReferenceEquals(result, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, result, this.Name);
		}
		public Raster Translate(double x, double y)
		{
			if ((x == 0 && y == 0) || this.transform == null)
			{
				return this;
			}
			// A cube transform returns itself from Translate, so a cube-based raster comes back as
			// this.
			IOrigin result = this.transform.Translate(x, y);
			if (object.ReferenceEquals(result, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, result, this.Name);
		}
		public Raster ScaleUniform(double scale)
		{
			return this.Scale(scale, scale);
		}
		/// <summary>
		/// Goes through IOrigin.Offset: an affine transform multiplies its pixel columns, a
		/// barycentric one divides its raster control points, and a cube returns itself.
		/// </summary>
		public Raster Scale(double x, double y)
		{
			IOrigin result = this.transform.Offset(x, y);
			if (object.ReferenceEquals(result, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, result, this.Name);
		}
		public Raster WithResolution(int size = 1073741824)
		{
			IOrigin result = this.transform.WithSize(size);
			if (object.ReferenceEquals(result, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, result, this.Name);
		}
		/// <summary>
		/// Always builds a new Raster, even when the vertical settings leave the system as it was,
		/// and the constructor reapplies its cube rule to the result.
		/// </summary>
		public Raster Reproject(UnitOfMeasure verticalUnit = null, VerticalDatum vertical = null)
		{
			return new Raster(this.coordSys.WithVertical(verticalUnit, vertical), this.transform, this.Name);
		}
		public ProjectionDistortionCalculator ToExtent()
		{
			return new ProjectionDistortionCalculator(this.coordSys, this.transform);
		}
		/// <summary>
		/// Reads the fields in the order Encode writes them, after the base part. It assigns them
		/// directly, so the constructor's null fallbacks and cube rule are not applied.
		/// </summary>
		public override ISerializable Decode(int version, BinaryStream2 stream)
		{
			base.Decode(version, stream);
			this.coordSys = (CoordinateSystem)(stream.ReadObject());
			this.transform = (IOrigin)(stream.ReadObject());
			return this;
		}
		public override bool Equals(INamedItem other)
		{
			Raster raster;
			if ((raster = (other as Raster)) == null)
			{
				return false;
			}
			// Affine and barycentric transforms compare within a tolerance, so two rasters can be
			// equal with slightly different coefficients.
			return this.transform.Equals(raster.transform) && this.coordSys.Equals(raster.coordSys) && base.Equals(other);
		}
		public ITransformSource Bind(Raster target = null, ICopyable transform = null)
		{
			return new RasterProjectionFactory(this, target, transform);
		}
		public override void Encode(int version, BinaryStream2 stream)
		{
			base.Encode(version, stream);
			stream.WriteObject(this.coordSys);
			stream.WriteObject(this.transform);
		}
		/// <summary>
		/// Samples up to 128 columns from each edge along the middle row; a width of 64 gives 64
		/// per side, a width of 1000 gives 128. Each side grows a longitude range that starts at
		/// the centre pixel's longitude. The raster covers the full circle when the two spans
		/// together reach the threshold. A system that is neither geographic nor projected gives
		/// false, and so does a projection that throws GeorefException.
		/// </summary>
		[HotPath]
		public bool CoversFullCircle(int width, int height)
		{
			double centerX = width * 0.5;
			double centerY = height * 0.5;
			int samples = MathUtil.Min(width, 128);
			GeoBox left;
			GeoBox right;
			if (this.coordSys.IsGeographic)
			{
				UnitOfMeasure degree = UnitOfMeasure.Degree;
				UnitOfMeasure unit = this.coordSys.GeographicUnit;
				// Geographic X values are converted from the system's unit into degrees before
				// they enter the range.
				left = (right = GeoBox.Include(0.0, degree.ConvertFrom(this.transform.Project(centerX, centerY, 0.0).X, unit)));
				for (int i = 0; i < samples; i++)
				{
					left = left.ExtendTo(0.0, degree.ConvertFrom(this.transform.Project(i, centerY, 0.0).X, unit));
					// Columns run from width down to width-samples+1, so the right edge starts at pixel
					// index width and not at width-1.
					right = right.ExtendTo(0.0, degree.ConvertFrom(this.transform.Project(width - i, centerY, 0.0).X, unit));
				}
			}
			else if (this.coordSys.IsProjected)
			{
				IRangeValue projection;
				try
				{
					projection = this.coordSys.CreateTransform();
				}
				catch (GeorefException)
				{
					return false;
				}
				// Projected points first pass through the transform from CreateTransform, and
				// their X is then scaled by a fixed constant.
				left = (right = GeoBox.Include(0.0, ProjectionMethodExtensions.ProjectPoint(projection, this.transform.Project(centerX, centerY, 0.0)).X * 57.29577951308232));
				for (int i = 0; i < samples; i++)
				{
					left = left.ExtendTo(0.0, ProjectionMethodExtensions.ProjectPoint(projection, this.transform.Project(i, centerY, 0.0)).X * 57.29577951308232);
					right = right.ExtendTo(0.0, ProjectionMethodExtensions.ProjectPoint(projection, this.transform.Project(width - i, centerY, 0.0)).X * 57.29577951308232);
				}
			}
			else
			{
				return false;
			}
			return left.LongitudeSpan + right.LongitudeSpan >= 359.991666666667;
		}
		protected override int ComputeHash(int hash)
		{
			// Hashes the same two fields that Equals compares, after the base hash.
			hash = base.ComputeHash(hash);
			hash = HashCodeCombiner.CombineObject(this.coordSys, hash);
			hash = HashCodeCombiner.CombineObject(this.transform, hash);
			return hash;
		}
		[Constructor]
		public Raster() : base(Raster.TypeId, TokenKind.Raster, false)
		{
		}
		/// <summary>
		/// Passes no transform, so this raster gets the default cube through the constructor
		/// fallback.
		/// </summary>
		private static Raster CreateUngeoreferenced()
		{
			return new Raster(CoordinateSystem.WGS84);
		}
		/// <summary>
		/// Also gets the default cube. The constructor then strips the projection and substitutes
		/// WGS84 if the result is not geographic.
		/// </summary>
		private static Raster CreatePixelRaster()
		{
			return new Raster(CoordinateSystem.MoonME);
		}
		/// <summary>
		/// Example: 360 degrees over the column count and 180 over half as many rows give equal
		/// pixel sizes in X and Y. The Y scale is negative so rows run south, and pixel (0,0) maps
		/// to (-180, 90).
		/// </summary>
		private static Raster CreateWorldGeographic()
		{
			return new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(-180.0, 90.0, 180.0, -90.0, 1073741824, 536870912, 0, 0));
		}
		/// <summary>
		/// Rows is 0, so CreateFromExtent reuses the column count. The square extent then gets
		/// square pixels with a negative Y scale.
		/// </summary>
		private static Raster CreateWebMercator()
		{
			return new Raster(CoordinateSystem.PseudoMercator, RasterTransform.CreateFromExtent(-2.0037508342789244E+07, 2.0037508342789244E+07, 2.0037508342789244E+07, -2.0037508342789244E+07, 1073741824, 0, 0, 0));
		}
		/// <summary>
		/// Kept above the static Raster instances because static fields initialise in text order
		/// and each of those constructors passes Raster.TypeId to the base. Placed below them, it
		/// would still be null while they are built.
		/// </summary>
		public static readonly ReadContext TypeId = new ComponentFormatOf<Raster>("Raster", 49);

		public static readonly Raster WebMercator = Raster.CreateWebMercator();

		public static readonly Raster Ungeoreferenced = Raster.CreateUngeoreferenced();

		public static readonly Raster WorldGeographic = Raster.CreateWorldGeographic();

		public static readonly Raster PixelRaster = Raster.CreatePixelRaster();
	}
