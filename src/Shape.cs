/// <summary>
/// A heightmap brush shape that applies one sample or a set of samples.
/// </summary>
internal sealed partial class Shape : SerializableBase, IItemFactory<Shape>, IColumnItem, IFactory
{
    /// <summary>
    /// Falloff is never negative; the constructor clamps it to at least 0.
    /// </summary>
    private double _falloff;

    private int _layer;

    private IVectorShape _shape;

    /// <summary>
    /// The tile queue is built lazily and cached. The With/Create methods return new shapes rather
    /// than changing this one, so the cache is not reused across different shapes.
    /// </summary>
    private IRouteQueue<HeightmapRegion> _tiles;

    private Sample _sample;

    private ChannelIndex _samples;

    /// <summary>
    /// Gets the type binder of shapes.
    /// </summary>
    public static IBinder<Shape> Type => ShapeDescriptor.Instance.GetInstance();

    /// <summary>
    /// Converts this shape to a configuration value.
    /// </summary>
    /// <returns>The configuration value.</returns>
    public ConfigValue ToConfig()
    {
        ConfigValue config = ShapeDescriptor.Instance.GetInstance().Definition.GetTemplate().NewInstance().SetConfigured("shape", _shape).SetNumber("falloff", _falloff).SetLong("layer", (long)_layer);
        Sample[] samples;
        // A sample set is written out sample by sample. A single sample becomes a one-element
        // array.
        if (_samples != null)
        {
            samples = new Sample[_samples.Count];
            for (int i = 0; i < samples.Length; i++)
            {
                samples[i] = _samples.Fetch(i);
            }
        }
        else
        {
            samples = new Sample[1];
            samples[0] = _sample;
        }

        config.SetChild("samples", Sample.Serializer.ToDocumentArray(samples));
        return config.Resolve(this);
    }

    /// <summary>
    /// Gets the falloff.
    /// </summary>
    public double Falloff => _falloff;

    /// <summary>
    /// Gets the layer.
    /// </summary>
    public int Layer => _layer;

    /// <summary>
    /// Gets the vector shape.
    /// </summary>
    public IVectorShape VectorShape => _shape;

    /// <summary>
    /// Gets the queue of heightmap tiles that this shape covers.
    /// </summary>
    public IRouteQueue<HeightmapRegion> Tiles
    {
        get
        {
            if (_tiles == null)
            {
                // The factory depends on whether this shape holds one sample or a sample set.
                IRouteFactory<HeightmapRegion> factory = _samples == null ? ShapeBase.Create(_sample, _falloff) : ShapeBase.Create(_samples, _falloff);
                _tiles = factory.CreateQueue(_shape);
            }

            return _tiles;
        }
    }

    /// <summary>
    /// Creates a shape that applies a set of samples.
    /// </summary>
    /// <param name="shape">The vector shape.</param>
    /// <param name="samples">The samples.</param>
    /// <param name="falloff">The falloff.</param>
    /// <param name="layer">The layer.</param>
    /// <returns>The shape.</returns>
    [Factory]
    public static Shape FromSamples(IVectorShape shape, ChannelIndex samples, double falloff, int layer = 0)
    {
        return new Shape(shape, Sample.Empty, samples, falloff, layer);
    }

    /// <summary>
    /// Creates a shape that applies a single sample.
    /// </summary>
    /// <param name="shape">The vector shape.</param>
    /// <param name="sample">The sample.</param>
    /// <param name="falloff">The falloff.</param>
    /// <param name="layer">The layer.</param>
    /// <returns>The shape.</returns>
    [Factory]
    public static Shape FromSample(IVectorShape shape, Sample sample, double falloff, int layer = 0)
    {
        return new Shape(shape, sample, null, falloff, layer);
    }

    /// <summary>
    /// Reads the shape from the specified stream.
    /// </summary>
    /// <param name="version">The version.</param>
    /// <param name="stream">The stream.</param>
    /// <returns>This shape.</returns>
    public override ISerializable Decode(int version, BinaryStream2 stream)
    {
        _layer = stream.ReadInt32();
        _shape = (IVectorShape)stream.ReadObject();
        _falloff = stream.ReadDouble();
        // A negative count marks a single sample. Otherwise it is the length of the sample arrays
        // that follow.
        int count = stream.ReadInt32();
        if (count < 0)
        {
            _sample = Sample.SerializerInstance.Read(stream);
            _samples = null;
        }
        else
        {
            // A sample set needs a shape, and cannot hold more samples than the shape's rank.
            if (_shape == null || count > _shape.Rank)
            {
                throw new System.IO.InvalidDataException("Sample count does not match the rank of the shape.");
            }

            // The flags select which channel arrays follow. The arrays are read in the order
            // coverage, elevation, texture, material, and each must match the order used in
            // Encode.
            BufferOptions options = (BufferOptions)stream.ReadInt32();
            _samples = new ChannelIndex(count, options);
            if (_samples.Coverages != null)
            {
                stream.ReadInt32Array(_samples.Coverages, 0, count);
            }

            if (_samples.Elevations != null)
            {
                stream.ReadInt32Array(_samples.Elevations, 0, count);
            }

            if (_samples.Textures != null)
            {
                stream.ReadInt64Array(_samples.Textures, 0, count);
            }

            if (_samples.Materials != null)
            {
                stream.ReadInt64Array(_samples.Materials, 0, count);
            }
        }

        return this;
    }

    /// <summary>
    /// Returns a shape with the specified falloff.
    /// </summary>
    /// <param name="falloff">The falloff.</param>
    /// <returns>The shape.</returns>
    public Shape WithFalloff(double falloff)
    {
        // Returns this shape when nothing changes, so the cached tile queue is kept.
        if (MathUtil.NearlyEqual(falloff, _falloff))
        {
            return this;
        }

        // The new shape shares the sample arrays with this one.
        return new Shape(_shape, _sample, _samples, falloff, _layer);
    }

    /// <summary>
    /// Returns a shape on the specified layer.
    /// </summary>
    /// <param name="layer">The layer.</param>
    /// <returns>The shape.</returns>
    public Shape Create(int layer)
    {
        if (layer == _layer)
        {
            return this;
        }

        return new Shape(_shape, _sample, _samples, _falloff, layer);
    }

    /// <summary>
    /// Returns a shape whose vector shape is translated into the specified coordinate system.
    /// </summary>
    /// <param name="coordinates">The coordinate system.</param>
    /// <param name="value">The value.</param>
    /// <returns>The shape.</returns>
    public Shape CreateAt(CoordinateSystem coordinates, double value = 0d)
    {
        return CreateFrom(_shape.Translate(coordinates, value));
    }

    /// <summary>
    /// Returns a shape whose vector shape is rotated by the specified value.
    /// </summary>
    /// <param name="value">The value.</param>
    /// <returns>The shape.</returns>
    public Shape CreateScaled(double value = 0d)
    {
        return CreateFrom(_shape.Rotate(value));
    }

    /// <summary>
    /// Returns a shape with the specified vector shape.
    /// </summary>
    /// <param name="shape">The vector shape.</param>
    /// <returns>The shape, or <c>null</c> if <paramref name="shape" /> is <c>null</c>.</returns>
    public Shape CreateFrom(IVectorShape shape)
    {
        if (shape == null)
        {
            return null;
        }

        // The same vector shape instance returns this shape unchanged.
        if ((object)shape == (object)_shape)
        {
            return this;
        }

        return new Shape(shape, _sample, _samples, _falloff, _layer);
    }

    /// <summary>
    /// Writes the shape to the specified stream.
    /// </summary>
    /// <param name="version">The version.</param>
    /// <param name="stream">The stream.</param>
    public override void Encode(int version, BinaryStream2 stream)
    {
        stream.WriteInt32(_layer);
        stream.WriteObject(_shape);
        stream.WriteDouble(_falloff);
        if (_samples == null)
        {
            // -1 tells Decode that a single sample follows.
            stream.WriteInt32(-1);
            Sample.SerializerInstance.Write(stream, _sample);
            return;
        }

        // The count written is the shape's rank, not the sample count. Decode rejects counts above
        // the rank.
        int count = _shape.Rank;
        stream.WriteInt32(count);
        // The written flags tell Decode which arrays to allocate and read, in the same order as
        // here.
        stream.WriteInt32((int)_samples.Flags);
        if (_samples.Coverages != null)
        {
            stream.WriteInt32Array(_samples.Coverages, 0, count);
        }

        if (_samples.Elevations != null)
        {
            stream.WriteInt32Array(_samples.Elevations, 0, count);
        }

        if (_samples.Textures != null)
        {
            stream.WriteInt64Array(_samples.Textures, 0, count);
        }

        if (_samples.Materials != null)
        {
            stream.WriteInt64Array(_samples.Materials, 0, count);
        }
    }

    /// <summary>
    /// Gets a value indicating whether the samples of this shape have full coverage.
    /// </summary>
    internal bool IsEmpty
    {
        get
        {
            // A single sample reports whether it has full coverage.
            if (_samples == null)
            {
                return _sample.IsFullCoverage;
            }

            // A sample set checks the first rank samples. A set without a coverage array counts as
            // fully covered.
            return _samples.IsFullyCovered(_shape.Rank);
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="Shape" /> class.
    /// </summary>
    [Constructor]
    public Shape()
        : base(TypeInfo)
    {
    }

    private Shape(IVectorShape shape, Sample sample, ChannelIndex samples, double falloff, int layer)
        : base(TypeInfo)
    {
        _shape = shape;
        _sample = sample;
        _samples = samples;
        // Negative falloff values are clamped to 0.
        _falloff = MathUtil.Max(0d, falloff);
        _layer = layer;
    }

    public static readonly ReadContext TypeInfo = new ComponentFormatOf<Shape>("HeightmapShape", 68);
}
