/// <summary>
/// Applies a full 3x3 matrix to raster points in Project and its inverse to map points in Sample.
/// An extent in map space marks results outside it as invalid. SetMatrix keeps matrix and inverse
/// in step, and Decode calls it instead of assigning the fields.
/// </summary>
internal sealed class RasterTransformMatrix : RasterTransform
	{
		private Rect2d extent;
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
			// The extent starts unbounded, so nothing is rejected until Extent is set.
			this.extent = Rect2d.Unbounded;
		}
		public override ISerializable Decode(int version, BinaryStream2 stream)
		{
			Matrix3 matrix = Matrix3.Codec.Read(stream);
			Rect2d extent = Rect2d.Serializer.Read(stream);
			this.SetMatrix(matrix);
			this.Extent = extent;
			return this;
		}
		public override Vector3 Sample(double x, double y)
		{
			// Here the extent is tested against the incoming map point, while Project tests its
			// projected result, so both sides check map coordinates.
			if (!this.extent.Contains(x, y))
			{
				return Vector3.Invalid;
			}
			return Converter.ToVector3(this.inverse.Transform(x, y, 1.0));
		}
		public override Point2 Project(double x, double y, double z = 0.0)
		{
			Point2 result = this.matrix.Transform(x, y, 1.0);
			if (!this.extent.Contains(result))
			{
				return Point2.Invalid;
			}
			return result;
		}
		public override void Encode(int version, BinaryStream2 stream)
		{
			Matrix3.Codec.Write(stream, this.matrix);
			Rect2d.Serializer.Write(stream, this.extent);
		}
		public void SetMatrix(Matrix3 matrix)
		{
			this.matrix = matrix;
			this.inverse = matrix.Inverse;
		}
		protected override bool IsSameAs(IOrigin other)
		{
			RasterTransformMatrix transform;
			if ((transform = (other as RasterTransformMatrix)) == null)
			{
				return false;
			}
			// Only the inverse matrices are compared; the extents are not.
			return this.inverse.ApproxEquals(transform.inverse);
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformMatrix>("RasterTransformMatrix", 50);
	}
