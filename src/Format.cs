/*
 * Defines the common base for heightmap layer formats and the factory that picks a concrete format
 * from a layer kind and render flags. CreateFormat maps one kind to a single format, and
 * ForKindMask merges the formats for every kind in a mask. Normalized then adds a coverage part
 * and turns a null or layerless result into coverage alone. A registry, built lazily, names the
 * standard formats for configuration output, and HeightmapFormatMerger lets that registry combine
 * formats and map a combined format back to registered entries.
 */
using System;

internal abstract partial class HeightmapFormat : SerializableBase, ISurface, IOptioned, ISerializable, IEquatable<ISurface>, IFactory
{
    public abstract int ChannelCount { get; }

    public abstract BufferOptions Kind { get; }

    public abstract void Render(ByteBuffer input, HeightmapRegion region, VerticalRange range);

    public abstract bool Equals(ISurface other);

    public abstract void RenderReversed(HeightmapRegion region, ByteBuffer output, VerticalRange range);

    public static IBinder<ISurface> Registry => LazyRegistry.GetInstance();

    public virtual ConfigValue ToConfig()
    {
        // Formats are serialized through the registry's name lookup; CoverageFormat overrides
        // this.
        return Registry.ToValue(this);
    }

    public virtual bool IsPassthrough
    {
        get { return false; }
    }

    [HotPath]
    [Factory]
    public static ISurface ForKind(BufferOptions kind, RenderFlags2 flags = RenderFlags2.Truecolor | RenderFlags2.Bits16)
    {
        return Normalized(CreateFormat(kind, flags));
    }

    [HotPath]
    [Factory]
    public static ISurface ForKindMask(BufferOptions mask = BufferOptions.Coverage | BufferOptions.Elevation | BufferOptions.Texture | BufferOptions.Material | BufferOptions.Displacement, RenderFlags2 flags = RenderFlags2.Truecolor | RenderFlags2.Bits16)
    {
        ISurface result = null;
        // Kinds are walked from Elevation with LayerSet.Next until None is reached. Kinds outside
        // the mask, or with no format, are skipped, and each format found is merged into the
        // running result.
        for (var kind = BufferOptions.Elevation; kind != BufferOptions.None; kind = LayerSet.Next(kind))
        {
            if ((mask & kind) == 0)
                continue;

            var format = CreateFormat(kind, flags);
            if (format == null)
                continue;

            result = result == null ? format : HeightmapFormatExtensions.Merge(result, format);
        }

        return Normalized(result);
    }

    [HotPath]
    [Factory]
    public static ISurface Normalized(ISurface surface)
    {
        // A surface with no elevation, texture, material or displacement part, or a null one,
        // becomes coverage alone; otherwise coverage is merged in when it is missing. For example,
        // a texture-only format comes back as texture merged with coverage.
        if (surface == null || (surface.Options & (BufferOptions.Elevation | BufferOptions.Texture | BufferOptions.Material | BufferOptions.Displacement)) == 0)
            return CoverageFormat.Instance;

        var result = surface;
        if ((surface.Options & BufferOptions.Coverage) == 0)
            result = HeightmapFormatExtensions.Merge(result, CoverageFormat.Instance);

        return result;
    }

    public virtual void Visit(IMatchTest<ISurface> visitor)
    {
        visitor.Add(this);
    }

    protected HeightmapFormat(ReadContext context)
        : base(context)
    {
    }

    [Factory]
    private static ISurface CreateFormat(BufferOptions kind, RenderFlags2 flags)
    {
        bool grayscale = (flags & RenderFlags2.Grayscale) != 0;
        bool truecolor = (flags & RenderFlags2.Truecolor) != 0;
        bool alpha = (flags & RenderFlags2.Alpha) != 0;
        bool wide = (flags & RenderFlags2.Bits16) != 0;
        // deep needs both Bits16 and Bits24, so Bits24 alone is neither deep nor wide and gives 1
        // byte per sample; the default flags give 2.
        bool deep = (flags & (RenderFlags2.Bits16 | RenderFlags2.Bits24)) == (RenderFlags2.Bits16 | RenderFlags2.Bits24);

        switch (kind)
        {
            case BufferOptions.Elevation:
            case BufferOptions.Displacement:
                // Elevation and displacement share one format class and are told apart by its
                // flag.
                return new ElevationFormat(deep ? 3 : wide ? 2 : 1, kind == BufferOptions.Elevation);

            case BufferOptions.Texture:
                if (alpha)
                {
                    // Grayscale takes precedence over truecolor when both flags are set, with or
                    // without alpha.
                    if (grayscale)
                        return new TextureGrayscaleAlphaFormat(wide);

                    if (truecolor)
                        return new TextureTruecolorAlphaFormat(wide);

                    return new TextureAlphaFormat(wide);
                }

                if (grayscale)
                    return new TextureGrayscaleFormat(wide);

                if (truecolor)
                    return new TextureTruecolorFormat(wide);

                // A texture with none of alpha, grayscale or truecolor has no format, so ForKind
                // falls back to coverage alone.
                return null;

            case BufferOptions.Material:
                return MaterialFormat.Instance;

            // Coverage has no case here; Normalized adds it.
            default:
                return null;
        }
    }

    private static IBinder<ISurface> CreateRegistry()
    {
        IBuilder<ISurface> builder = EnumFactory<ISurface>.Create("Tinman.Heightmap.Format", (TinmanModule)TerrainCacheConfig.Instance, null, null, false);
        builder.Register("C8", CoverageFormat.Instance, null);
        builder.Register("D8", new ElevationFormat(1, false), null);
        builder.Register("D16", new ElevationFormat(2, false), null);
        builder.Register("E8", new ElevationFormat(1, true), null);
        // E16, which is 16-bit elevation, is registered as the default entry.
        builder.RegisterDefault("E16", new ElevationFormat(2, true), null);
        builder.Register("E24", new ElevationFormat(3, true), null);
        // Each texture family is registered twice, with 8 and then 16 substituted into its name
        // template; the wide flag is set for 16.
        for (var bits = 8; bits <= 16; bits += 8)
        {
            var wide = bits == 16;
            builder.Register(TextBuilder.CreateParser("A#").Substitute((long)bits, NumberStyle.Default), new TextureAlphaFormat(wide), null);
            builder.Register(TextBuilder.CreateParser("G#").Substitute((long)bits, NumberStyle.Default), new TextureGrayscaleFormat(wide), null);
            builder.Register(TextBuilder.CreateParser("GA#").Substitute((long)bits, NumberStyle.Default), new TextureGrayscaleAlphaFormat(wide), null);
            builder.Register(TextBuilder.CreateParser("T#").Substitute((long)bits, NumberStyle.Default), new TextureTruecolorFormat(wide), null);
            builder.Register(TextBuilder.CreateParser("TA#").Substitute((long)bits, NumberStyle.Default), new TextureTruecolorAlphaFormat(wide), null);
        }
        builder.Register("M8", MaterialFormat.Instance, null);

        // The merger lets the built registry combine formats and find the registered parts of a
        // merged format.
        return builder.Build(false, false).WithMerger(new HeightmapFormatMerger());
    }

    /// <summary>
    /// The registry is built on first access to Registry, not when the type is initialised.
    /// </summary>
    private static readonly SingletonBase<IBinder<ISurface>> LazyRegistry = new FactorySingleton<IBinder<ISurface>>(new FactoryMethod<IBinder<ISurface>>(CreateRegistry));
}

internal sealed class HeightmapFormatMerger : IMerger<ISurface>
{
    public ISurface Merge(ISurface first, ISurface second)
    {
        return HeightmapFormatExtensions.Merge(first, second);
    }

    /// <summary>
    /// Collects the format's parts through Visit, then records, for each part, the index of the
    /// first candidate equal to it. Parts with no match are left out, so the result can be shorter
    /// than the list of parts and can repeat an index.
    /// </summary>
    public int[] MatchIndices(ISurface format, IReadOnlyList<ISurface> candidates)
    {
        IIndexedList<ISurface> parts = new ArrayList<ISurface>(12);
        format.Visit(parts);

        IIndexedList<int> indices = new ArrayList<int>(12);
        for (var i = 0; i < parts.Length; i++)
        {
            var found = -1;
            for (var j = 0; j < candidates.Length; j++)
            {
                if (candidates.GetAt(j).Equals(parts.GetAt(i)))
                {
                    found = j;
                    break;
                }
            }

            if (found >= 0)
                indices.Add(found);
        }

        return indices.ToArray();
    }

    public HeightmapFormatMerger()
    {
    }
}
