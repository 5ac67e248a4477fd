/// <summary>
/// Base for transforms between raster pixel coordinates and map coordinates, with static factories
/// that reduce extents and tiepoints to an affine matrix. Equals checks for the same reference and
/// for null before handing off to each subclass's IsSameAs. The base WithAngle, Translate and
/// Offset return the same instance for identity arguments or cube transforms, and otherwise wrap it
/// in a face, offset or scale decorator. Subclasses override Translate and Offset to fold the
/// change into their own coefficients.
/// </summary>
internal abstract class RasterTransform : SerializableBase, IOrigin, ISerializable, System.IEquatable<IOrigin>, IFactory
{
    public abstract ConfigValue ToConfig();

    public abstract Vector3 Sample(double x, double y);

    public abstract Point2 Project(double x, double y, double z = 0d);

    protected abstract bool IsSameAs(IOrigin other);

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

    /// <summary>
    /// Non-zero only for cube transforms. WithAngle, Translate, Offset and Raster use it to tell
    /// cube transforms apart.
    /// </summary>
    public virtual int Size
    {
        get
        {
            return 0;
        }
    }

    [Factory]
    public static IOrigin CreateBarycentric(Point2 rasterA, Point2 mapA, Point2 rasterB, Point2 mapB, Point2 rasterC, Point2 mapC)
    {
        return new RasterTransformBarycentric(rasterA, mapA, rasterB, mapB, rasterC, mapC);
    }

    [Factory]
    public static IOrigin CreateCube(int size = 1073741824, UnitOfMeasure unit = null)
    {
        if (unit == null)
        {
            return new RasterTransformCube(size, UnitOfMeasure.Degree);
        }
        return new RasterTransformCube(size, unit);
    }

    /// <summary>
    /// Example: left -180, top 90, right 180, bottom -90 and 360 columns with rows 0 give 360 rows
    /// and scale (1, -0.5), tied at pixel (0,0) to map (-180, 90).
    /// </summary>
    [Factory]
    public static IOrigin CreateFromExtent(double left, double top, double right, double bottom, int columns = 1073741824, int rows = 0, int rasterX = 0, 
        int rasterY = 0)
    {
        if (rows == 0)
        {
            rows = columns;
        }
        return RasterTransform.CreateTiepointScale(new Point2(rasterX, rasterY), new Point2(left, top), new Point2((right - left) / columns, 
            (bottom - top) / rows));
    }

    /// <summary>
    /// Solves the tiepoint into the translation. With raster (10,20), map (100,200) and scale
    /// (2,-3), m13 = 100 - 20 = 80 and m23 = 200 + 60 = 260, so Project(10,20) returns (100,200).
    /// </summary>
    [Factory]
    public static IOrigin CreateTiepointScale(Point2 raster, Point2 map, Point2 scale)
    {
        return RasterTransform.CreateAffine(scale.X, 0.0, map.X - raster.X * scale.X, 0.0, scale.Y, map.Y - raster.Y * scale.Y);
    }

    [Factory]
    public static IOrigin CreateAffine(double m11, double m12, double m13, double m21, double m22, double m23)
    {
        return new RasterTransformAffine(m11, m12, m13, m21, m22, m23);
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

    /// <summary>
    /// Transforms with Size 0 return this, so only cube transforms get a face wrapper.
    /// </summary>
    public IOrigin WithAngle(Orientation orientation)
    {
        if (this.Size == 0)
        {
            return this;
        }
        return new RasterTransformFace(this, orientation);
    }

    /// <summary>
    /// Returns this for a zero shift or a cube transform. Other transforms that do not override
    /// this method get an offset wrapper.
    /// </summary>
    public virtual IOrigin Translate(double x, double y)
    {
        if ((x == 0.0 && y == 0.0) || this.Size > 0)
        {
            return this;
        }
        return new RasterTransformOffset(this, x, y);
    }

    /// <summary>
    /// The identity here is (1,1), not (0,0), because the arguments are scale factors.
    /// </summary>
    public virtual IOrigin Offset(double x, double y)
    {
        if ((x == 1.0 && y == 1.0) || this.Size > 0)
        {
            return this;
        }
        return new RasterTransformScale(this, x, y);
    }

    [Hook]
    public virtual IOrigin WithSize(int size)
    {
        return this;
    }
    protected RasterTransform(ReadContext schema) : base(schema)
    {
    }
    /// <summary>
    /// A shared identity affine transform; its ToConfig exports the bare base value.
    /// </summary>
    public static readonly IOrigin Identity = new RasterTransformAffine(1.0, 0.0, 0.0, 0.0, 1.0, 0.0);
}
