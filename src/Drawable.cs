using System;

/// <summary>
/// An image the GUI draws: a region of a pixel buffer (an icon atlas, a logo) or of a texture slice,
/// placed at an offset inside a box of the drawable's size.
/// </summary>
internal class Drawable : ResourceBase
{
    private ColorBuffer pixels;
    private IGridCell texture;
    private readonly int frame;
    private readonly Rect region;
    private readonly Size2 size;
    private readonly Size2 offset;
    private readonly LineFlags flags;

    internal Drawable(ColorBuffer pixels, IGridCell texture, int frame, Rect region, Size2 size, Size2 offset, LineFlags flags)
    {
        this.pixels = pixels;
        this.texture = texture;
        this.frame = frame;
        this.region = region;
        this.size = size;
        this.offset = offset;
        this.flags = flags;
    }

    /// <summary>The pixels the region is read from (null for a texture slice).</summary>
    public ColorBuffer Pixels => pixels;

    /// <summary>The texture the region is read from (null for pixels in memory).</summary>
    public IGridCell Texture => texture;

    public int Frame => frame;

    /// <summary>The source rectangle in the pixels or texture.</summary>
    public Rect Region => region;

    /// <summary>Where the region's top-left corner sits inside the drawable's box.</summary>
    public Size2 Offset => offset;

    /// <summary>NoFilter: drawn with nearest sampling when scaled.</summary>
    public LineFlags Flags => flags;

    public Size2 Size => size;

    public int Width => size.Width;

    public int Height => size.Height;

    public override ValueKind Usage => ValueKind.Texture;

    public override long ByteSize => pixels == null ? 0L : 4L * region.Width * region.Height;

    protected override string DebugName => "Drawable";

    /// <summary>The whole image, read into pixels now.</summary>
    public static Drawable Load(IUnitValue image, LineFlags flags)
    {
        ColorBuffer buffer = image.Normalize().Resolve();
        Rect all = Rect.FromSize(0, 0, buffer.Width4, buffer.Height4);
        return new Drawable(buffer, null, 0, all, all.Size, Size2.Zero, flags);
    }

    /// <summary>A key that loads the image into a drawable when a render context first asks for it.</summary>
    public static IComparableKey FromImage(IUnitValue image, LineFlags flags)
    {
        return new ImageKey(image, flags);
    }

    /// <summary>One frame (layer) of a texture slice; the slice's span is its side length.</summary>
    public static Drawable FromSlice(IGridSlice slice, int frame)
    {
        Rect area = Rect.FromSize(slice.OffsetX, slice.OffsetY, slice.Span, slice.Span);
        return new Drawable(null, (IGridCell)slice.Acquire(), frame, area, area.Size, Size2.Zero, LineFlags.None);
    }

    /// <summary>A part of this drawable sharing its pixels, in a box of <paramref name="box"/> at <paramref name="at"/>.</summary>
    public Drawable Crop(Rect part, Size2 box, Size2 at)
    {
        Rect source = part.Offset(region.MinX, region.MinY);
        return new Drawable(pixels, texture == null ? null : (IGridCell)texture.Acquire(), frame, source, box, at, flags);
    }

    protected override void ReleaseResources()
    {
        if (texture != null)
        {
            texture.Dispose();
            texture = null;
        }
        pixels = null;
        base.ReleaseResources();
    }

    private sealed class ImageKey : IComparableKey
    {
        private readonly IUnitValue image;
        private readonly LineFlags flags;

        public ImageKey(IUnitValue image, LineFlags flags)
        {
            this.image = image;
            this.flags = flags;
        }

        public IGridCell Create(RenderContext context)
        {
            return Drawable.Load(image, flags);
        }

        public bool Equals(IComparableKey other)
        {
            return other is ImageKey key && key.flags == flags && key.image.Equals(image);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IComparableKey);
        }

        public override int GetHashCode()
        {
            return image.GetHashCode() * 31 + (int)flags;
        }
    }
}
