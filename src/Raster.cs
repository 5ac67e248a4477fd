/// <summary>
/// Immutable pairing of a coordinate system with a pixel transform; every modifier returns this
/// when nothing changes, otherwise a new Raster that keeps the name.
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
		/// Defaults are written as null so a round trip through the constructor restores them:
		/// WGS84 for the coordinate system and a cube of size 1073741824 in degrees for the
		/// transform.
		/// </summary>
		public override ConfigValue ToConfigValue()
		{
			CoordinateSystem obj = coordSys;
			if (CoordinateSystem.WGS84.Equals(obj))
			{
				obj = null;
			}
			IOrigin obj2 = transform;
			if (RasterTransform.CreateCube(1073741824, null).Equals(obj2))
			{
				obj2 = null;
			}
			return GeorefLoader.Loader.GetInstance().geoSchema.CreateValue().NewInstance().SetConfigured("id", GeoObjectRef.From(this)).SetString("name", this.Name).SetConfigured("coordSys", obj).SetConfigured("raster", obj2).Resolve(this);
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
		public SwitchState Dimension
		{
			get
			{
				// Only the cube transform reports a nonzero Size, so On means the raster is a cube
				// map.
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
		[Factory]
		public static Raster TransformFor(Raster a, RasterGridPosition b)
		{
			if (a == null)
			{
				return null;
			}
			// A grid position whose shape disagrees with this raster's dimension yields null
			// instead of a resized raster.
			if (a.Dimension != b.Shape)
			{
				return null;
			}
			return a.WithResolution(b.Extent);
		}
		/// <summary>
		/// Null arguments fall back to WGS84 and to the default cube transform.
		/// </summary>
		public Raster(CoordinateSystem a, IOrigin b = null, string x = null) : base(Raster.TypeId, TokenKind.Raster, false, x)
		{
			CoordinateSystem obj;
			if (a == null)
			{
				obj = CoordinateSystem.WGS84;
			}
			else
			{
				obj = a;
			}
			IOrigin obj2;
			if (b == null)
			{
				obj2 = RasterTransform.CreateCube(1073741824, null);
			}
			else
			{
				obj2 = b;
			}
			// A cube transform needs geographic coordinates, so any projection is stripped and a
			// result that is still not geographic is replaced by WGS84.
			if (obj2.Size > 0)
			{
				obj = obj.WithoutProjection();
				if (!obj.IsGeographic)
				{
					obj = CoordinateSystem.WGS84;
				}
			}
			this.coordSys = obj;
			this.transform = obj2;
		}
		public Raster WithFace(Orientation a)
		{
			IOrigin result = this.transform.WithAngle(a);
			// Returning this when the transform is unchanged keeps identity stable for callers
			// that compare by reference.
			if (object.ReferenceEquals(result, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, result, this.Name);
		}
		public Raster Translate(double a, double b)
		{
			// A zero shift or a missing transform leaves the raster as it is.
			if ((a == 0 && b == 0) || this.transform == null)
			{
				return this;
			}
			IOrigin result = this.transform.Translate(a, b);
			if (object.ReferenceEquals(result, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, result, this.Name);
		}
		public Raster ScaleUniform(double a)
		{
			return this.Scale(a, a);
		}
		public Raster Scale(double a, double b)
		{
			// The transform's Offset method performs scaling, despite its name.
			IOrigin result = this.transform.Offset(a, b);
			if (object.ReferenceEquals(result, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, result, this.Name);
		}
		public Raster WithResolution(int a = 1073741824)
		{
			IOrigin obj = this.transform.WithSize(a);
			if (object.ReferenceEquals(obj, this.transform))
			{
				return this;
			}
			return new Raster(this.coordSys, obj, this.Name);
		}
		public Raster Reproject(UnitOfMeasure a = null, VerticalDatum b = null)
		{
			return new Raster(this.coordSys.WithVertical(a, b), this.transform, this.Name);
		}
		public ProjectionDistortionCalculator ToExtent()
		{
			return new ProjectionDistortionCalculator(this.coordSys, this.transform);
		}
		/// <summary>
		/// Fields are read in the same order WriteTo writes them: base data, then the coordinate
		/// system, then the transform.
		/// </summary>
		public override ISerializable Decode(int a, BinaryStream2 b)
		{
			base.Decode(a, b);
			this.coordSys = (CoordinateSystem)(b.ReadObject());
			this.transform = (IOrigin)(b.ReadObject());
			return this;
		}
		public override bool Equals(INamedItem other)
		{
			Raster obj;
			if ((obj = (other as Raster)) == null)
			{
				return false;
			}
			// The transforms are compared with tolerance, so two rasters can be equal when their
			// doubles differ slightly.
			return this.transform.Equals(obj.transform) && this.coordSys.Equals(obj.coordSys) && base.Equals(other);
		}
		public ITransformSource Bind(Raster a = null, ICopyable b = null)
		{
			return new RasterProjectionFactory(this, a, b);
		}
		public override void Encode(int a, BinaryStream2 b)
		{
			base.Encode(a, b);
			b.WriteObject(this.coordSys);
			b.WriteObject(this.transform);
		}
		/// <summary>
		/// Samples at most 128 columns from each edge, stepping inward along the middle row, and
		/// measures the longitude spanned on the left and on the right. The raster counts as global
		/// when the two spans together reach 359.991666666667 degrees, which is 360 minus 30 arc
		/// seconds.
		/// </summary>
		[HotPath]
		public bool CoversFullCircle(int a, int b)
		{
			double centerX = (double)a * 0.5;
			double centerY = (double)b * 0.5;
			// With a width of 1000 only 128 columns are sampled on each side; with a width of 50
			// all 50 are sampled.
			int samples = MathUtil.Min(a, 128);
			GeoBox left;
			GeoBox right;
			if (this.coordSys.IsGeographic)
			{
				UnitOfMeasure degree = UnitOfMeasure.Degree;
				UnitOfMeasure unit = this.coordSys.GeographicUnit;
				left = (right = GeoBox.Include(0.0, degree.ConvertFrom(this.transform.Project(centerX, centerY, 0.0).X, unit)));
				for (int i = 0; i < samples; i++)
				{
					left = left.ExtendTo(0.0, degree.ConvertFrom(this.transform.Project((double)i, centerY, 0.0).X, unit));
					// Columns run from a down to a-samples+1, so the right edge starts at pixel
					// index a and not at a-1.
					right = right.ExtendTo(0.0, degree.ConvertFrom(this.transform.Project((double)(a - i), centerY, 0.0).X, unit));
				}
			}
			else if (this.coordSys.IsProjected)
			{
				IRangeValue projection;
				try
				{
					// A projection that cannot be built means the span cannot be measured, so the
					// raster is reported as not global.
					projection = this.coordSys.CreateTransform();
				}
				catch (GeorefException)
				{
					return false;
				}
				// 57.29577951308232 is 180/pi, which turns the projection's radians into degrees.
				left = (right = GeoBox.Include(0.0, PointExtensions2.ProjectPoint(projection, this.transform.Project(centerX, centerY, 0.0)).X * 57.29577951308232));
				for (int i = 0; i < samples; i++)
				{
					left = left.ExtendTo(0.0, PointExtensions2.ProjectPoint(projection, this.transform.Project((double)i, centerY, 0.0)).X * 57.29577951308232);
					right = right.ExtendTo(0.0, PointExtensions2.ProjectPoint(projection, this.transform.Project((double)(a - i), centerY, 0.0)).X * 57.29577951308232);
				}
			}
			else
			{
				// A system that is neither geographic nor projected is never treated as global.
				return false;
			}
			return left.LongitudeSpan + right.LongitudeSpan >= 359.991666666667;
		}
		protected override int ComputeHash(int a)
		{
			a = base.ComputeHash(a);
			a = HashCodeCombiner.CombineObject(this.coordSys, a);
			a = HashCodeCombiner.CombineObject(this.transform, a);
			return a;
		}
		[Constructor]
		public Raster() : base(Raster.TypeId, TokenKind.Raster, false)
		{
		}
		private static Raster CreateUngeoreferenced()
		{
			return new Raster(CoordinateSystem.WGS84);
		}
		private static Raster CreatePixelRaster()
		{
			return new Raster(CoordinateSystem.MoonME);
		}
		private static Raster CreateWorldGeographic()
		{
			// Pixel size is 360/1073741824 in x and -180/536870912 in y, which gives square pixels
			// with y growing southward.
			return new Raster(CoordinateSystem.WGS84, RasterTransform.CreateFromExtent(-180.0, 90.0, 180.0, -90.0, 1073741824, 536870912, 0, 0));
		}
		private static Raster CreateWebMercator()
		{
			// Passing 0 for the row count makes CreateFromExtent reuse the column count, so the
			// Web Mercator square is 1073741824 pixels on each side.
			return new Raster(CoordinateSystem.PseudoMercator, RasterTransform.CreateFromExtent(-2.0037508342789244E+07, 2.0037508342789244E+07, 2.0037508342789244E+07, -2.0037508342789244E+07, 1073741824, 0, 0, 0));
		}
		/// <summary>
		/// Statics initialize in textual order, so TypeId is set before the instances below are
		/// created and passed to base constructors.
		/// </summary>
		public static readonly ReadContext TypeId = new ComponentFormatOf<Raster>("Raster", 49);

		public static readonly Raster WebMercator = Raster.CreateWebMercator();

		public static readonly Raster Ungeoreferenced2 = Raster.CreateUngeoreferenced();

		public static readonly Raster WorldGeographic = Raster.CreateWorldGeographic();

		public static readonly Raster PixelRaster = Raster.CreatePixelRaster();
	}
