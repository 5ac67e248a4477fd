/// <summary>
/// Base class for mappings between pixel space and map space. Project goes from pixel to map, and
/// Sample goes from map back to pixel.
/// </summary>
internal abstract class RasterTransform : SerializableBase, IOrigin, ISerializable, System.IEquatable<IOrigin>, IFactory
{
    public abstract ConfigValue ToConfig();

    public abstract Vector3 Sample(double p0, double p1);

    public abstract Point2 Project(double p0, double p1, double p2 = 0d);

    protected abstract bool IsSameAs(IOrigin p0);

    public static IBinder<IOrigin> Registry
    {
        get
        {
            return RasterSchemaRegistry.Instance.GetInstance();
        }
    }

    [Hook]
    public virtual Matrix3 Matrix
    {
        get
        {
            return Matrix3.Undefined;
        }
    }

    public virtual int Size
    {
        get
        {
            return 0;
        }
    }

    [Factory]
    public static IOrigin CreateBarycentric(Point2 a, Point2 b, Point2 x, Point2 y, Point2 @as, Point2 by)
    {
        return new RasterTransformBarycentric(a, b, x, y, @as, by);
    }

    [Factory]
    public static IOrigin CreateCube(int a = 1073741824, UnitOfMeasure b = null)
    {
        if (b == null)
        {
            return new RasterTransformCube(a, UnitOfMeasure.Degree);
        }
        return new RasterTransformCube(a, b);
    }

    [Factory]
    public static IOrigin CreateFromExtent(double a, double b, double x, double y, int @as = 1073741824, int by = 0, int @do = 0, 
        int @if = 0)
    {
        // A y count of 0 means use the x count, which keeps pixels square over a square extent.
        if (by == 0)
        {
            by = @as;
        }
        // The scale is the extent divided by the pixel count. For example, -180..180 over 360
        // columns gives 1 per pixel, and a reversed y range gives a negative scale.
        return RasterTransform.CreateTiepointScale(new Point2((double)@do, (double)@if), new Point2(a, b), new Point2((x - a) / (double)@as, 
            (y - b) / (double)by));
    }

    [Factory]
    public static IOrigin CreateTiepointScale(Point2 a, Point2 b, Point2 x)
    {
        // Solves map = raster * scale + offset at the tiepoint, so offset = map - raster * scale.
        return RasterTransform.CreateAffine(x.X, 0.0, b.X - a.X * x.X, 0.0, x.Y, b.Y - a.Y * x.Y);
    }

    [Factory]
    public static IOrigin CreateAffine(double a, double b, double x, double y, double @as, double by)
    {
        return new RasterTransformAffine(a, b, x, y, @as, by);
    }

    public bool Equals(IOrigin other)
    {
        if (object.ReferenceEquals(other, this))
        {
            return true;
        }
        if (other == null)
        {
            return false;
        }
        return this.IsSameAs(other);
    }

    public IOrigin WithAngle(Orientation a)
    {
        // Faces exist only for cube transforms, which are the only transforms with a nonzero Size.
        if (this.Size == 0)
        {
            return this;
        }
        return new RasterTransformFace(this, a);
    }

    public virtual IOrigin Translate(double a, double b)
    {
        // Cube transforms ignore shifts; other transforms are wrapped in an offset decorator.
        if ((a == 0.0 && b == 0.0) || this.Size > 0)
        {
            return this;
        }
        return new RasterTransformOffset(this, a, b);
    }

    public virtual IOrigin Offset(double a, double b)
    {
        // A scale of 1 in both axes, or a cube transform, returns this unchanged.
        if ((a == 1.0 && b == 1.0) || this.Size > 0)
        {
            return this;
        }
        return new RasterTransformScale(this, a, b);
    }

    [Hook]
    public virtual IOrigin WithSize(int a)
    {
        return this;
    }
    protected RasterTransform(ReadContext a) : base(a)
    {
    }
    public static readonly IOrigin Identity = new RasterTransformAffine(1.0, 0.0, 0.0, 0.0, 1.0, 0.0);
}
