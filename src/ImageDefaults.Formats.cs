using System;

/// <summary>
/// The image file formats: a chain of file nodes headed by <see cref="Formats"/> ("auto"). Each
/// format is found by its name, its file extension or the first bytes of its files, opens a
/// reader on the data and (BMP, TGA, PXB) a writer on a path; the head picks the format of each file.
/// </summary>
internal partial class ImageDefaults : FileNode
{
    /// <summary>The head of the chain, the group of all formats; declared first so that the formats can join it.</summary>
    public static readonly ImageDefaults Formats = new ImageDefaults("auto", null, null, null, null);

    public static readonly ImageDefaults Bmp = new ImageDefaults("BMP", new[] { "bmp" }, new[] { new byte[] { 0x42, 0x4D } },
        (axes, data) => new BmpFileReader(axes, data.OpenStream()), path => new BmpWriter(path));

    /// <summary>TGA files have no leading signature; they are known by extension only.</summary>
    public static readonly ImageDefaults Tga = new ImageDefaults("TGA", new[] { "tga" }, null,
        (axes, data) => new TgaImageReader(axes, data.OpenStream()), path => new TgaWriter(path));

    public static readonly ImageDefaults Pxb = new ImageDefaults("PXB", new[] { "pxb" }, new[] { new byte[] { 0x89, 0x50, 0x58, 0x42 } },
        (axes, data) => RasterExtensions2.OpenCursor(ColorBuffer.FromStream(data.OpenStream())), path => new FileReferenceWriter(path));

    public static readonly ImageDefaults Dds = new ImageDefaults("DDS", new[] { "dds" }, new[] { new byte[] { 0x44, 0x44, 0x53, 0x20 } },
        (axes, data) => new DdsFileReader(axes, Orientation.Default, data.OpenStream()), null);

    public static readonly ImageDefaults Jpeg = new ImageDefaults("JPEG", new[] { "jpg", "jpeg" }, new[] { new byte[] { 0xFF, 0xD8, 0xFF } },
        (axes, data) => new JpegImageReader(data.OpenStream(), axes), null);

    public static readonly ImageDefaults Tiff = new ImageDefaults("TIFF", new[] { "tif", "tiff" }, new[] { new byte[] { 0x49, 0x49, 0x2A, 0x00 }, new byte[] { 0x4D, 0x4D, 0x00, 0x2A } },
        (axes, data) => new TiffRasterReader(axes, data.OpenStream()), null);

    public static readonly ImageDefaults Indexed = new ImageDefaults("GIF", new[] { "gif" }, new[] { new byte[] { 0x47, 0x49, 0x46, 0x38 } },
        (axes, data) => new GifImageReader(axes, data.OpenStream()), null);

    /// <summary>Radiance RGBE files, which start with the line "#?RADIANCE".</summary>
    public static readonly ImageDefaults Hdr = new ImageDefaults("HDR", new[] { "hdr" }, new[] { new byte[] { 0x23, 0x3F, 0x52, 0x41, 0x44, 0x49, 0x41, 0x4E, 0x43, 0x45 } },
        (axes, data) => new HdrImageReader(data, axes), null);

    /// <summary>Chooses the format of each file: by extension for writers, by first bytes (then extension) for readers.</summary>
    public static ImageDefaults Default => Formats;

    /// <summary>The format that picks a writer from the extension of the path.</summary>
    public static ImageDefaults Writer => Formats;

    /// <summary>
    /// The formats in chain order (Formats heads them). The imaging code has readers for eight
    /// formats only, so Format9 and Format10 name the head again.
    /// </summary>
    public static ImageDefaults Format1 => Bmp;
    public static ImageDefaults Format2 => Tga;
    public static ImageDefaults Format3 => Pxb;
    public static ImageDefaults Format4 => Dds;
    public static ImageDefaults Format5 => Jpeg;
    public static ImageDefaults Format6 => Tiff;
    public static ImageDefaults Format7 => Indexed;
    public static ImageDefaults Format8 => Hdr;
    public static ImageDefaults Format9 => Formats;
    public static ImageDefaults Format10 => Formats;

    public readonly string Name;

    private readonly string[] extensions;
    private readonly byte[][] signatures;
    private readonly Func<Axes, IFlagged, IMutableMeasurement> reader;
    private readonly Func<FilePath, IApplicable> writer;

    /// <summary>A format with extensions joins the chain of <see cref="Formats"/>; without them it is the head.</summary>
    private ImageDefaults(string name, string[] extensions, byte[][] signatures, Func<Axes, IFlagged, IMutableMeasurement> reader, Func<FilePath, IApplicable> writer)
        : base(name, name, null, name, extensions == null)
    {
        Name = name;
        this.extensions = extensions;
        this.signatures = signatures;
        this.reader = reader;
        this.writer = writer;
        if (extensions != null)
            AddChild(Formats);
    }

    /// <summary>The longest signature; the head, the longest of its chain.</summary>
    public override int MaxDepth
    {
        get
        {
            if (signatures == null)
                return base.MaxDepth;
            int depth = 0;
            foreach (byte[] signature in signatures)
                depth = Math.Max(depth, signature.Length);
            return depth;
        }
    }

    /// <summary>Whether a file (not a directory) with the extension has this format; the head asks its chain.</summary>
    public override bool Matches(string extension, bool directory = false)
    {
        if (extensions == null)
            return base.Matches(extension, directory);
        return !directory && Array.Exists(extensions, e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
    }

    public override bool ContainsName(string name)
    {
        return extensions == null ? base.ContainsName(name) : string.Equals(Name, name, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Whether the bytes from the position start with one of the signatures.</summary>
    protected override bool OnRender(ByteBuffer buffer)
    {
        if (signatures == null)
            return false;
        foreach (byte[] signature in signatures)
        {
            int i = 0;
            while (i < signature.Length && i < buffer.Remaining && (byte)buffer.GetByteAt(buffer.Position + i) == signature[i])
                i++;
            if (i == signature.Length)
                return true;
        }
        return false;
    }

    /// <summary>The format of the given name (case ignored); Formats for null or "auto".</summary>
    public static ImageDefaults Parse(string name)
    {
        if (string.IsNullOrEmpty(name) || string.Equals(name, Formats.Name, StringComparison.OrdinalIgnoreCase))
            return Formats;
        return (ImageDefaults)Formats.FindByName(name);
    }

    /// <summary>The format whose extension the path has, or null.</summary>
    public static ImageDefaults FromExtension(FilePath path)
    {
        return (ImageDefaults)Formats.FindNodeByKey(path == null ? "" : path.GetExtension('.'));
    }

    /// <summary>The format whose signature the header starts with, or null.</summary>
    public static ImageDefaults FromHeader(byte[] header, int length)
    {
        ByteBuffer buffer = ByteBuffer.WrapBytes(header, 0, length);
        try
        {
            return (ImageDefaults)Formats.FindNode(buffer);
        }
        finally
        {
            buffer.Dispose();
        }
    }

    /// <summary>A writer of this format for the given file.</summary>
    public IApplicable CreateWriter(FilePath path)
    {
        ImageDefaults format = writer == null && this == Formats ? FromExtension(path) : this;
        if (format == null || format.writer == null)
            throw new ArgumentException("No image writer for " + path);
        return format.writer(path);
    }

    public IApplicable Apply(FilePath path) => CreateWriter(path);

    /// <summary>Opens a reader of this format on the data; Formats looks at the first bytes, then the extension.</summary>
    public IMutableMeasurement CreateImage(IFlagged data, Axes axes)
    {
        ImageDefaults format = this;
        if (reader == null)
        {
            format = Detect(data);
            if (format == null || format.reader == null)
                throw new ArgumentException("Unknown image format: " + data.Path);
        }
        return format.reader(axes, data);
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
        byte[] header = new byte[Formats.MaxDepth];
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
