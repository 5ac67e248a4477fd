using System;
using System.Collections.Generic;

/// <summary>
/// The image file formats: each opens a reader on a stream and a writer on a path, and is found by
/// its name, its file extension or the first bytes of its files.
/// </summary>
internal partial class ImageDefaults
{
    private static readonly List<ImageDefaults> registered = new List<ImageDefaults>();

    private readonly string[] extensions;
    private readonly byte[][] signatures;
    private readonly Func<Axes, BinaryStream, IMutableMeasurement> reader;
    private readonly Func<FilePath, IApplicable> writer;

    private ImageDefaults(string name, string[] extensions, byte[][] signatures, Func<Axes, BinaryStream, IMutableMeasurement> reader, Func<FilePath, IApplicable> writer)
        : this(name)
    {
        this.extensions = extensions;
        this.signatures = signatures;
        this.reader = reader;
        this.writer = writer;
        registered.Add(this);
    }

    public static readonly ImageDefaults Bmp = new ImageDefaults("BMP", new[] { "bmp" }, new[] { new byte[] { 0x42, 0x4D } },
        (axes, stream) => new BmpFileReader(axes, stream), path => new BmpWriter(path));

    /// <summary>TGA files have no leading signature; they are known by extension only.</summary>
    public static readonly ImageDefaults Tga = new ImageDefaults("TGA", new[] { "tga" }, null,
        (axes, stream) => new TgaImageReader(axes, stream), path => new TgaWriter(path));

    public static readonly ImageDefaults Pxb = new ImageDefaults("PXB", new[] { "pxb" }, new[] { new byte[] { 0x89, 0x50, 0x58, 0x42 } },
        (axes, stream) => RasterExtensions2.OpenCursor(ColorBuffer.FromStream(stream)), path => new FileReferenceWriter(path));

    public static readonly ImageDefaults Dds = new ImageDefaults("DDS", new[] { "dds" }, new[] { new byte[] { 0x44, 0x44, 0x53, 0x20 } },
        (axes, stream) => new DdsFileReader(axes, Orientation.Default, stream), null);

    public static readonly ImageDefaults twy = new ImageDefaults("JPEG", new[] { "jpg", "jpeg" }, new[] { new byte[] { 0xFF, 0xD8, 0xFF } },
        (axes, stream) => new JpegImageReader(stream, axes), null);

    public static readonly ImageDefaults txd = new ImageDefaults("TIFF", new[] { "tif", "tiff" }, new[] { new byte[] { 0x49, 0x49, 0x2A, 0x00 }, new byte[] { 0x4D, 0x4D, 0x00, 0x2A } },
        (axes, stream) => new TiffRasterReader(axes, stream), null);

    public static readonly ImageDefaults Indexed = new ImageDefaults("GIF", new[] { "gif" }, new[] { new byte[] { 0x47, 0x49, 0x46, 0x38 } },
        (axes, stream) => new GifImageReader(axes, stream), null);

    public static ImageDefaults txc => Tga;

    /// <summary>Chooses the format of each file: by extension for writers, by first bytes (then extension) for readers.</summary>
    public static readonly ImageDefaults Default = new ImageDefaults("auto");

    /// <summary>The format that picks a writer from the extension of the path.</summary>
    public static ImageDefaults Writer => Default;

    /// <summary>The format of the given name (case ignored); Default for null or "auto".</summary>
    public static ImageDefaults Parse(string name)
    {
        if (string.IsNullOrEmpty(name) || string.Equals(name, Default.Name, StringComparison.OrdinalIgnoreCase))
            return Default;
        foreach (ImageDefaults format in registered)
            if (string.Equals(format.Name, name, StringComparison.OrdinalIgnoreCase))
                return format;
        return null;
    }

    /// <summary>The format whose extension the path has, or null.</summary>
    public static ImageDefaults FromExtension(FilePath path)
    {
        string extension = path == null ? "" : path.GetExtension('.');
        foreach (ImageDefaults format in registered)
            if (Array.Exists(format.extensions, e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase)))
                return format;
        return null;
    }

    /// <summary>The format whose signature the header starts with, or null.</summary>
    public static ImageDefaults FromHeader(byte[] header, int length)
    {
        foreach (ImageDefaults format in registered)
        {
            if (format.signatures == null)
                continue;
            foreach (byte[] signature in format.signatures)
            {
                int i = 0;
                while (i < signature.Length && i < length && header[i] == signature[i])
                    i++;
                if (i == signature.Length)
                    return format;
            }
        }
        return null;
    }

    /// <summary>A writer of this format for the given file.</summary>
    public IApplicable CreateWriter(FilePath path)
    {
        ImageDefaults format = writer == null && this == Default ? FromExtension(path) : this;
        if (format == null || format.writer == null)
            throw new ArgumentException("No image writer for " + path);
        return format.writer(path);
    }

    public IApplicable Apply(FilePath path) => CreateWriter(path);

    /// <summary>Opens a reader of this format on the data; Default looks at the first bytes, then the extension.</summary>
    public IMutableMeasurement CreateImage(IFlagged data, Axes axes)
    {
        ImageDefaults format = this;
        if (reader == null)
        {
            format = Detect(data);
            if (format == null || format.reader == null)
                throw new ArgumentException("Unknown image format: " + data.Path);
        }
        return format.reader(axes, data.OpenStream());
    }

    /// <summary>
    /// The texels stored in the data for the face, for formats that store texels (DDS); null for
    /// the others, whose images are read pixel by pixel.
    /// </summary>
    public SampleLevel FindImage(IFlagged data, Orientation orientation)
    {
        ImageDefaults format = this;
        if (reader == null)
        {
            format = Detect(data);
        }
        if (format != Dds)
            return null;
        DdsFileReader texels = new DdsFileReader(Axes.Buffered, orientation, data.OpenStream());
        try
        {
            SampleLevel level = texels.image;
            texels.image = null;
            return level;
        }
        finally
        {
            texels.Dispose();
        }
    }

    /// <summary>The format of the data by its first bytes, else by the extension of its path; null when unknown.</summary>
    private static ImageDefaults Detect(IFlagged data)
    {
        byte[] header = new byte[4];
        int length = 0;
        BinaryStream probe = data.OpenStream();
        try
        {
            int value;
            while (length < header.Length && (value = probe.ReadByte()) >= 0)
                header[length++] = (byte)value;
        }
        finally
        {
            probe.Dispose();
        }
        return FromHeader(header, length) ?? FromExtension(data.Path);
    }
}
