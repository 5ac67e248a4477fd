/// <summary>
/// Represents a cube-map raster of a given size whose angular coordinates use a configurable unit,
/// degrees by default. Project turns a point into face coordinates through CubemapMath and converts
/// them from the unit. Sample passes both coordinates through the unit's ConvertTo before building
/// a cube vector. Size exposes the cube size that Raster and the base class use to detect cube
/// transforms. Translate and Offset ignore their arguments, and only WithSize yields a different
/// cube.
/// </summary>
[Singleton]
internal sealed class RasterTransformCube : RasterTransform
	{
		private int size;
		private UnitOfMeasure unit;

		public override ConfigValue ToConfig()
		{
			// Degrees are written as a null unit, which CreateCube turns back into degrees.
			return RasterSchemaRegistry.Instance.GetInstance().CubeType.CreateValue().NewInstance().SetLong("size", (long)this.size).SetChild("unit", this.unit.Equals(UnitOfMeasure.Degree) ? ConfigValue.NullValue : this.unit.ToConfig()).Resolve(this);
		}
		public override int Size
		{
			get
			{
				return this.size;
			}
		}
		public override ISerializable Decode(int version, BinaryStream2 stream)
		{
			this.size = stream.ReadInt32();
			this.unit = (UnitOfMeasure)(stream.ReadObject());
			return this;
		}
		public override Vector3 Sample(double x, double y)
		{
			return CubemapMath.SphericalToCubeVector(this.unit.ConvertTo(x, null), this.unit.ConvertTo(y, null), this.size);
		}
		public override IOrigin Translate(double x, double y)
		{
			return this;
		}
		public override IOrigin Offset(double x, double y)
		{
			return this;
		}
		/// <summary>
		/// Returns a new cube with the same unit, but only when the size differs.
		/// </summary>
		public override IOrigin WithSize(int size)
		{
			if (size == this.size)
			{
				return this;
			}
			return new RasterTransformCube(size, this.unit);
		}
		public override Point2 Project(double x, double y, double z = 0.0)
		{
			Point2 uv = CubemapMath.PointToFaceUv(x, y, z, this.size);
			return new Point2(this.unit.ConvertFrom(uv.X, null), this.unit.ConvertFrom(uv.Y, null));
		}
		public override void Encode(int version, BinaryStream2 stream)
		{
			stream.WriteInt32(this.size);
			stream.WriteObject(this.unit);
		}
		protected override bool IsSameAs(IOrigin other)
		{
			RasterTransformCube cube;
			if ((cube = (other as RasterTransformCube)) == null)
			{
				return false;
			}
			// Equal only to another cube with the same size and unit.
			return this.size == cube.size && this.unit.Equals(cube.unit);
		}
		internal RasterTransformCube(int size, UnitOfMeasure unit) : base(RasterTransformCube.TypeId)
		{
			this.size = size;
			this.unit = unit;
		}
		/// <summary>
		/// Leaves size 0 and unit null until Decode fills them.
		/// </summary>
		[Constructor]
		public RasterTransformCube() : base(RasterTransformCube.TypeId)
		{
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformCube>("RasterTransform_Cube", 53);
	}
