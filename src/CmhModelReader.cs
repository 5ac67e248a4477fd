/// <summary>
/// Reads a CMH model file into a tree of ModelNode objects. ReadModel opens the source stream,
/// checks the signature and version, then calls ReadNode on the root offset, which pulls in
/// sections, materials, textures and child nodes through the file offsets stored in each record.
/// Every reader saves the stream position, seeks, reads and restores it, so the caller resumes
/// where it was. Each kind of record is cached by its offset, so data referenced from several
/// places becomes one shared object.
/// </summary>
internal sealed class CmhModelReader : ModelReaderBase
{
    private ConfigHashMap<long, ITypeRef> sections;

    private ConfigHashMap<long, IStyleSheet> materials;

    private ConfigHashMap<long, ModelNode> nodes;

    private ConfigHashMap<long, DrawCall> drawCalls;

    /// <summary>
    /// ReadNode interleaves reads through this reader with direct stream reads, so the field order
    /// in the file must be followed exactly.
    /// </summary>
    private BinaryStream2 valueReader;

    [Borrowed]
    private BinaryStream stream;

    private ConfigHashMap<long, IScopeNode> textures;

    /// <summary>
    /// Header version, accepted from 1 to 5; it selects the base vertex field (5), unit maps (4 and
    /// up) and the material layout (5).
    /// </summary>
    private int version;

    public override ConfigValue ToConfig()
    {
        return CmhModelFormat.Instance.Get().ReaderSchema.Defaults().NewInstance()
            .SetPath("path", Source.Path)
            .Resolve(this);
    }

    public override void WriteData(ErrorCollector errors)
    {
        // Same condition that makes ReadModel throw, reported as an error instead.
        if (!Source.IsFlagged)
            errors.AddError("data", ConfigMessageFactory.NotAvailable(), null);
    }

    protected override void ReleaseResources()
    {
        if (stream != null)
        {
            stream.Dispose();
            stream = null;
        }
        sections = null;
        materials = null;
        nodes = null;
        drawCalls = null;
        valueReader = null;
        textures = null;
        base.ReleaseResources();
    }

    protected override IModelNode ReadModel()
    {
        if (!Source.IsFlagged)
            throw ArchiveIoException.ForInvalidPath("ModelFormat_Cmh_Reader.DoReadModel", Source.Path.ToString());
        stream = Source.OpenStream();
        ArchiveIoException.ThrowIfCannotSeek(stream);
        valueReader = ShapeFormat.CreateValueReader(stream);
        // The file must start with this fixed 64-bit signature; anything else is an invalid CMH
        // file.
        if (stream.ReadInt64() != 727905342476608393L)
            throw CreateFormatError("ModelFormat_Cmh_Reader.DoReadModel");
        version = (int)ArrayUtil.ReadPackedLong(stream);
        if (version < 1)
            throw CreateFormatError("ModelFormat_Cmh_Reader.DoReadModel");
        // Versions below 1 are malformed; those above 5 are reported as unsupported, with the
        // version number.
        if (version > 5)
            throw ArchiveIoException.ForUnsupported("ModelFormat_Cmh_Reader.DoReadModel", Source.Path, "CMH", TextBuilder.CreateParser("version #").AppendNumber(version, NumberStyle.Default));
        return ReadNode(stream.ReadInt64());
    }

    internal CmhModelReader(IFlagged source) : base(source, ParseOptions.None)
    {
        sections = new ConfigHashMap<long, ITypeRef>(
            ArrayUtil.LongEquality,
            ArrayUtil.LongHash,
            12
        );
        materials = new ConfigHashMap<long, IStyleSheet>(
            ArrayUtil.LongEquality,
            ArrayUtil.LongHash,
            12
        );
        nodes = new ConfigHashMap<long, ModelNode>(
            ArrayUtil.LongEquality,
            ArrayUtil.LongHash,
            12
        );
        drawCalls = new ConfigHashMap<long, DrawCall>(
            ArrayUtil.LongEquality,
            ArrayUtil.LongHash,
            12
        );
        textures = new ConfigHashMap<long, IScopeNode>(
            ArrayUtil.LongEquality,
            ArrayUtil.LongHash,
            12
        );
    }

    private ArchiveIoException CreateFormatError(string source)
    {
        return ArchiveIoException.ForInvalidFile(source, Source.Path, "CMH", null);
    }

    /// <summary>
    /// The packed count comes first; a count of zero or less returns PrimitiveRange.Empty and reads
    /// no mode, start or indexed byte.
    /// </summary>
    private PrimitiveRange ReadRange()
    {
        int count;
        if ((count = (int)ArrayUtil.ReadPackedLong(stream)) > 0)
        {
            int mode = (int)ArrayUtil.ReadPackedLong(stream);
            int start = (int)ArrayUtil.ReadPackedLong(stream);
            bool indexed = stream.ReadByte() != 0;
            int baseVertex;
            // Only indexed ranges in version 5 files store a base vertex, and a negative stored
            // value is clamped, so -4 becomes 0.
            if (indexed && version >= 5)
                baseVertex = MathUtil.Max(0, (int)ArrayUtil.ReadPackedLong(stream));
            else
                baseVertex = 0;
            return new PrimitiveRange(
                (LayoutMode)mode,
                start,
                count,
                indexed,
                baseVertex
            );
        }
        return PrimitiveRange.Empty;
    }

    private ITypeRef ReadSection(long offset)
    {
        if (offset < 0L)
            return null;
        {
            ITypeRef section;
            if ((section = sections.GetOrDefault(offset, null)) != null)
                return section;
            // Only the layout is read: vertex and index data are skipped so that their counts and
            // offsets can be recorded in the SectionImpl.
            stream.PushPosition();
            stream.Position = offset;
            NameFlags flags = CmhFlags.ToNameFlags((int)ArrayUtil.ReadPackedLong(stream));
            int vertexCount = (int)ArrayUtil.ReadPackedLong(stream);
            long vertexOffset = stream.Position;
            // Positions take 12 bytes per vertex and each optional stream follows in this fixed
            // order; for example, 10 vertices with only Normal set skip 120 plus 120 bytes before
            // the index count.
            stream.Skip(12 * vertexCount);
            if ((flags & NameFlags.DoublePrecision) != 0)
                stream.Skip(12 * vertexCount);
            if ((flags & NameFlags.Normal) != 0)
                stream.Skip(12 * vertexCount);
            if ((flags & NameFlags.Tangent) != 0)
                stream.Skip(12 * vertexCount);
            if ((flags & NameFlags.Binormal) != 0)
                stream.Skip(12 * vertexCount);
            if ((flags & NameFlags.TexCoord0) != 0)
                stream.Skip(4 * vertexCount);
            if ((flags & NameFlags.TexCoord1) != 0)
                stream.Skip(8 * vertexCount);
            if ((flags & NameFlags.TexCoord2) != 0)
                stream.Skip(8 * vertexCount);
            int indexCount;
            long indexOffset;
            // A zero or negative index count means unindexed geometry, marked by an index offset
            // of -1.
            if ((indexCount = (int)ArrayUtil.ReadPackedLong(stream)) > 0)
            {
                indexOffset = stream.Position;
                stream.Skip(4 * indexCount);
            }
            else
                indexOffset = -1L;
            stream.PopPosition();
            section = new SectionImpl(
                stream.Path,
                vertexCount,
                flags,
                vertexOffset,
                indexCount,
                indexOffset
            );
            sections.Put(offset, section);
            return section;
        }
    }

    private IStyleSheet ReadMaterial(long offset)
    {
        if (offset < 0L)
            return null;
        {
            IStyleSheet cached;
            if ((cached = materials.GetOrDefault(offset, null)) != null)
                return cached;
            stream.PushPosition();
            stream.Position = offset;
            Material material = new Material();
            // Version 5 gives each parameter a channel, mapping and texture header before its
            // values; BaseColor reads four floats, while Emissive, Reflectivity and Translucency
            // read three.
            if (version >= 5)
            {
                ReadParameter(material.BaseColor, true);
                ReadParameter(material.Displacement);
                ReadParameter(material.Emissive, false);
                ReadParameter(material.Glossiness);
                material.LineThickness = stream.ReadSingle();
                ReadParameter(material.Metalness);
                ReadParameter(material.Normal);
                ReadParameter(material.Occlusion);
                ReadParameter(material.Opacity);
                ReadParameter(material.Reflectivity, false);
                material.Refraction = stream.ReadSingle();
                ReadParameter(material.Roughness);
                ReadParameter(material.Specularity);
                ReadParameter(material.Translucency, false);
                ReadParameter(material.Transmission);
            }
            else
            {
                // Older files store colors as packed 64-bit values and textures as plain offsets.
                // Metalness, roughness, specularity, transmission, line thickness and refraction
                // are not read.
                material.BaseColor.Value = Color.FromPacked(stream.ReadInt64());
                material.BaseColor.Texture = ReadTexture(stream.ReadInt64());
                material.Displacement.Value = stream.ReadSingle();
                material.Displacement.Texture = ReadTexture(stream.ReadInt64());
                material.Emissive.Value = Color.FromPacked(stream.ReadInt64());
                material.Emissive.Texture = ReadTexture(stream.ReadInt64());
                material.Glossiness.Value = stream.ReadSingle();
                material.Glossiness.Texture = ReadTexture(stream.ReadInt64());
                material.Normal.Texture = ReadTexture(stream.ReadInt64());
                material.Occlusion.Texture = ReadTexture(stream.ReadInt64());
                material.Opacity.Texture = ReadTexture(stream.ReadInt64());
                material.Reflectivity.Value = Color.FromPacked(stream.ReadInt64());
                material.Reflectivity.Texture = ReadTexture(stream.ReadInt64());
                material.Translucency.Value = Color.FromPacked(stream.ReadInt64());
                material.Translucency.Texture = ReadTexture(stream.ReadInt64());
            }
            stream.PopPosition();
            materials.Put(offset, material);
            return material;
        }
    }

    private void ReadParameterHeader(IFrameState parameter)
    {
        // One byte for the channel, one byte converted to a mapping, then an 8-byte texture
        // offset, where a negative offset gives no texture.
        parameter.Channel = stream.ReadByte();
        parameter.Mapping = CmhFlags.ToMapping(stream.ReadByte());
        parameter.Map = ReadTexture(stream.ReadInt64());
    }

    private void ReadParameter(MaterialParameter<float> parameter)
    {
        ReadParameterHeader(parameter);
        parameter.Value = stream.ReadSingle();
    }

    private void ReadParameter(
        MaterialParameter<Color> parameter,
        bool hasAlpha
    )
    {
        ReadParameterHeader(parameter);
        float red = stream.ReadSingle();
        float green = stream.ReadSingle();
        float blue = stream.ReadSingle();
        // Without alpha only three floats are read and alpha is set to 1.
        float alpha = hasAlpha ? stream.ReadSingle() : 1f;
        parameter.Value = new Color(red, green, blue, alpha);
    }

    private IModelNode ReadNode(long offset)
    {
        ModelNode node;
        if ((node = nodes.GetOrDefault(offset, null)) != null)
            return node;
        stream.PushPosition();
        stream.Position = offset;
        // The node is cached before its fields are read, so a child offset that points back at an
        // ancestor returns the partly built node instead of recursing without end.
        nodes.Put(offset, node = new ModelNode());
        int count;
        // A negative length means no name. Otherwise the length is checked against the bytes left
        // in the stream before allocating, so a corrupt length fails as a format error.
        if ((count = (int)ArrayUtil.ReadPackedLong(stream)) >= 0)
        {
            if (count > stream.AsStream().Length - stream.Position)
                throw CreateFormatError("ModelFormat_Cmh_Reader.DoReadModel");
            ByteBuffer buffer = ByteBuffer.Allocate(count);
            try
            {
                stream.ReadBytes(buffer);
                buffer.Flip();
                node.Name = TextEncoding.Utf8.GetString(buffer);
            }
            finally
            {
                buffer.Dispose();
            }
        }
        long bits = ArrayUtil.ReadPackedLong(stream);
        // A non-negative value holds the flags of one inline draw call; a negative value n encodes
        // a draw call list of length -1 - n, so -3 means two draw calls.
        if (bits >= 0L)
        {
            ViewFlags defaultFlags;
            // Before version 5, FlipWinding is the default and the XOR below toggles it, so an old
            // file with FlipWinding set in its bits ends with that flag cleared.
            if (version < 5)
                defaultFlags = ViewFlags.FlipWinding;
            else
                defaultFlags = ViewFlags.None;
            node.Flags = CmhFlags.ToScanFlags((int)bits);
            DrawCall drawCall = new DrawCall();
            drawCall.Geometry = ReadSection(stream.ReadInt64());
            drawCall.Material = ReadMaterial(stream.ReadInt64());
            drawCall.Flags = CmhFlags.ToViewFlags((int)bits) ^ defaultFlags;
            drawCall.Layer = CmhFlags.ToLayer((int)bits);
            // In this form the unit sits between the draw call offsets and its range, so the read
            // order must stay as written.
            node.Unit = (UnitOfMeasure)(object)valueReader.ReadObject();
            drawCall.Batch = ReadRange();
            // A draw call that matches the empty default (no geometry, material, extra flags,
            // layer or range) is not added.
            if (drawCall.Geometry != null || drawCall.Material != null || drawCall.Flags != defaultFlags || drawCall.Layer != 0 || !drawCall.Batch.Equals(PrimitiveRange.Empty))
                node.Add(drawCall);
            // One trailing byte follows the single draw call form and is skipped unread.
            stream.Skip(1L);
        }
        else
        {
            count = (int)(-1L - bits);
            bits = ArrayUtil.ReadPackedLong(stream);
            node.Flags = CmhFlags.ToScanFlags((int)bits);
            node.Unit = (UnitOfMeasure)(object)valueReader.ReadObject();
            // In old files the node's view flags, with winding toggled, are ORed into every draw
            // call; version 5 adds nothing.
            ViewFlags extraFlags = version < 5 ? CmhFlags.ToViewFlags((int)bits) ^ ViewFlags.FlipWinding : ViewFlags.None;
            for (int i = 0; i < count; i++)
            {
                long position = stream.Position;
                bits = ArrayUtil.ReadPackedLong(stream);
                // In version 5 a negative n refers back to the draw call that started at position
                // -1 - n (-101 means position 100). That instance is shared, not copied, and
                // nothing is added if none was cached there.
                if (version >= 5 && bits < 0L)
                {
                    DrawCall shared;
                    if ((shared = drawCalls.GetOrDefault(-1L - bits, null)) != null)
                        node.Add(shared);
                }
                else
                {
                    DrawCall drawCall = new DrawCall();
                    if (version >= 5)
                        drawCalls.Put(position, drawCall);
                    drawCall.Flags = CmhFlags.ToViewFlags((int)bits) | extraFlags;
                    drawCall.Layer = CmhFlags.ToLayer((int)bits);
                    drawCall.Geometry = ReadSection(stream.ReadInt64());
                    drawCall.Material = ReadMaterial(stream.ReadInt64());
                    drawCall.Batch = ReadRange();
                    node.Add(drawCall);
                }
            }
        }
        if ((node.Flags & ScanFlags.HasBounds) != 0)
            node.SetBounds(ShapeFormat.ReadBounds(stream.AsStream()));
        if (version >= 4)
        {
            node.SourceUnits = UnitMap.Serializer.Read(valueReader);
            node.TargetUnits = UnitMap.Serializer.Read(valueReader);
        }
        // A positive count stores each child transform as an encoded BlendMode that is decoded and
        // split into an Affine3d. A negative count -k stores k children with explicit translation,
        // rotation and a double scale. Zero means no children.
        if ((count = (int)ArrayUtil.ReadPackedLong(stream)) > 0)
        {
            for (int i = 0; i < count; i++)
            {
                IModelNode child = ReadNode(stream.ReadInt64());
                BlendMode encoded = BlendMode.Serializer.Read(valueReader);
                node.Add(child, Affine3d.Decompose(MatrixCodec.Decode(encoded)));
            }
        }
        else if (count < 0)
        {
            count = -count;
            for (int i = 0; i < count; i++)
            {
                IModelNode child = ReadNode(stream.ReadInt64());
                Vector3 translation = Vector3.Serializer.Read(valueReader);
                Matrix3 rotation = Matrix3.Serializer.Read(valueReader);
                double scale = stream.ReadDouble();
                node.Add(child, new Affine3d(translation, rotation, scale));
            }
        }
        // Restoring the position lets the parent's loop read its next child offset after this
        // recursive call.
        stream.PopPosition();
        return node;
    }

    /// <summary>
    /// No image data is read here; an AssetReference to this file and offset is cached, and it
    /// decodes the image only when its buffer is requested.
    /// </summary>
    private IScopeNode ReadTexture(long offset)
    {
        if (offset < 0L)
            return null;
        {
            IScopeNode texture;
            if ((texture = textures.GetOrDefault(offset, null)) != null)
                return texture;
            texture = new AssetReference(
                stream.Path,
                offset
            );
            textures.Put(offset, texture);
            return texture;
        }
    }
}
