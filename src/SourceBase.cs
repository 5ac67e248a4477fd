/*
 * Wraps a source canvas and rewrites its material ids through a 257-entry mapping, where slots 0
 * to 255 are material ids and slot 256 stands for no material. A material mapped to 256 is removed
 * and its weight taken out of coverage, while slot 256 mapped to a material fills uncovered area
 * with that background material. Crop edits the mapping by replace or swap and recomputes the mode
 * and the flag sets that SampleCell, DrawTileInto and PrepareNodes read. Those three run the same
 * per-channel remap on a single sample, a tile and a node array. ToConfig turns the mapping back
 * into a chain of swizzle steps around the source config.
 */
using System;

internal sealed class SourceBase :
    HeightmapBase
{
    public override ConfigValue ToConfig()
    {
        // Each step wraps the config built so far as its child, so the steps nest outward from the
        // source's own config.
        ConfigValue config = Source.ToConfig();
        bool[] visited = new bool[257];
        for (int i = 0; i < this.mapping.Length; i++) {
            // i - 1 runs from -1 to 255, so slot 256 is handled first and slots 0 to 255 after it.
            int slot = ToSlot(i - 1);
            int[] cycle;
            int first = slot;
            int second = this.mapping[slot];
            if (first != second) {
                // Entries on a closed cycle are written as swaps. For a cycle [2, 5], where 2 maps
                // to 5 and 5 maps to 2, k = 1 emits swap(2, 5) and marks both slots. k = 0 finds
                // both visited and emits nothing, and when slot 5 comes up later its cycle [5, 2]
                // is skipped the same way.
                if ((cycle = FindCycle(slot)) != null) {
                    int length = cycle.Length;
                    for (int k = length - 1; k >= 0; k--) {
                        first = cycle[(k + 1) % length];
                        second = cycle[k];
                        if (!visited[first] || !visited[second]) {
                            visited[first] = visited[second] = true;
                            config = AppendStep(config, first, second, true);
                        }
                    }
                }
                else {
                    // An entry not on a closed cycle is written as a replace step, for example a
                    // material sent to 256 or a chain that ends at a fixed point.
                    config = AppendStep(config, first, second, false);
                }
            }
        }
        return config.Resolve(this);
    }

    internal SourceBase([Borrowed] ILayerCanvas source)
        : base(source)
    {
        Link(source);
        // The mapping starts as the identity, so mode and all three flag sets stay zero until Crop
        // changes it.
        this.mapping = CreateIdentity();
        for (int i = 0; i < this.mapping.Length; i++) this.mapping[i] = i;
    }

    public override BufferOptions Flags {
        get {
            // Reported layers are the source's plus those the mapping adds: Material when a
            // background is set, Coverage when materials can be removed.
            return InnerFlags | this.addedFlags;
        }
    }

    public override ILayerCanvas Crop(int first, int second, bool swap)
    {
        // A swap exchanges two targets wherever they appear, and a replace redirects every entry
        // pointing at first. Negative ids stand for slot 256.
        if (swap)
            Swap(this.mapping, first, second);
        else
            Replace(this.mapping, first, second);
        ILayerCanvas result;
        // When the edits cancel out, the wrapper is dropped: the source is acquired and returned,
        // and this object is disposed even if Acquire throws. Callers must therefore always
        // continue with the returned canvas.
        if (IsIdentity(this.mapping)) {
            try {
                result = Source.Acquire();
            }
            finally {
                this.Dispose();
            }
        }
        else {
            // Otherwise the derived state is recomputed in this order, because the flag sets
            // depend on mode and requiredFlags depends on the other two. The same object is
            // returned.
            this.mode = ComputeMode(this.mapping);
            this.extraFlags = GetExtraFlags(this.mode);
            this.addedFlags = GetAddedFlags(InnerFlags, this.mode);
            this.requiredFlags = this.extraFlags | this.addedFlags;
            return this;
        }
        return result;
    }

    protected override void ReleaseResources()
    {
        this.mapping = null;
        base.ReleaseResources();
    }

    protected override void DrawTileInto(CubemapRect region, int level, HeightmapRegion target, int targetX, int targetY, int width, int height, BufferOptions options, bool strict)
    {
        // Mode 0 means ids are only renamed, with no background and no removal. When materials are
        // not requested, nothing changes, so the source draws straight into the target.
        if (this.mode == 0 && (options & BufferOptions.Material) == 0) {
            Source.Clone(region, options, level, target, targetX, targetY, strict);
            return;
        }
        HeightmapRegion buffer;
        int bufferX, bufferY;
        // The target is used directly only if it already holds every required layer. Otherwise a
        // temporary region of the tile size at 0, 0 is created and copied over at the end.
        if ((options & this.requiredFlags) != this.requiredFlags) {
            buffer = HeightmapRegion.Create(width, height, options | this.requiredFlags, false);
            bufferX = 0;
            bufferY = 0;
        }
        else {
            buffer = target;
            bufferX = targetX;
            bufferY = targetY;
        }
        // The extra layers are requested from the source because the remap reads coverage and
        // materials. Those the source does not report in InnerFlags are then reset.
        Source.Clone(region, options | this.extraFlags, level, buffer, bufferX, bufferY, strict);
        buffer.ResetLayers(false, width, height, this.extraFlags & ~InnerFlags, bufferX, bufferY, 1);
        // Slot 256 holds the background material id, or 256 when there is no background.
        int background = this.mapping[256];
        // An empty tile with a background has its coverage layer reset and, if materials are
        // requested, is filled with the background material at weight 255. Without a background
        // the tile is left as drawn.
        if (buffer.MeasureCoverage(bufferX, bufferY, width, height, 1, false) == MirrorMode.Empty) {
            if (background < 256) {
                buffer.ResetLayers(false, width, height, BufferOptions.Coverage, bufferX, bufferY, 1);
                if ((options & BufferOptions.Material) != 0)
                    buffer.PackedGrid.FillValue(MaterialMath.ReplicateByte(background, 255), bufferX, bufferY, width, height, 1);
            }
        }
        else {
            IntRaster saved;
            int[] savedCoverage;
            // Original coverage is saved only when a background exists, because the rescaling and
            // background blend below need it. The cell's coverage is then set to full, 1073741823,
            // before removals lower it.
            if (background < 256) {
                saved = IntRaster.Create(width, height);
                savedCoverage = saved.Samples;
            }
            else {
                saved = null;
                savedCoverage = null;
            }
            buffer.SetOptions(BufferOptions.Coverage | BufferOptions.Material);
            int[] coverage = buffer.Heights.Samples;
            long[] materials = buffer.PackedGrid.Samples;
            for (int row = 0; row < height; row++) {
                int savedIndex = saved == null ? 0 : saved.Offset(row);
                int index = buffer.Offset(bufferX, row + bufferY);
                for (int col = 0; col < width; col++) {
                    if (savedCoverage != null) {
                        savedCoverage[savedIndex++] = coverage[index];
                        coverage[index] = 1073741823;
                    }
                    // Channels are checked from 3 down to 0, and a channel is remapped only when
                    // its id differs from the next lower channel's id.
                    int weight0 = MaterialMath.GetByte(materials[index], 0);
                    int weight1 = MaterialMath.GetByte(materials[index], 1);
                    int weight2 = MaterialMath.GetByte(materials[index], 2);
                    int weight3 = MaterialMath.GetByte(materials[index], 3);
                    int material0 = MaterialMath.GetChannel(materials[index], 0);
                    int material1 = MaterialMath.GetChannel(materials[index], 1);
                    int material2 = MaterialMath.GetChannel(materials[index], 2);
                    int material3 = MaterialMath.GetChannel(materials[index], 3);
                    if (material2 != material3) {
                        // A channel mapped to 256 is removed: its id becomes -1, its weight 0, and
                        // coverage becomes ScaleTo85(255 - weight). If several channels are
                        // removed, the last one checked, the lowest index, decides the coverage.
                        if ((material3 = this.mapping[material3]) == 256) {
                            coverage[index] = ChannelScale.ScaleTo85(255 - weight3);
                            material3 = -1;
                            weight3 = 0;
                        }
                    }
                    if (material1 != material2) {
                        if ((material2 = this.mapping[material2]) == 256) {
                            coverage[index] = ChannelScale.ScaleTo85(255 - weight2);
                            material2 = -1;
                            weight2 = 0;
                        }
                    }
                    if (material0 != material1) {
                        if ((material1 = this.mapping[material1]) == 256) {
                            coverage[index] = ChannelScale.ScaleTo85(255 - weight1);
                            material1 = -1;
                            weight1 = 0;
                        }
                    }
                    if ((material0 = this.mapping[material0]) == 256) {
                        coverage[index] = ChannelScale.ScaleTo85(255 - weight0);
                        material0 = -1;
                        weight0 = 0;
                    }
                    // The four id and weight pairs are packed again through SortWeights, which
                    // also receives the -1 ids of removed channels.
                    materials[index] = MaterialMath.SortWeights(material0, material1, material2, material3, weight0, weight1, weight2, weight3);
                    index++;
                }
            }
            // Each requested layer is scaled by new over old coverage wherever coverage changed.
            // In this tile path that happens only when a background is set, since only then were
            // the old values saved.
            if (savedCoverage != null) {
                if ((options & BufferOptions.Elevation) != 0) {
                    int[] tints = buffer.TintGrid.Samples;
                    for (int row = 0; row < height; row++) {
                        int savedIndex = saved.Offset(row);
                        int index = buffer.Offset(bufferX, row + bufferY);
                        for (int col = 0; col < width; col++) {
                            int before = savedCoverage[savedIndex++];
                            int after = coverage[index];
                            if (before != after)
                                tints[index] = RescaleSigned(tints[index], before, after);
                            index++;
                        }
                    }
                }
                if ((options & BufferOptions.Displacement) != 0) {
                    int[] slopes = buffer.SlopeGrid.Samples;
                    for (int row = 0; row < height; row++) {
                        int savedIndex = saved.Offset(row);
                        int index = buffer.Offset(bufferX, row + bufferY);
                        for (int col = 0; col < width; col++) {
                            int before = savedCoverage[savedIndex++];
                            int after = coverage[index];
                            if (before != after)
                                slopes[index] = RescaleSigned(slopes[index], before, after);
                            index++;
                        }
                    }
                }
                if ((options & BufferOptions.Texture) != 0) {
                    long[] colors = buffer.MaskGrid.Samples;
                    for (int row = 0; row < height; row++) {
                        int savedIndex = saved.Offset(row);
                        int index = buffer.Offset(bufferX, row + bufferY);
                        for (int col = 0; col < width; col++) {
                            int before = savedCoverage[savedIndex++];
                            int after = coverage[index];
                            if (before != after)
                                colors[index] = PackedColor.FromChannels(Rescale16(PackedColor.GetRed16(colors[index]), before, after), Rescale16(PackedColor.GetGreen16(colors[index]), before, after), Rescale16(PackedColor.GetBlue16(colors[index]), before, after), Rescale16(PackedColor.GetAlpha16(colors[index]), before, after));
                            index++;
                        }
                    }
                }
                if ((options & BufferOptions.Material) != 0) {
                    for (int row = 0; row < height; row++) {
                        int savedIndex = saved.Offset(row);
                        int index = buffer.Offset(bufferX, row + bufferY);
                        for (int col = 0; col < width; col++) {
                            int before = savedCoverage[savedIndex++];
                            int after = coverage[index];
                            if (before != after) {
                                int weight0 = Rescale8(MaterialMath.GetByte(materials[index], 0), before, after);
                                int weight1 = Rescale8(MaterialMath.GetByte(materials[index], 1), before, after);
                                int weight2 = Rescale8(MaterialMath.GetByte(materials[index], 2), before, after);
                                int weight3 = Rescale8(MaterialMath.GetByte(materials[index], 3), before, after);
                                int material0 = MaterialMath.GetChannel(materials[index], 0);
                                int material1 = MaterialMath.GetChannel(materials[index], 1);
                                int material2 = MaterialMath.GetChannel(materials[index], 2);
                                int material3 = MaterialMath.GetChannel(materials[index], 3);
                                materials[index] = MaterialMath.SortWeights(material0, material1, material2, material3, weight0, weight1, weight2, weight3);
                            }
                            index++;
                        }
                    }
                    // The background is blended into each cell with weight 255 -
                    // ScaleTo5Bit(original coverage). Cells where that weight is 0 or less keep
                    // their materials.
                    if (background < 256) {
                        long fill = MaterialMath.ReplicateByte(background, 255);
                        for (int row = 0; row < height; row++) {
                            int savedIndex = saved.Offset(row);
                            int index = buffer.Offset(bufferX, row + bufferY);
                            for (int col = 0; col < width; col++) {
                                int weight;
                                if ((weight = 255 - ChannelScale.ScaleTo5Bit(savedCoverage[savedIndex++])) > 0)
                                    materials[index] = MaterialMath.BlendTopFour(materials[index], fill, 255, weight);
                                index++;
                            }
                        }
                    }
                }
                // The saved raster is marked dirty once all layers have used it.
                saved.MarkDirty();
            }
        }
        // A temporary buffer is copied into the target at targetX, targetY and then recycled.
        if ((object)target != (object)buffer) {
            buffer.CopyLayersFrom(target, width, height, options, 0, 0, targetX, targetY, 1, 1, default(ErrorCode));
            buffer.Recycle();
        }
    }

    protected override Sample SampleCell(int x, int y, int z)
    {
        // The source sample goes through Select with the extra layers the source does not report,
        // and is then remapped.
        return Remap(this.mapping, Source.GetAt(x, y, z).Select(this.extraFlags & ~InnerFlags));
    }

    protected override void PrepareNodes(Edge[] nodes, int count, ChannelIndex target, BufferOptions options)
    {
        // Same fast path as DrawTileInto: with only renames and no materials requested, the source
        // fills the target directly.
        if (this.mode == 0 && (options & BufferOptions.Material) == 0) {
            Source.SetFromArray(nodes, count, target, options);
            return;
        }
        ChannelIndex buffer;
        // A pooled buffer is used when the target lacks a required layer, and the target gets a
        // pool the first time one is needed.
        if ((options & this.requiredFlags) != this.requiredFlags) {
            if (target.Pool == null)
                target.Pool = new ChannelBufferCache();
            buffer = target.Pool.GetBuffer(count, options | this.requiredFlags);
        }
        else {
            buffer = target;
        }
        Source.SetFromArray(nodes, count, buffer, options | this.extraFlags);
        buffer.Fill(false, 0, count, this.extraFlags & ~InnerFlags);
        int background = this.mapping[256];
        // An empty node set with a background becomes fully covered. If materials are requested,
        // every node also gets the background material at weight 255.
        if (buffer.IsEmpty(count)) {
            if (background < 256) {
                for (int i = 0; i < count; i++)
                    buffer.Coverages[i] = 1073741823;
                if ((options & BufferOptions.Material) != 0) {
                    long fill = MaterialMath.ReplicateByte(background, 255);
                    for (int i = 0; i < count; i++)
                        buffer.Materials[i] = fill;
                }
            }
        }
        else {
            ChannelIndex saved;
            // Saved coverages come from the same pool, and only when a background is set.
            if (background < 256) {
                if (buffer.Pool == null)
                    buffer.Pool = new ChannelBufferCache();
                saved = buffer.Pool.GetBuffer(count, BufferOptions.Coverage);
            }
            else {
                saved = null;
            }
            // Same per-channel remap as the tile path, applied to each node in turn.
            for (int i = 0; i < count; i++) {
                if (saved != null) {
                    saved.Coverages[i] = buffer.Coverages[i];
                    buffer.Coverages[i] = 1073741823;
                }
                int weight0 = MaterialMath.GetByte(buffer.Materials[i], 0);
                int weight1 = MaterialMath.GetByte(buffer.Materials[i], 1);
                int weight2 = MaterialMath.GetByte(buffer.Materials[i], 2);
                int weight3 = MaterialMath.GetByte(buffer.Materials[i], 3);
                int material0 = MaterialMath.GetChannel(buffer.Materials[i], 0);
                int material1 = MaterialMath.GetChannel(buffer.Materials[i], 1);
                int material2 = MaterialMath.GetChannel(buffer.Materials[i], 2);
                int material3 = MaterialMath.GetChannel(buffer.Materials[i], 3);
                if (material2 != material3) {
                    if ((material3 = this.mapping[material3]) == 256) {
                        buffer.Coverages[i] = ChannelScale.ScaleTo85(255 - weight3);
                        material3 = -1;
                        weight3 = 0;
                    }
                }
                if (material1 != material2) {
                    if ((material2 = this.mapping[material2]) == 256) {
                        buffer.Coverages[i] = ChannelScale.ScaleTo85(255 - weight2);
                        material2 = -1;
                        weight2 = 0;
                    }
                }
                if (material0 != material1) {
                    if ((material1 = this.mapping[material1]) == 256) {
                        buffer.Coverages[i] = ChannelScale.ScaleTo85(255 - weight1);
                        material1 = -1;
                        weight1 = 0;
                    }
                }
                if ((material0 = this.mapping[material0]) == 256) {
                    buffer.Coverages[i] = ChannelScale.ScaleTo85(255 - weight0);
                    material0 = -1;
                    weight0 = 0;
                }
                buffer.Materials[i] = MaterialMath.SortWeights(material0, material1, material2, material3, weight0, weight1, weight2, weight3);
            }
            if (saved != null) {
                // Unlike the tile path, each layer here is also skipped when its array is null.
                if ((options & BufferOptions.Elevation) != 0 && buffer.Elevations != null) {
                    for (int i = 0; i < count; i++) {
                        int before = saved.Coverages[i];
                        int after = buffer.Coverages[i];
                        if (before != after)
                            buffer.Elevations[i] = RescaleSigned(buffer.Elevations[i], before, after);
                    }
                }
                if ((options & BufferOptions.Displacement) != 0 && buffer.Displacements != null) {
                    for (int i = 0; i < count; i++) {
                        int before = saved.Coverages[i];
                        int after = buffer.Coverages[i];
                        if (before != after)
                            buffer.Displacements[i] = RescaleSigned(buffer.Displacements[i], before, after);
                    }
                }
                if ((options & BufferOptions.Texture) != 0 && buffer.Textures != null) {
                    for (int i = 0; i < count; i++) {
                        int before = saved.Coverages[i];
                        int after = buffer.Coverages[i];
                        if (before != after)
                            buffer.Textures[i] = PackedColor.FromChannels(Rescale16(PackedColor.GetRed16(buffer.Textures[i]), before, after), Rescale16(PackedColor.GetGreen16(buffer.Textures[i]), before, after), Rescale16(PackedColor.GetBlue16(buffer.Textures[i]), before, after), Rescale16(PackedColor.GetAlpha16(buffer.Textures[i]), before, after));
                    }
                }
                if ((options & BufferOptions.Material) != 0 && buffer.Materials != null) {
                    for (int i = 0; i < count; i++) {
                        int before = saved.Coverages[i];
                        int after = buffer.Coverages[i];
                        if (before != after) {
                            int weight0 = Rescale8(MaterialMath.GetByte(buffer.Materials[i], 0), before, after);
                            int weight1 = Rescale8(MaterialMath.GetByte(buffer.Materials[i], 1), before, after);
                            int weight2 = Rescale8(MaterialMath.GetByte(buffer.Materials[i], 2), before, after);
                            int weight3 = Rescale8(MaterialMath.GetByte(buffer.Materials[i], 3), before, after);
                            int material0 = MaterialMath.GetChannel(buffer.Materials[i], 0);
                            int material1 = MaterialMath.GetChannel(buffer.Materials[i], 1);
                            int material2 = MaterialMath.GetChannel(buffer.Materials[i], 2);
                            int material3 = MaterialMath.GetChannel(buffer.Materials[i], 3);
                            buffer.Materials[i] = MaterialMath.SortWeights(material0, material1, material2, material3, weight0, weight1, weight2, weight3);
                        }
                    }
                    if (background < 256) {
                        long fill = MaterialMath.ReplicateByte(background, 255);
                        for (int i = 0; i < count; i++) {
                            int weight;
                            if ((weight = 255 - ChannelScale.ScaleTo5Bit(saved.Coverages[i])) != 0)
                                buffer.Materials[i] = MaterialMath.BlendTopFour(buffer.Materials[i], fill, 255, weight);
                        }
                    }
                }
            }
        }
        // Results computed in a pooled buffer are copied into the target.
        if ((object)target != (object)buffer)
            buffer.CopyFrom(target, count, options, 0, 0);
    }

    protected override MirrorMode GetRegionMode(CubemapRect region, MirrorMode fallback)
    {
        // With a background every cell starts fully covered, so the region is reported Full. If
        // materials can also be removed, coverage can drop again, so it is reported Mixed.
        if ((this.mode & 1) != 0)
            return (this.mode & 2) == 0 ? MirrorMode.Full : MirrorMode.Mixed;
        return base.GetRegionMode(region, fallback);
    }

    [HotPath]
    static int ToSlot(int value)
    {
        // Negative ids, such as -1, map to slot 256; other values are kept.
        return value >= 0 ? value : 256;
    }

    [HotPath]
    static int Rescale16(int value, int before, int after)
    {
        // Scales value by after over before in 64-bit arithmetic, clamped to 0..65535, and gives 0
        // when before is 0. For example, value 40000 with before 100 and after 50 gives 20000.
        return before == 0 ? 0 : (int)MathUtil.Clamp((long)value * (long)after / before, 0L, 65535L);
    }

    [HotPath]
    static int RescaleSigned(int value, int before, int after)
    {
        // Same scaling for signed layers, clamped to -1073741823..1073741823.
        return before == 0 ? 0 : (int)MathUtil.Clamp((long)value * (long)after / before, -1073741823L, 1073741823L);
    }

    [HotPath]
    static int Rescale8(int value, int before, int after)
    {
        // Same scaling for 8-bit weights. Value 200 going from 100 to 50 gives 100; going from 100
        // to 200 gives 400, which is clamped to 255.
        return before == 0 ? 0 : (int)MathUtil.Clamp((long)value * (long)after / before, 0L, 255L);
    }

    [HotPath]
    static int FromSlot(int slot)
    {
        // Slot 256 goes back to -1 for the config, and slots 0..255 stay unchanged.
        return slot <= 255 ? slot : -1;
    }

    [HotPath]
    internal static int ComputeMode(int[] mapping)
    {
        // Bit 1 means slot 256 maps to a material, a background fill. Bit 2 means some material
        // maps to 256, a removal. For example, mapping[256] = 7 with mapping[3] = 256 gives 3.
        int result = 0;
        if (mapping[256] < 256)
            result |= 1;
        for (int i = 0; i < mapping.Length; i++) {
            if (i < 256 && mapping[i] == 256) {
                result |= 2;
                break;
            }
        }
        return result;
    }

    internal static int[] CreateIdentity()
    {
        int[] mapping = new int[257];
        for (int i = 0; i < mapping.Length; i++)
            mapping[i] = i;
        return mapping;
    }

    [HotPath]
    internal static bool IsIdentity(int[] mapping)
    {
        // True only if every entry maps to itself.
        for (int i = 0; i < mapping.Length; i++) {
            if (mapping[i] != i)
                return false;
        }
        return true;
    }

    [HotPath]
    internal static BufferOptions GetExtraFlags(int mode)
    {
        // These layers are requested from the source on top of the caller's: coverage to know
        // where a background goes, materials to know what to remove.
        BufferOptions flags = 0;
        if ((mode & 1) != 0)
            flags |= BufferOptions.Coverage;
        if ((mode & 2) != 0)
            flags |= BufferOptions.Material;
        return flags;
    }

    [HotPath]
    internal static BufferOptions GetAddedFlags(BufferOptions innerFlags, int mode)
    {
        // Layers reported beyond the source's: a background adds Material and a removal adds
        // Coverage. For example, inner Coverage and Elevation with mode 3 gives Material and
        // Coverage.
        BufferOptions flags = innerFlags & BufferOptions.Material;
        if ((mode & 1) != 0) {
            flags |= BufferOptions.Material;
            flags &= ~BufferOptions.Coverage;
        }
        if ((mode & 2) != 0)
            flags |= BufferOptions.Coverage;
        return flags;
    }

    [HotPath]
    internal static bool IsCompatible(int first, int second, BufferOptions options)
    {
        // Equal ids always match. Different ids match only when both are non-negative and
        // materials are not requested.
        return first == second ? true : first >= 0 && second >= 0 && (options & BufferOptions.Material) == 0;
    }

    internal static void Replace(int[] mapping, int first, int second)
    {
        // Every entry currently pointing at first is redirected to second. On the identity
        // mapping, Replace(3, -1) sets entry 3 to 256, removing material 3.
        first = ToSlot(first);
        second = ToSlot(second);
        for (int i = 0; i < mapping.Length; i++) {
            if (mapping[i] == first)
                mapping[i] = second;
        }
    }

    [HotPath]
    internal static Sample Remap([ArrayParam] int[] mapping, Sample sample)
    {
        int coverage, elevation, displacement;
        long texture, packed;
        int background, backgroundWeight;
        // With a background, an uncovered sample becomes the background material at full weight
        // and full coverage. A covered sample is raised to full coverage, and its background share
        // is derived from its original coverage.
        if ((background = mapping[256]) < 256) {
            if (sample.Coverage == 0)
                return new Sample(0, 0L, MaterialMath.ReplicateByte(background, 255), 1073741823, 0);
            backgroundWeight = 255 - ChannelScale.ScaleTo5Bit(sample.Coverage);
            coverage = 1073741823;
        }
        else {
            // Without a background, zero coverage stays empty and the coverage is otherwise kept
            // as read.
            if ((coverage = sample.Coverage) == 0)
                return Sample.Empty;
            backgroundWeight = 0;
        }
        int material0, material1, material2, material3;
        int weight0 = MaterialMath.GetByte(sample.Material, 0);
        int weight1 = MaterialMath.GetByte(sample.Material, 1);
        int weight2 = MaterialMath.GetByte(sample.Material, 2);
        int weight3 = MaterialMath.GetByte(sample.Material, 3);
        material0 = MaterialMath.GetChannel(sample.Material, 0);
        material1 = MaterialMath.GetChannel(sample.Material, 1);
        material2 = MaterialMath.GetChannel(sample.Material, 2);
        material3 = MaterialMath.GetChannel(sample.Material, 3);
        // Channels are remapped from 3 down to 0, each only when its id differs from the next
        // lower channel's id. A removed channel sets coverage from its own weight.
        if (material2 != material3) {
            if ((material3 = mapping[material3]) == 256) {
                coverage = ChannelScale.ScaleTo85(255 - weight3);
                material3 = -1;
                weight3 = 0;
            }
        }
        if (material1 != material2) {
            if ((material2 = mapping[material2]) == 256) {
                coverage = ChannelScale.ScaleTo85(255 - weight2);
                material2 = -1;
                weight2 = 0;
            }
        }
        if (material0 != material1) {
            if ((material1 = mapping[material1]) == 256) {
                coverage = ChannelScale.ScaleTo85(255 - weight1);
                material1 = -1;
                weight1 = 0;
            }
        }
        if ((material0 = mapping[material0]) == 256) {
            coverage = ChannelScale.ScaleTo85(255 - weight0);
            material0 = -1;
            weight0 = 0;
        }
        elevation = sample.Elevation;
        displacement = sample.Displacement;
        texture = sample.Texture;
        packed = MaterialMath.SortWeights(material0, material1, material2, material3, weight0, weight1, weight2, weight3);
        // When removal or background changed coverage, elevation, displacement, colour channels
        // and weights are all scaled by new over old coverage and repacked. For example, coverage
        // going from 100 to 50 halves each value.
        if (sample.Coverage != coverage) {
            elevation = RescaleSigned(sample.Elevation, sample.Coverage, coverage);
            displacement = RescaleSigned(sample.Displacement, sample.Coverage, coverage);
            texture = PackedColor.FromChannels(Rescale16(PackedColor.GetRed16(sample.Texture), sample.Coverage, coverage), Rescale16(PackedColor.GetGreen16(sample.Texture), sample.Coverage, coverage), Rescale16(PackedColor.GetBlue16(sample.Texture), sample.Coverage, coverage), Rescale16(PackedColor.GetAlpha16(sample.Texture), sample.Coverage, coverage));
            weight0 = Rescale8(weight0, sample.Coverage, coverage);
            weight1 = Rescale8(weight1, sample.Coverage, coverage);
            weight2 = Rescale8(weight2, sample.Coverage, coverage);
            weight3 = Rescale8(weight3, sample.Coverage, coverage);
            packed = MaterialMath.SortWeights(material0, material1, material2, material3, weight0, weight1, weight2, weight3);
        }
        // The background is blended in last, after rescaling, and only when its weight is
        // positive.
        if (backgroundWeight > 0)
            packed = MaterialMath.BlendTopFour(packed, MaterialMath.ReplicateByte(background, 255), 255, backgroundWeight);
        return new Sample(elevation, texture, packed, coverage, displacement);
    }

    internal static void Swap(int[] mapping, int first, int second)
    {
        first = ToSlot(first);
        second = ToSlot(second);
        int[] copy;
        // Reads from the original while writing to a copy, so an entry changed from first to
        // second is not changed back. On the identity mapping, Swap(2, 5) sets entry 2 to 5 and
        // entry 5 to 2.
        ArrayUtil.Copy(mapping, 0, copy = new int[257], 0, mapping.Length);
        for (int i = 0; i < copy.Length; i++) {
            if (mapping[i] == first)
                copy[i] = second;
            if (mapping[i] == second)
                copy[i] = first;
        }
        ArrayUtil.Copy(copy, 0, mapping, 0, mapping.Length);
    }

    static ConfigValue AppendStep(ConfigValue heightmap, int first, int second, bool swap)
    {
        // The previous config is nested as the heightmap child. Slot 256 is written as -1, and
        // mode records swap versus replace.
        return HeightmapFactory.Serializer.Get().SwizzleOp.GetConfig().NewInstance().SetChild("heightmap", heightmap).SetLong("first", (long)FromSlot(first)).SetLong("second", (long)FromSlot(second)).SetBool("mode", swap);
    }
    [HotPath]
    int[] FindCycle(int start)
    {
        // A slot that maps to itself is never part of a cycle.
        if (this.mapping[start] == start) return null;
        IIndexedList<int> cycle = new ArrayList<int>(12);
        cycle.Add(start);
        int current = start;
        int steps = 0;
        // The walk stops at a fixed point, on returning to start, or after 257 steps. Only a walk
        // that leads back to start yields its path; for example, 2 to 5 to 2 gives [2, 5].
        while (this.mapping[current] != current && this.mapping[current] != start && ++steps < this.mapping.Length) {
            current = this.mapping[current];
            cycle.Add(current);
        }
        return this.mapping[current] != start ? null : cycle.ToArray();
    }
    /// <summary>
    /// Bits from ComputeMode: 1 for background, 2 for removal. Set only by Crop.
    /// </summary>
    int mode;
    /// <summary>
    /// Layers a working buffer must hold for the remap: extraFlags plus addedFlags.
    /// </summary>
    BufferOptions requiredFlags;
    BufferOptions extraFlags;
    BufferOptions addedFlags;
    /// <summary>
    /// 257 entries. The index is the source slot and the value is the target slot, with 256 meaning
    /// no material.
    /// </summary>
    int[] mapping;
}
