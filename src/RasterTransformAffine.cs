[Singleton]
internal sealed class RasterTransformAffine : RasterTransform
	{
		private double m11;
		private double inv11;
		private double m12;
		private double inv12;
		private double m13;
		private double inv13;
		private double m21;
		private double inv21;
		private double m22;
		private double inv22;
		private double m23;
		private double inv23;

		public override ConfigValue ToConfig()
		{
			// An identity transform is written as the bare registry type, with no fields.
			if (this.inv11 == 1.0 && this.inv12 == 0.0 && this.inv13 == 0.0 && this.inv21 == 0.0 && this.inv22 == 1.0 && this.inv23 == 0.0)
			{
				return RasterTransform.Registry.Name.CreateValue();
			}
			// With no rotation or shear the transform is written as a tiepoint at raster origin
			// (0,0), whose map point is the translation.
			if (this.m12 == 0.0 && this.m21 == 0.0)
			{
				return RasterSchemaRegistry.Instance.GetInstance().TiepointScaleType.CreateValue().NewInstance().SetChild("raster", Converter.Point2Format.ToValue(Point2.Zero)).SetChild("map", Converter.Point2Format.ToValue(new Point2(this.m13, this.m23))).SetChild("scale", Converter.Point2Format.ToValue(new Point2(this.m11, this.m22))).Resolve(this);
			}
			return RasterSchemaRegistry.Instance.GetInstance().MatrixType.CreateValue().NewInstance().SetNumber("a", this.m11).SetNumber("b", this.m12).SetNumber("d", this.m13).SetNumber("e", this.m21).SetNumber("f", this.m22).SetNumber("h", this.m23).Resolve(this);
		}
		public override Matrix3 Matrix
		{
			get
			{
				return new Matrix3(this.m11, this.m12, this.m13, this.m21, this.m22, this.m23, 0.0, 0.0, 1.0);
			}
		}
		public override ISerializable Decode(int a, BinaryStream2 b)
		{
			this.m11 = b.ReadDouble();
			this.m12 = b.ReadDouble();
			this.m13 = b.ReadDouble();
			this.m21 = b.ReadDouble();
			this.m22 = b.ReadDouble();
			this.m23 = b.ReadDouble();
			this.ComputeInverse();
			return this;
		}
		public override Vector3 Sample(double a, double b)
		{
			return new Vector3(this.inv11 * a + this.inv12 * b + this.inv13, this.inv21 * a + this.inv22 * b + this.inv23, 0.0);
		}
		public override IOrigin Translate(double a, double b)
		{
			if (a == 0.0 && b == 0.0)
			{
				return this;
			}
			// Shifting by (a,b) in pixel units moves the map origin by the matrix applied to
			// (a,b); the linear part is unchanged.
			return new RasterTransformAffine(this.m11, this.m12, this.m13 + a * this.m11 + b * this.m12, this.m21, this.m22, this.m23 + a * this.m21 + b * this.m22);
		}
		public override IOrigin Offset(double a, double b)
		{
			if (a == 1.0 && b == 1.0)
			{
				return this;
			}
			// Multiplies the pixel-x column by a and the pixel-y column by b, so scaling applies
			// in pixel space and the origin stays fixed.
			return new RasterTransformAffine(this.m11 * a, this.m12 * b, this.m13, this.m21 * a, this.m22 * b, this.m23);
		}
		public override Point2 Project(double a, double b, double x = 0.0)
		{
			return new Point2(this.m11 * a + this.m12 * b + this.m13, this.m21 * a + this.m22 * b + this.m23);
		}
		public override void Encode(int a, BinaryStream2 b)
		{
			b.WriteDouble(this.m11);
			b.WriteDouble(this.m12);
			b.WriteDouble(this.m13);
			b.WriteDouble(this.m21);
			b.WriteDouble(this.m22);
			b.WriteDouble(this.m23);
		}
		protected override bool IsSameAs(IOrigin a)
		{
			RasterTransformAffine obj;
			if ((obj = (a as RasterTransformAffine)) == null)
			{
				return false;
			}
			return MathUtil.ApproxEquals(this.m11, obj.m11) && MathUtil.ApproxEquals(this.m12, obj.m12) && MathUtil.ApproxEquals(this.m13, obj.m13) && MathUtil.ApproxEquals(this.m21, obj.m21) && MathUtil.ApproxEquals(this.m22, obj.m22) && MathUtil.ApproxEquals(this.m23, obj.m23);
		}
		[Constructor]
		public RasterTransformAffine() : base(RasterTransformAffine.TypeId)
		{
			this.m11 = (this.inv11 = (this.m22 = (this.inv22 = 1.0)));
		}
		internal RasterTransformAffine(double a, double b, double x, double y, double @as, double by) : base(RasterTransformAffine.TypeId)
		{
			this.m11 = a;
			this.m12 = b;
			this.m13 = x;
			this.m21 = y;
			this.m22 = @as;
			this.m23 = by;
			this.ComputeInverse();
		}
		internal void ComputeInverse()
		{
			// A zero determinant, as in a singular matrix, makes num infinite and the inverse
			// non-finite; no error is raised.
			double num = 1.0 / (this.m11 * this.m22 - this.m21 * this.m12);
			this.inv11 = this.m22 * num;
			this.inv12 = -this.m12 * num;
			this.inv13 = (this.m12 * this.m23 - this.m22 * this.m13) * num;
			this.inv21 = -this.m21 * num;
			this.inv22 = this.m11 * num;
			this.inv23 = (-this.m11 * this.m23 + this.m21 * this.m13) * num;
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformAffine>("RasterTransform_Affine", 51);
	}
