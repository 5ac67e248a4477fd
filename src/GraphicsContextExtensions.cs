/// <summary>
/// Convenience wrappers over a graphics context: CreateBuffer splits a size into width and height,
/// Bind splits a point into X and Y, and Use applies the resource bindings built from a node.
/// CreateTexture loads an image and builds a cube texture from it. The NegativeZ face is computed
/// first, and the device picks a pixel format from it; that face also fixes the cube size and level
/// count. Every other orientation in the PositiveX to NegativeZ range is converted to that same
/// format and copied in, and each face is disposed once copied.
/// </summary>
internal static class GraphicsContextExtensions
{
    [Configure]
    public static IContainerNode CreateBuffer(this IElementNode context, Size2 size, SurfaceFlags flags, long memory = 0L, float scale = 1f, int samples = 0) =>
        context.CreateSurface(size.Width, size.Height, flags, memory, scale, samples);

    [Configure]
    public static IRasterNode CreateTexture(this IElementNode context, FilePath path)
    {
        var source = ImageLoader.Load(path, (ImageDefaults)null, true);
        IRasterNode texture;
        PixelFormat format;

        var face = source.Compute(Orientation.NegativeZ, null, 0, true);
        var flag = face.Flag;

        format = context.Device.ChooseFormat(face.Format, flag, null);
        face = face.ConvertTo(format, flag);

        texture = context.CreateCubeTexture(face.Width, format, face.LevelCount, true);
        texture.CopyFace(face, Orientation.NegativeZ, 0, 0);
        face.Dispose();

        for (var orientation = Orientation.PositiveX; orientation <= Orientation.NegativeZ; orientation++)
        {
            if (orientation == Orientation.NegativeZ)
                continue;

            face = source.Compute(orientation, null, 0, true).ConvertTo(format, flag);
            texture.CopyFace(face, orientation, 0, 0);
            face.Dispose();
        }

        return texture;
    }

    public static void Bind(this IElementNode context, IRenderGroup group, Point point) =>
        context.BindAt(group, point.X, point.Y);

    [MemberTag]
    public static void Use(this IElementNode context, IContainerNode node) =>
        context.Apply(ResourceBindings.From(node));
}
