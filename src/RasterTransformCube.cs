/// <summary>
/// Cube-map transform with a given face resolution and angular unit; shifting and scaling leave it
/// unchanged.
/// </summary>
[Singleton]
internal sealed class RasterTransformCube : RasterTransform
	{
		private int size;
		private UnitOfMeasure unit;

		public override ConfigValue ToConfig()
		{
			// Degrees are written as null so the reader's default reproduces them.
			return RasterSchemaRegistry.Instance.GetInstance().CubeType.CreateValue().NewInstance().SetLong("size", (long)this.size).SetChild("unit", this.unit.Equals(UnitOfMeasure.Degree) ? ConfigValue.NullValue : this.unit.ToConfig()).Resolve(this);
		}
		public override int Size
		{
			get
			{
				return this.size;
			}
		}
		public override ISerializable Decode(int a, BinaryStream2 b)
		{
			this.size = b.ReadInt32();
			this.unit = (UnitOfMeasure)(b.ReadObject());
			return this;
		}
		public override Vector3 Sample(double a, double b)
		{
			// Map angles are converted out of the stored unit before the cube lookup, and Project
			// converts back the other way.
			return CubemapMath.SphericalToCubeVector(this.unit.ConvertTo(a, null), this.unit.ConvertTo(b, null), this.size);
		}
		public override IOrigin Translate(double a, double b)
		{
			return this;
		}
		public override IOrigin Offset(double a, double b)
		{
			return this;
		}
		public override IOrigin WithSize(int a)
		{
			if (a == this.size)
			{
				return this;
			}
			return new RasterTransformCube(a, this.unit);
		}
		public override Point2 Project(double a, double b, double x = 0.0)
		{
			Point2 uv = CubemapMath.PointToFaceUv(a, b, x, this.size);
			return new Point2(this.unit.ConvertFrom(uv.X, null), this.unit.ConvertFrom(uv.Y, null));
		}
		public override void Encode(int a, BinaryStream2 b)
		{
			b.WriteInt32(this.size);
			b.WriteObject(this.unit);
		}
		protected override bool IsSameAs(IOrigin a)
		{
			RasterTransformCube obj;
			if ((obj = (a as RasterTransformCube)) == null)
			{
				return false;
			}
			return this.size == obj.size && this.unit.Equals(obj.unit);
		}
		internal RasterTransformCube(int a, UnitOfMeasure b) : base(RasterTransformCube.TypeId)
		{
			this.size = a;
			this.unit = b;
		}
		/// <summary>
		/// Used for binary decoding, which fills size and unit through Decode.
		/// </summary>
		[Constructor]
		public RasterTransformCube() : base(RasterTransformCube.TypeId)
		{
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformCube>("RasterTransform_Cube", 53);
	}
