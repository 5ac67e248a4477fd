/// <summary>
/// Holds a 2x3 affine matrix that Project applies to pixel (x,y) to get map coordinates, plus a
/// cached inverse that Sample uses for the reverse direction. The parameterised constructor and
/// Decode both set the six coefficients and end in ComputeInverse, so the cache matches them.
/// Translate and Offset return new instances with adjusted coefficients. ToConfig picks the most
/// compact schema form, and IsSameAs compares the forward coefficients within a tolerance.
/// </summary>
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
			// An identity inverse means an identity forward matrix, and such a transform exports
			// as the bare base value with no subtype fields.
			if (this.inv11 == 1.0 && this.inv12 == 0.0 && this.inv13 == 0.0 && this.inv21 == 0.0 && this.inv22 == 1.0 && this.inv23 == 0.0)
			{
				return RasterTransform.Registry.Name.CreateValue();
			}
			// With no rotation or shear terms the matrix fits the tiepoint-scale form, which
			// Deserialize turns back into the same six coefficients.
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
		public override ISerializable Decode(int version, BinaryStream2 stream)
		{
			// Read order matches Encode. The inverse is not stored, so it must be recomputed here
			// before Sample is used.
			this.m11 = stream.ReadDouble();
			this.m12 = stream.ReadDouble();
			this.m13 = stream.ReadDouble();
			this.m21 = stream.ReadDouble();
			this.m22 = stream.ReadDouble();
			this.m23 = stream.ReadDouble();
			this.ComputeInverse();
			return this;
		}
		public override Vector3 Sample(double x, double y)
		{
			return new Vector3(this.inv11 * x + this.inv12 * y + this.inv13, this.inv21 * x + this.inv22 * y + this.inv23, 0.0);
		}
		public override IOrigin Translate(double x, double y)
		{
			if (x == 0.0 && y == 0.0)
			{
				return this;
			}
			// Shifting by (x,y) in pixel units moves the map origin by the matrix applied to
			// (x,y); the linear part is unchanged.
			return new RasterTransformAffine(this.m11, this.m12, this.m13 + x * this.m11 + y * this.m12, this.m21, this.m22, this.m23 + x * this.m21 + y * this.m22);
		}
		public override IOrigin Offset(double x, double y)
		{
			if (x == 1.0 && y == 1.0)
			{
				return this;
			}
			// Multiplies the pixel-x column by x and the pixel-y column by y, so scaling applies
			// in pixel space and the origin stays fixed.
			return new RasterTransformAffine(this.m11 * x, this.m12 * y, this.m13, this.m21 * x, this.m22 * y, this.m23);
		}
		public override Point2 Project(double x, double y, double z = 0.0)
		{
			return new Point2(this.m11 * x + this.m12 * y + this.m13, this.m21 * x + this.m22 * y + this.m23);
		}
		public override void Encode(int version, BinaryStream2 stream)
		{
			stream.WriteDouble(this.m11);
			stream.WriteDouble(this.m12);
			stream.WriteDouble(this.m13);
			stream.WriteDouble(this.m21);
			stream.WriteDouble(this.m22);
			stream.WriteDouble(this.m23);
		}
		protected override bool IsSameAs(IOrigin other)
		{
			RasterTransformAffine affine;
			if ((affine = (other as RasterTransformAffine)) == null)
			{
				return false;
			}
			// Only another affine transform can match, even if a transform of a different class
			// describes the same mapping.
			return MathUtil.ApproxEquals(this.m11, affine.m11) && MathUtil.ApproxEquals(this.m12, affine.m12) && MathUtil.ApproxEquals(this.m13, affine.m13) && MathUtil.ApproxEquals(this.m21, affine.m21) && MathUtil.ApproxEquals(this.m22, affine.m22) && MathUtil.ApproxEquals(this.m23, affine.m23);
		}
		[Constructor]
		public RasterTransformAffine() : base(RasterTransformAffine.TypeId)
		{
			// Starts as the identity: the diagonal and its inverse are 1 and every other
			// coefficient defaults to 0, so Sample works without calling ComputeInverse.
			this.m11 = (this.inv11 = (this.m22 = (this.inv22 = 1.0)));
		}
		internal RasterTransformAffine(double m11, double m12, double m13, double m21, double m22, double m23) : base(RasterTransformAffine.TypeId)
		{
			this.m11 = m11;
			this.m12 = m12;
			this.m13 = m13;
			this.m21 = m21;
			this.m22 = m22;
			this.m23 = m23;
			this.ComputeInverse();
		}
		internal void ComputeInverse()
		{
			// A zero determinant, as in a singular matrix, makes invDet infinite and the inverse
			// non-finite; no error is raised.
			double invDet = 1.0 / (this.m11 * this.m22 - this.m21 * this.m12);
			// Example: m11 = m22 = 2, m13 = 10 and the rest 0 give invDet 0.25, inv11 0.5 and
			// inv13 = (0 - 20) x 0.25 = -5. Sample(30, y) then returns x 10, and Project(10, y)
			// returns 30.
			this.inv11 = this.m22 * invDet;
			this.inv12 = -this.m12 * invDet;
			this.inv13 = (this.m12 * this.m23 - this.m22 * this.m13) * invDet;
			this.inv21 = -this.m21 * invDet;
			this.inv22 = this.m11 * invDet;
			this.inv23 = (-this.m11 * this.m23 + this.m21 * this.m13) * invDet;
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformAffine>("RasterTransform_Affine", 51);
	}
