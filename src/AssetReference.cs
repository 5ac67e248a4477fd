
/// <summary>
/// Points at an image stored at a byte offset inside a file and decodes it only on demand:
/// CreateTextureBuffer opens the file, seeks to the offset and reads a SampleLevel, and Enter
/// copies that level into a new ColorBuffer and disposes the level. Identity is path plus offset,
/// hashed once in the constructor.
/// </summary>
internal sealed class AssetReference : TextureSource
{
    private readonly FilePath path;

    private readonly int hashCode;

    private readonly long offset;

    public override ConfigValue ToConfig()
    {
        // The guid string is built from the offset and its bitwise complement, so one offset
        // always yields the same guid.
        return TextureSchema.Instance.Get().ReferenceSchema.Defaults().NewInstance()
            .SetPath("path", path)
            .SetString("guid", new Guid128(offset, ~offset).ToString())
            .Resolve(this);
    }

    public override bool Equals(IComparableKey other)
    {
        if ((object)other == this)
            return true;
        AssetReference reference;
        if ((reference = other as AssetReference) == null)
            return false;
        // The cached hashes are compared first as a cheap rejection before the offset and path
        // checks.
        if (hashCode != reference.hashCode)
            return false;
        return offset == reference.offset && path.Equals(reference.path);
    }

    public override int GetHashCode()
    {
        return hashCode;
    }

    public override ColorBuffer Enter()
    {
        SampleLevel level = CreateTextureBuffer();
        try
        {
            ColorBuffer buffer = ColorBuffer.Create(level.Width, level.Height);
            level.WriteRegion(buffer, 0, 0);
            return buffer;
        }
        finally
        {
            level.Dispose();
        }
    }

    public override SampleLevel CreateTextureBuffer()
    {
        BinaryStream input = ((BufferedByteStream)PathExtensions.CreateFile(path, FileFlags.Read)).ToBinaryStream(65536, true);
        try
        {
            input.Position = offset;
            return SampleLevel.Read(input.AsStream(), true);
        }
        finally
        {
            input.Dispose();
        }
    }

    internal AssetReference(FilePath path, long offset)
    {
        this.path = path;
        this.offset = offset;
        int hash = HashCodeCombiner.CombineObject(path, 1889702672);
        hash = HashCodeCombiner.CombineLong(offset, hash);
        hashCode = hash;
    }
}
