/*
 * Produces every layer of a sample procedurally from four simplex noise fields, each sampled at
 * 0.03 per cell plus the stored offsets, with the axes permuted per field. Either constructor
 * fixes the topology, cube or flat, and turns on the coverage fade when the Coverage option is
 * set. WithOptions replaces the layer with a new one of the same shape and fade.
 */
using System;

sealed class NoiseLayer :
    BaseLayer
{
    public NoiseLayer(int size, BufferOptions options = BufferOptions.Coverage | BufferOptions.Elevation | BufferOptions.Texture | BufferOptions.Material | BufferOptions.Displacement)
    {
        this.options = options;
        fade = (options & BufferOptions.Coverage) != 0;
        this.Initialize(SwitchState.Cube, size, 0, 0);
    }

    public NoiseLayer(int width, int height, BufferOptions options = BufferOptions.Coverage | BufferOptions.Elevation | BufferOptions.Texture | BufferOptions.Material | BufferOptions.Displacement)
    {
        this.options = options;
        fade = (options & BufferOptions.Coverage) != 0;
        this.Initialize(SwitchState.Flat, 0, width, height);
    }

    public override ConfigValue ToConfig()
    {
        return HeightmapFactory.Serializer.Get().RandomOp.GetConfig().NewInstance().SetLong("width",
        (long)this.Width).SetLong("height", (long)((int)this.Topology == 0 ? this.Height : 0)).SetChild(
        "layers", LayerSet.OptionsConfig.ToValue(this.Flags)).Resolve(this);
    }

    public override BufferOptions Flags {
        get {
            return this.options;
        }
    }

    protected override Sample SampleCell(int x, int y, int
    z)
    {
        // The four fields read the same cell through rotated and negated axis orders, so each
        // channel follows a different field.
        double red = CellularMath.Simplex(offsetX + x * 0.03, offsetY + y * 0.03, offsetZ + z * 0.03); // r
        double green = CellularMath.Simplex(offsetY + y * 0.03, offsetZ + z * 0.03, offsetX + x * 0.03); // g
        double blue = CellularMath.Simplex(offsetZ + z * 0.03, offsetX + x * 0.03, offsetY + y * 0.03); // b
        double alpha = CellularMath.Simplex(-offsetY - y * 0.03, -offsetZ - z * 0.03, -offsetX - x * 0.03); // a
        // With the fade, alpha noise in -1..1 is mapped to 0..1 and then to 1 - a². Noise 0 gives
        // 0.5 and then alpha 0.75, and noise 1 gives alpha 0.
        if (fade) {
            alpha = MathUtil.Clamp(alpha * 0.5 + 0.5, 0, 1);
            alpha = 1 - alpha * alpha;
        }
        else {
            alpha = 1;
        }
        // Arguments follow the Sample order elevation, texture, material, coverage, displacement.
        // Green drives elevation, blue drives displacement and alpha drives coverage. Red, green
        // and blue give both the 16-bit colour and the weights of materials 0, 1 and 2. Every
        // value is multiplied by alpha, and with alpha 1, red -1 gives 0 and red 1 gives 65535.
        return new Sample((int)(MathUtil.Clamp(green * 0.5 + 0.5, 0, 1) * 0x3fffffff * alpha),
        PackedColor.FromChannels((int)MathUtil.Clamp((red + 1) * 32767.5 * alpha, 0, 65535), (int)MathUtil.Clamp((green +
        1) * 32767.5 * alpha, 0, 65535), (int)MathUtil.Clamp((blue + 1) * 32767.5 * alpha, 0,
        65535), (int)MathUtil.Clamp(alpha * 65535, 0, 65535)), MaterialMath.SortWeights(0, 1, 2, -1, (int)MathUtil.Clamp((red
        + 1) * 127.5 * alpha, 0, 255), (int)MathUtil.Clamp((green + 1) * 127.5 * alpha, 0, 255),
        (int)MathUtil.Clamp((blue + 1) * 127.5 * alpha, 0, 255), 0), (int)(alpha * 0x3fffffff),
        (int)(MathUtil.Clamp(blue * 0.5 + 0.5, 0, 1) * 0x3fffffff * alpha)).Select(
        ~this.options);
    }

    protected override MirrorMode GetRegionMode(CubemapRect region, MirrorMode fallback)
    {
        return MirrorMode.Mixed;
    }

    protected override ILayerCanvas WithOptions(BufferOptions options)
    {
        NoiseLayer copy;
        // Topology 0 is the flat case built from width and height; any other value rebuilds a cube
        // from Size.
        if ((int)this.Topology == 0) {
            copy = new NoiseLayer(this.Width, this.Height, options);
        }
        else {
            copy = new NoiseLayer(Size, options);
        }
        // The fade flag is copied and this layer is then disposed, so the caller must continue
        // with the returned copy.
        copy.fade = this.fade;
        this.Dispose();
        return copy;
    }

    double offsetX;
    double offsetY;
    double offsetZ;
    bool fade;
    readonly BufferOptions options;
}
