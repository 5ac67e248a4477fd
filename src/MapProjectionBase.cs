/// <summary>
/// Base for map projection factories that build ITransformPair objects between raster grids.
/// Compose calls Blend, which picks one of four hook methods based on whether each grid is a cube
/// or a rect. A hook a subclass does not override returns null, and Compose then throws a
/// GeorefException listing the supported shape pairs chosen by ProjectionKind. Static factories
/// create the Mercator and Plate Carree subclasses, and Descriptor exposes their config serializer.
/// </summary>
abstract class MapProjectionBase : ITransformSource, IFactory
{
    public abstract ConfigValue ToConfig();
    protected abstract int ProjectionKind { get; }

    public static IBinder<ITransformSource> Descriptor => ProjectionSerializer.Instance.GetInstance();
    /// <summary>
    /// Defaults to null, and the setter throws the value away.
    /// </summary>
    public virtual ICopyable Metadata { get => default; set {} }
    [HotPath, Factory]
    public static ITransformSource CreateMercator() => new MercatorProjection();
    [HotPath, Factory]
    public static ITransformSource CreatePlateCaree(double longitude = -180, double latitudeTop = 90, double latitudeBottom = -90) =>
        new PlateCareeProjection(longitude, latitudeTop, latitudeBottom);
    public ITransformPair Compose(
        RasterGridPosition source, RasterGridPosition target, bool reversed = false, bool pixelCentered = false)
    {
        ITransformPair projection = Blend(source, target, reversed, pixelCentered);
        if (projection != null)
        {
            return projection;
        }
        string valid;
        // ProjectionKind only chooses the text of the error message; it plays no part in which
        // hook Blend calls.
        switch (this.ProjectionKind)
        {
            case 1:
                valid = "RECT..RECT";
                break;
            case 2:
                valid = "RECT..CUBE";
                break;
            case 3:
                valid = "RECT..(RECT|CUBE)";
                break;
            case 4:
                valid = "CUBE..CUBE";
                break;
            case 5:
                valid = "(RECT..RECT)|(CUBE..CUBE)";
                break;
            case 6:
                valid = "CUBE..(RECT|CUBE)";
                break;
            case 7:
                valid = "(RECT|CUBE)..(RECT|CUBE)";
                break;
            default:
                valid = "n/a";
                break;
        }
        throw GeorefException.Create("MapProjectionFactory.CreateMapProjection",
            TextBuilder.CreateFormatter("invalid raster projection #..#, valid ones are: #").
                Arg3(source.Shape == SwitchState.Cube ? "CUBE" : "RECT").
                Arg2(target.Shape == SwitchState.Cube ? "CUBE" : "RECT").
                Arg1(valid));
    }
    public ITransformPair Blend(
        RasterGridPosition source, RasterGridPosition target, bool reversed = false, bool pixelCentered = false)
    {
        ITransformPair projection = null;
        // For matching shapes, reversed swaps source and target and passes true on to the hook.
        if (source.Shape == target.Shape)
        {
            if (source.Shape == SwitchState.Cube)
            {
                if (reversed)
                {
                    projection = CreateCubeToCube(target, source, true);
                }
                else
                {
                    projection = CreateCubeToCube(source, target, false);
                }
            }
            else
            {
                if (reversed)
                {
                    projection = CreateRectToRect(target, source, true, pixelCentered);
                }
                else
                {
                    projection = CreateRectToRect(source, target, false, pixelCentered);
                }
            }
        }
        else if (reversed ? target.Shape == SwitchState.Rect : source.Shape == SwitchState.Rect)
        {
            projection = source.Shape == SwitchState.Rect
                ? CreateRectToCube(source, target, pixelCentered)
                : CreateRectToCube(target, source, pixelCentered);
        }
        else if (reversed ? target.Shape == SwitchState.Cube : source.Shape == SwitchState.Cube)
        {
            projection = source.Shape == SwitchState.Cube
                ? CreateCubeToRect(source, target, pixelCentered)
                : CreateCubeToRect(target, source, pixelCentered);
        }
        // Null when the chosen hook is not overridden; Compose turns that into an exception.
        return projection;
    }
    /// <summary>
    /// Each hook returns null by default, which means this factory does not support that shape
    /// pair.
    /// </summary>
    [Hook]
    protected virtual ITransformPair CreateCubeToCube(
        RasterGridPosition source, RasterGridPosition target, bool reversed) => default;
    [Hook]
    protected virtual ITransformPair CreateCubeToRect(
        RasterGridPosition source, RasterGridPosition target, bool pixelCentered) => default;
    [Hook]
    protected virtual ITransformPair CreateRectToCube(
        RasterGridPosition source, RasterGridPosition target, bool pixelCentered) => default;
    [Hook]
    protected virtual ITransformPair CreateRectToRect(
        RasterGridPosition source, RasterGridPosition target, bool reversed, bool pixelCentered) => default;
}
