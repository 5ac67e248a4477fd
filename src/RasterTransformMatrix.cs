/// <summary>
/// A general 3x3 pixel-to-map matrix whose results are limited to an extent; points outside the
/// extent come back as Invalid.
/// </summary>
internal sealed class RasterTransformMatrix : RasterTransform
	{
		private Rect2d extent;
		/// <summary>
		/// Cached so Sample does not have to invert the matrix on each call. It is kept in step
		/// through SetMatrix.
		/// </summary>
		private Matrix3 inverse;
		private Matrix3 matrix;

		public override ConfigValue ToConfig()
		{
			return RasterSchemaRegistry.Instance.GetInstance().ProjectType.CreateValue().NewInstance().SetChild("matrix", MatrixCodec.Matrix3Format.ToValue(this.matrix)).Resolve(this);
		}
		public Rect2d Extent
		{
			set
			{
				this.extent = value;
			}
		}
		public override Matrix3 Matrix
		{
			get
			{
				return this.matrix;
			}
		}
		public RasterTransformMatrix() : base(RasterTransformMatrix.TypeId)
		{
			this.inverse = Matrix3.Identity;
			this.matrix = Matrix3.Identity;
			this.extent = Rect2d.Unbounded;
		}
		public override ISerializable Decode(int a, BinaryStream2 b)
		{
			Matrix3 value1 = Matrix3.Codec.Read(b);
			Rect2d value = Rect2d.Serializer.Read(b);
			this.SetMatrix(value1);
			this.Extent = value;
			return this;
		}
		public override Vector3 Sample(double a, double b)
		{
			// The extent test is applied to the map point before inverting, whereas Project tests
			// its result.
			if (!this.extent.Contains(a, b))
			{
				return Vector3.Invalid;
			}
			return Converter.ToVector3(this.inverse.Transform(a, b, 1.0));
		}
		public override Point2 Project(double a, double b, double x = 0.0)
		{
			Point2 result = this.matrix.Transform(a, b, 1.0);
			if (!this.extent.Contains(result))
			{
				return Point2.Invalid;
			}
			return result;
		}
		public override void Encode(int a, BinaryStream2 b)
		{
			Matrix3.Codec.Write(b, this.matrix);
			Rect2d.Serializer.Write(b, this.extent);
		}
		public void SetMatrix(Matrix3 a)
		{
			this.matrix = a;
			this.inverse = a.Inverse;
		}
		protected override bool IsSameAs(IOrigin a)
		{
			RasterTransformMatrix obj;
			if ((obj = (a as RasterTransformMatrix)) == null)
			{
				return false;
			}
			// Only the inverses are compared; the extent is not part of equality.
			return this.inverse.ApproxEquals(obj.inverse);
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformMatrix>("RasterTransformMatrix", 50);
	}
