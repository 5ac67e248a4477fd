/// <summary>
/// Maps between raster and map space through three control-point pairs. Project uses the
/// barycentric weights of a point within the raster triangle, and Sample uses its weights within
/// the map triangle. ComputeCoefficients caches the edge differences, the reciprocal determinants
/// and an equivalent affine Matrix3. It runs from the parameterised constructor and from Decode,
/// since only the six points are serialized. Translate and Offset move the raster control points
/// and leave the map points in place.
/// </summary>
[Singleton]
internal sealed class RasterTransformBarycentric : RasterTransform
	{
		/// <summary>
		/// These cache the edge vectors A-C and B-A and the reciprocal determinants for both
		/// triangles. Only ComputeCoefficients fills them.
		/// </summary>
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
		public override ISerializable Decode(int version, BinaryStream2 stream)
		{
			this.rasterA = Point2.Codec.Read(stream);
			this.mapA = Point2.Codec.Read(stream);
			this.rasterB = Point2.Codec.Read(stream);
			this.mapB = Point2.Codec.Read(stream);
			this.rasterC = Point2.Codec.Read(stream);
			this.mapC = Point2.Codec.Read(stream);
			this.ComputeCoefficients();
			return this;
		}
		public override Vector3 Sample(double x, double y)
		{
			// weightC is the weight of C and weightB is the weight of B; A takes the remainder, so the
			// three weights sum to 1.
			double weightC = (this.mapBaX * (y - this.mapA.Y) - this.mapBaY * (x - this.mapA.X)) * this.mapInvDet;
			double weightB = (this.mapAcX * (y - this.mapC.Y) - this.mapAcY * (x - this.mapC.X)) * this.mapInvDet;
			double weightA = 1.0 - weightB - weightC;
			return new Vector3(this.rasterA.X * weightA + this.rasterB.X * weightB + this.rasterC.X * weightC, this.rasterA.Y * weightA + this.rasterB.Y * weightB + this.rasterC.Y * weightC, 0.0);
		}
		public override IOrigin Translate(double x, double y)
		{
			if (x == 0.0 && y == 0.0)
			{
				return this;
			}
			// Each raster control point moves by (x,y) while its map point stays, so the pixel
			// that mapped to a given map point shifts by (x,y).
			return new RasterTransformBarycentric(this.rasterA.Translate(x, y), this.mapA, this.rasterB.Translate(x, y), this.mapB, this.rasterC.Translate(x, y), this.mapC);
		}
		public override IOrigin Offset(double x, double y)
		{
			if (x == 1.0 && y == 1.0)
			{
				return this;
			}
			// Raster control points are divided by the factors. Scaling by 2 moves a control point
			// at raster (10,4) to (5,2), so Project(p) afterwards equals the old Project(2p).
			x = 1.0 / x;
			y = 1.0 / y;
			return new RasterTransformBarycentric(this.rasterA.Scale(x, y), this.mapA, this.rasterB.Scale(x, y), this.mapB, this.rasterC.Scale(x, y), this.mapC);
		}
		public override Point2 Project(double x, double y, double z = 0.0)
		{
			// Example: raster A(0,0), B(1,0), C(0,1) with map A(10,20), B(12,20), C(10,23) gives
			// weights C 1, B 1 and A -1 at raster (1,1), so the result is (12,23). Weights outside
			// 0..1 extrapolate beyond the triangle.
			double weightC = (this.rasterBaX * (y - this.rasterA.Y) - this.rasterBaY * (x - this.rasterA.X)) * this.rasterInvDet;
			double weightB = (this.rasterAcX * (y - this.rasterC.Y) - this.rasterAcY * (x - this.rasterC.X)) * this.rasterInvDet;
			double weightA = 1.0 - weightB - weightC;
			return new Point2(this.mapA.X * weightA + this.mapB.X * weightB + this.mapC.X * weightC, this.mapA.Y * weightA + this.mapB.Y * weightB + this.mapC.Y * weightC);
		}
		public override void Encode(int version, BinaryStream2 stream)
		{
			Point2.Codec.Write(stream, this.rasterA);
			Point2.Codec.Write(stream, this.mapA);
			Point2.Codec.Write(stream, this.rasterB);
			Point2.Codec.Write(stream, this.mapB);
			Point2.Codec.Write(stream, this.rasterC);
			Point2.Codec.Write(stream, this.mapC);
		}
		protected override bool IsSameAs(IOrigin other)
		{
			RasterTransformBarycentric barycentric;
			// All six points are compared within a tolerance, and a transform of any other class
			// never matches.
			return (barycentric = (other as RasterTransformBarycentric)) != null && this.mapA.ApproxEquals(barycentric.mapA) && this.mapB.ApproxEquals(barycentric.mapB) && this.mapC.ApproxEquals(barycentric.mapC) && this.rasterA.ApproxEquals(barycentric.rasterA) && this.rasterB.ApproxEquals(barycentric.rasterB) && this.rasterC.ApproxEquals(barycentric.rasterC);
		}
		[Constructor]
		public RasterTransformBarycentric() : base(RasterTransformBarycentric.TypeId)
		{
			// Matrix stays undefined until Decode fills the points and calls ComputeCoefficients.
			this.matrix = Matrix3.Undefined;
		}
		internal RasterTransformBarycentric(Point2 rasterA, Point2 mapA, Point2 rasterB, Point2 mapB, Point2 rasterC, Point2 mapC) : base(RasterTransformBarycentric.TypeId)
		{
			this.rasterA = rasterA;
			this.mapA = mapA;
			this.rasterB = rasterB;
			this.mapB = mapB;
			this.rasterC = rasterC;
			this.mapC = mapC;
			this.matrix = Matrix3.Undefined;
			this.ComputeCoefficients();
		}
		/// <summary>
		/// Collinear raster or map points make the matching determinant zero and its reciprocal
		/// infinite; no error is raised.
		/// </summary>
		private void ComputeCoefficients()
		{
			this.rasterAcX = this.rasterA.X - this.rasterC.X;
			this.rasterAcY = this.rasterA.Y - this.rasterC.Y;
			this.rasterBaX = this.rasterB.X - this.rasterA.X;
			this.rasterBaY = this.rasterB.Y - this.rasterA.Y;
			this.rasterInvDet = 1.0 / (this.rasterBaY * this.rasterAcX - this.rasterBaX * this.rasterAcY);
			this.mapAcX = this.mapA.X - this.mapC.X;
			this.mapAcY = this.mapA.Y - this.mapC.Y;
			this.mapBaX = this.mapB.X - this.mapA.X;
			this.mapBaY = this.mapB.Y - this.mapA.Y;
			this.mapInvDet = 1.0 / (this.mapBaY * this.mapAcX - this.mapBaX * this.mapAcY);
			// num to num9 expand Project's weights into coefficients of x, y and a constant term.
			// For the constant, 1/rasterInvDet recovers the determinant itself, so Matrix gives
			// the same map point as Project for any raster point.
			double num = this.rasterAcY + this.rasterBaY;
			double num2 = -this.rasterBaX - this.rasterAcX;
			double num3 = this.rasterAcX * this.rasterC.Y;
			double num4 = this.rasterAcY * this.rasterC.X;
			double num5 = this.rasterBaX * this.rasterA.Y;
			double num6 = this.rasterBaY * this.rasterA.X;
			double num7 = 1.0 / this.rasterInvDet + num3 - num4 + num5 - num6;
			double num8 = num6 - num5;
			double num9 = num4 - num3;
			this.matrix = new Matrix3(this.rasterInvDet * (this.mapA.X * num - this.mapB.X * this.rasterAcY - this.mapC.X * this.rasterBaY), this.rasterInvDet * (this.mapA.X * num2 + this.mapB.X * this.rasterAcX + this.mapC.X * this.rasterBaX), this.rasterInvDet * (this.mapA.X * num7 + this.mapB.X * num9 + this.mapC.X * num8), this.rasterInvDet * (this.mapA.Y * num - this.mapB.Y * this.rasterAcY - this.mapC.Y * this.rasterBaY), this.rasterInvDet * (this.mapA.Y * num2 + this.mapB.Y * this.rasterAcX + this.mapC.Y * this.rasterBaX), this.rasterInvDet * (this.mapA.Y * num7 + this.mapB.Y * num9 + this.mapC.Y * num8), 0.0, 0.0, 1.0);
		}
		public static readonly ReadContext TypeId = new ComponentFormatOf<RasterTransformBarycentric>("RasterTransform_Barycentric", 52);
	}
