/// <summary>
/// An interleaved vertex format: elements placed one after the other, and the stride of a vertex.
/// Layouts are immutable; Add and Align return new layouts.
/// </summary>
internal partial class VertexLayout
{
    public static readonly VertexLayout Empty = new VertexLayout(new VertexElement[0], 0);

    private readonly VertexElement[] elements;
    private readonly int stride;
    private CoordWriterBase[] writers;

    private VertexLayout(VertexElement[] elements, int stride)
    {
        this.elements = elements;
        this.stride = stride;
    }

    public int ElementCount => elements.Length;

    /// <summary>The bytes of one vertex, padding included.</summary>
    public int Stride => stride;

    /// <summary>The bytes the elements take without the padding.</summary>
    public int Size
    {
        get
        {
            int size = 0;
            foreach (VertexElement element in elements)
            {
                size += element.Size;
            }
            return size;
        }
    }

    /// <summary>The bytes the elements take without the padding.</summary>
    public int PackedSize => Size;

    public VertexElement GetElement(int index) => elements[index];

    /// <summary>
    /// The writer of an element's components, made on first use and kept, so a writer attached to a
    /// stream stays attached across calls. Colour and the N usages are normalized.
    /// </summary>
    public IVertexElementWriter GetWriter(int index)
    {
        if (writers == null)
        {
            writers = new CoordWriterBase[elements.Length];
        }
        if (writers[index] == null)
        {
            VertexElement e = elements[index];
            bool normalized = e.Usage == Direction2.Color || e.Usage == Direction2.Short4N || e.Usage == Direction2.UByte4N;
            switch (e.Type)
            {
                case ColorIndex.Byte:
                case ColorIndex.SByte:
                    writers[index] = new Int8Writer(e.Type == ColorIndex.SByte, e.Count, normalized, false);
                    break;
                case ColorIndex.Short:
                case ColorIndex.UShort:
                    writers[index] = new Int16Writer(e.Type == ColorIndex.Short, e.Count, normalized, false);
                    break;
                case ColorIndex.Int:
                case ColorIndex.UInt:
                    writers[index] = new Int32Writer(e.Type == ColorIndex.Int, e.Count);
                    break;
                case ColorIndex.Int10:
                case ColorIndex.UInt10:
                    writers[index] = new Packed10BitWriter(e.Type == ColorIndex.Int10, normalized, false);
                    break;
                default:
                    writers[index] = new FloatWriter(e.Count);
                    break;
            }
        }
        return writers[index];
    }

    /// <summary>Appends the element at the end of the vertex.</summary>
    public VertexLayout Add(VertexElement element)
    {
        VertexElement[] result = new VertexElement[elements.Length + 1];
        System.Array.Copy(elements, result, elements.Length);
        result[elements.Length] = element.WithOffset(stride);
        return new VertexLayout(result, stride + element.Size);
    }

    public VertexLayout Add(Direction2 usage, ColorIndex type, int count, Permission access)
        => Add(new VertexElement(usage, type, count, access, 0));

    /// <summary>Pads the stride to a multiple of alignment.</summary>
    public VertexLayout Align(int alignment)
        => new VertexLayout(elements, (stride + alignment - 1) / alignment * alignment);

    public VertexLayout With(VertexElement element) => Add(element);

    public VertexLayout With(int alignment) => Align(alignment);
}
