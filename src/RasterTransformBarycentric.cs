/// <summary>
/// Maps pixels to map coordinates through barycentric weights over three tiepoint pairs. The
/// mapping is affine, so Matrix can represent it exactly.
/// </summary>
[Singleton]
internal sealed class RasterTransformBarycentric : RasterTransform
	{
		private double mapAcX;
		private double mapAcY;
		private Point2 mapA;
		private Point2 mapB;
		private Point2 mapC;
		private Matrix3 matrix;
		private double mapBaX;
		private double mapBaY;
		private double mapInvDet;
		private double rasterAcX;
		private double rasterAcY;
		private Point2 rasterA;
		private Point2 rasterB;
		private Point2 rasterC;
		private double rasterBaX;
		private double rasterBaY;
		private double rasterInvDet;

		public override ConfigValue ToConfig()
		{
			return RasterSchemaRegistry.Instance.GetInstance().BarycentricType.CreateValue().NewInstance().SetChild("rasterA", Converter.Point2Format.ToValue(this.rasterA)).SetChild("mapA", Converter.Point2Format.ToValue(this.mapA)).SetChild("rasterB", Converter.Point2Format.ToValue(this.rasterB)).SetChild("mapB", Converter.Point2Format.ToValue(this.mapB)).SetChild("rasterC", Converter.Point2Format.ToValue(this.rasterC)).SetChild("mapC", Converter.Point2Format.ToValue(this.mapC)).Resolve(this);
		}
		public override Matrix3 Matrix
		{
			get
			{
				return this.matrix;
			}
		}
		public override ISerializable Decode(int a, BinaryStream2 b)
		{
			this.rasterA = Point2.Codec.Read(b);
			this.mapA = Point2.Codec.Read(b);
			this.rasterB = Point2.Codec.Read(b);
			this.mapB = Point2.Codec.Read(b);
			this.rasterC = Point2.Codec.Read(b);
			this.mapC = Point2.Codec.Read(b);
			this.ComputeCoefficients();
			return this;
		}
		public override Vector3 Sample(double a, double b)
		{
			// num is the weight of C and num2 is the weight of B; A takes the remainder, so the
			// three weights sum to 1.
			double num = (this.mapBaX * (b - this.mapA.Y) - this.mapBaY * (a - this.mapA.X)) * this.mapInvDet;
			double num2 = (this.mapAcX * (b - this.mapC.Y) - this.mapAcY * (a - this.mapC.X)) * this.mapInvDet;
			double num3 = 1.0 - num2 - num;
			return new Vector3(this.rasterA.X * num3 + this.rasterB.X * num2 + this.rasterC.X * num, this.rasterA.Y * num3 + this.rasterB.Y * num2 + this.rasterC.Y * num, 0.0);
		}
		public override IOrigin Translate(double a, double b)
		{
			if (a == 0.0 && b == 0.0)
			{
				return this;
			}
			// Shifting moves the raster tiepoints while the map tiepoints stay fixed.
			return new RasterTransformBarycentric(this.rasterA.Translate(a, b), this.mapA, this.rasterB.Translate(a, b), this.mapB, this.rasterC.Translate(a, b), this.mapC);
		}
		public override IOrigin Offset(double a, double b)
		{
			if (a == 1.0 && b == 1.0)
			{
				return this;
			}
			// The raster points are divided by the factor so that the map-space effect matches the
			// affine Offset. A factor of 0 gives infinities.
			a = 1.0 / a;
			b = 1.0 / b;
			return new RasterTransformBarycentric(this.rasterA.Scale(a, b), this.mapA, this.rasterB.Scale(a, b), this.mapB, this.rasterC.Scale(a, b), this.mapC);
		}
		public override Point2 Project(double a, double b, double x = 0.0)
		{
			double num = (this.rasterBaX * (b - this.rasterA.Y) - this.rasterBaY * (a - this.rasterA.X)) * this.rasterInvDet;
			double num2 = (this.rasterAcX * (b - this.rasterC.Y) - this.rasterAcY * (a - this.rasterC.X)) * this.rasterInvDet;
			double num3 = 1.0 - num2 - num;
			return new Point2(this.mapA.X * num3 + this.mapB.X * num2 + this.mapC.X * num, this.mapA.Y * num3 + this.mapB.Y * num2 + this.mapC.Y * num);
		}
		public override void Encode(int a, BinaryStream2 b)
		{
			Point2.Codec.Write(b, this.rasterA);
			Point2.Codec.Write(b, this.mapA);
			Point2.Codec.Write(b, this.rasterB);
			Point2.Codec.Write(b, this.mapB);
			Point2.Codec.Write(b, this.rasterC);
			Point2.Codec.Write(b, this.mapC);
		}
		protected override bool IsSameAs(IOrigin a)
		{
			RasterTransformBarycentric obj;
			return (obj = (a as RasterTransformBarycentric)) != null && this.mapA.ApproxEquals(obj.mapA) && this.mapB.ApproxEquals(obj.mapB) && this.mapC.ApproxEquals(obj.mapC) && this.rasterA.ApproxEquals(obj.rasterA) && this.rasterB.ApproxEquals(obj.rasterB) && this.rasterC.ApproxEquals(obj.rasterC);
		}
		[Constructor]
		public RasterTransformBarycentric() : base(RasterTransformBarycentric.TypeId)
		{
			this.matrix = Matrix3.Undefined;
		}
		internal RasterTransformBarycentric(Point2 a, Point2 b, Point2 x, Point2 y, Point2 @as, Point2 by) : base(RasterTransformBarycentric.TypeId)
		{
			this.rasterA = a;
			this.mapA = b;
			this.rasterB = x;
			this.mapB = y;
			this.rasterC = @as;
			this.mapC = by;
			this.matrix = Matrix3.Undefined;
			this.ComputeCoefficients();
		}
		private void ComputeCoefficients()
		{
			this.rasterAcX = this.rasterA.X - this.rasterC.X;
			this.rasterAcY = this.rasterA.Y - this.rasterC.Y;
			this.rasterBaX = this.rasterB.X - this.rasterA.X;
			this.rasterBaY = this.rasterB.Y - this.rasterA.Y;
			// Collinear raster points make the determinant 0 and the inverse infinite, and Project
			// then yields non-finite values.
			this.rasterInvDet = 1.0 / (this.rasterBaY * this.rasterAcX - this.rasterBaX * this.rasterAcY);
			this.mapAcX = this.mapA.X - this.mapC.X;
			this.mapAcY = this.mapA.Y - this.mapC.Y;
			this.mapBaX = this.mapB.X - this.mapA.X;
			this.mapBaY = this.mapB.Y - this.mapA.Y;
			this.mapInvDet = 1.0 / (this.mapBaY * this.mapAcX - this.mapBaX * this.mapAcY);
			double num = this.rasterAcY + this.rasterBaY;
			double num2 = -this.rasterBaX - this.rasterAcX;
			double num3 = this.rasterAcX * this.rasterC.Y;
			double num4 = this.rasterAcY * this.rasterC.X;
			double num5 = this.rasterBaX * this.rasterA.Y;
			double num6 = this.rasterBaY * this.rasterA.X;
			// 1/rasterInvDet brings back the determinant so the constant term shares the common
			// rasterInvDet factor.
			double num7 = 1.0 / this.rasterInvDet + num3 - num4 + num5 - num6;
			double num8 = num6 - num5;
			double num9 = num4 - num3;
			this.matrix = new Matrix3(this.rasterInvDet * (this.mapA.X * num - this.mapB.X * this.rasterAcY - this.mapC.X * this.rasterBaY), this.rasterInvDet * (this.mapA.X * num2 + this.mapB.X * this.rasterAcX + this.mapC.X * this.rasterBaX), this.rasterInvDet * (this.mapA.X * num7 + this.mapB.X * num9 + this.mapC.X * num8), this.rasterInvDet * (this.mapA.Y * num - this.mapB.Y * this.rasterAcY - this.mapC.Y * this.rasterBaY), this.rasterInvDet * (this.mapA.Y * num2 + this.mapB.Y * this.rasterAcX + this.mapC.Y * this.rasterBaX), this.rasterInvDet * (this.mapA.Y * num7 + this.mapB.Y * num9 + this.mapC.Y * num8), 0.0, 0.0, 1.0);
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformBarycentric>("RasterTransform_Barycentric", 52);
	}
