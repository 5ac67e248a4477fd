/// <summary>
/// Compresses bytes with an adaptive order-0 range coder whose symbol counts live in a 257-entry
/// Fenwick tree, with the total in counts[256]. Compress and Measure run the same model and
/// renormalisation; Compress writes the bytes and Measure only counts them. Decompress must repeat
/// every model update in the same order, so all three share the increment of 32768, the halving
/// threshold and the starting table in _rcModels. Each call takes a count array from the pool,
/// fills it from _rcModels and returns it at the end. Output starts with a 7-byte little-endian
/// header.
/// </summary>
internal static class RangeCoder
{
    [Allocated]
    private static int[] _rcModels;

    #region RC
    /// <summary>
    /// Returns the total size including the 7-byte header, or -1 minus that size when dst is too
    /// small. In that case encoding continues without writing, so the needed size is still known.
    /// Example: 100 input bytes coded into 40 payload bytes return 47, and with a 30-byte dst the
    /// call returns -48.
    /// </summary>
    public static int Compress(ByteBuffer src, ByteBuffer dst)
    {
        int[] counts;
        long x1;
        int len, avail;
        if ((avail = dst.Remaining - 7) < 0)
        {
            return -1 - Measure(src);
        }
        counts = GetModelCounts();
        x1 = len = src.Remaining;
        long quasiDist, delta;
        int bias = 7;
        int base_ = dst.Position;
        dst.Position = dst.Position + 7;
        quasiDist = 0L;
        delta = -1L;
        while (len-- > 0)
        {
            int c = src.ReadByte() & 0xff;
            delta = MathUtil.Min(delta, (long)counts[256]);
            int i = c;
            int range = counts[i + 1];
            int ctr = 0;
            // The first loop walks down the tree from c to the shared ancestor (c + 1) & c, so
            // range ends as symbol c's own count. The second loop continues to 0, leaving ctr as
            // the total count of all smaller symbols.
            for (int j = i + 1 & i; i != j; i &= i - 1) ctr += counts[i];
            range -= ctr;
            for (; i > 0; i &= i - 1) ctr += counts[i];
            c++;
            do
            {
                counts[c] += 32768;
                c += c & -c;
            } while (c < 257);
            // Halves the counts before the 32-bit total can overflow. The decoder checks the same
            // threshold after the same update, which keeps both models equal.
            if (counts[256] > 0x7fff7fff) NormalizeRangeCounts(counts);
            quasiDist += delta * ctr;
            delta *= range;
            // Emits the top byte once low and low + range agree in their top 8 bits. If they
            // differ while range is below 2^48, range is cut to end at the next 2^48 boundary so
            // the top byte settles and no carry reaches bytes already written.
            while (true)
            {
                if (((quasiDist ^ (quasiDist + delta)) & ~0x00ffffffffffffffL) != 0)
                {
                    if ((delta & ~0xffffffffffffL) != 0) break;
                    delta = -quasiDist & 0xffffffffffffL;
                }
                if (avail-- > 0) dst.PutByte((sbyte)(quasiDist >> 56));
                bias++;
                delta <<= 8;
                quasiDist <<= 8;
            }
        }
        for (; quasiDist != 0; quasiDist <<= 8)
        {
            if (avail-- > 0) dst.PutByte((sbyte)(quasiDist >> 56));
            bias++;
        }
        // The input length goes in bits 28 and up, and the payload length (bytes after the header)
        // in the low 28 bits, written least significant byte first.
        x1 <<= 28;
        x1 |= dst.Position - base_ - 7;
        dst.SetByteAt(base_++, (sbyte)(x1 & 0xffL));
        dst.SetByteAt(base_++, (sbyte)((x1 >> 8) & 0xffL));
        dst.SetByteAt(base_++, (sbyte)((x1 >> 16) & 0xffL));
        dst.SetByteAt(base_++, (sbyte)((x1 >> 24) & 0xffL));
        dst.SetByteAt(base_++, (sbyte)((x1 >> 32) & 0xffL));
        dst.SetByteAt(base_++, (sbyte)((x1 >> 40) & 0xffL));
        dst.SetByteAt(base_, (sbyte)((x1 >> 48) & 0xffL));
        _modelPool.GetInstance().ReturnLocked(counts);
        return avail >= 0 ? bias : -1 - bias;
    }

    /// <summary>
    /// Adds targetSize to the result while keeping the -1-minus encoding for failures, so sizes can
    /// be summed across calls; a negative targetSize, itself an earlier failure, only measures.
    /// Example: targetSize 10 and a 47-byte result give 57, while a failed result of -48 gives -58,
    /// which is -1 - (47 + 10).
    /// </summary>
    public static int CompressWithOffset(ByteBuffer src, ByteBuffer dst, int targetSize)
    {
        if (targetSize < 0) return targetSize - Measure(src);
        int result;
        if ((result = Compress(src, dst)) < 0) return result - targetSize;
        return result + targetSize;
    }

    public static int Measure(ByteBuffer src)
    {
        int[] counts = GetModelCounts();
        int len = src.Remaining;
        long quasiDist, delta;
        int bias = 7;
        quasiDist = 0L;
        delta = -1L;
        while (len-- > 0)
        {
            int c = src.ReadByte() & 0xff;
            delta = MathUtil.Min(delta, (long)counts[256]);
            int i = c;
            int range = counts[i + 1];
            int ctr = 0;
            for (int j = i + 1 & i; i != j; i &= i - 1) ctr += counts[i];
            range -= ctr;
            for (; i > 0; i &= i - 1) ctr += counts[i];
            c++;
            do
            {
                counts[c] += 32768;
                c += c & -c;
            } while (c < 257);
            if (counts[256] > 0x7fff7fff) NormalizeRangeCounts(counts);
            quasiDist += delta * ctr;
            delta *= range;
            while (true)
            {
                if (((quasiDist ^ (quasiDist + delta)) & ~0x00ffffffffffffffL) != 0)
                {
                    if ((delta & ~0xffffffffffffL) != 0) break;
                    delta = -quasiDist & 0xffffffffffffL;
                }
                ++bias;
                delta <<= 8;
                quasiDist <<= 8;
            }
        }
        for (; quasiDist != 0; quasiDist <<= 8) ++bias;
        _modelPool.GetInstance().ReturnLocked(counts);
        return bias;
    }

    /// <summary>
    /// Returns the decoded length, or -1 minus it when dst lacks room, and throws when src is
    /// shorter than the header. The payload length is capped at what src holds, and bytes past it
    /// are read as zeros.
    /// </summary>
    public static int Decompress(ByteBuffer src, ByteBuffer dst)
    {
        int[] counts;
        int len, retVal, srcLeft, avail;
        long quasiDist, delta, chars;
        if ((avail = src.Remaining - 7) < 0) throw DecompressFail("RangeCompression.Decompress");
        chars = src.ReadByte() & 0xff;
        chars |= (src.ReadByte() & 0xff) << 8;
        chars |= (src.ReadByte() & 0xff) << 16;
        chars |= (long)(src.ReadByte() & 0xff) << 24;
        chars |= (long)(src.ReadByte() & 0xff) << 32;
        chars |= (long)(src.ReadByte() & 0xff) << 40;
        chars |= (long)(src.ReadByte() & 0xff) << 48;
        len = (int)((chars >> 28) & 0xfffffff);
        if (len < 0) throw DecompressFail("RangeCompression.Decompress");
        if (len > dst.Remaining) return -1 - len;
        retVal = len;
        srcLeft = (int)(chars & 0xfffffff);
        if (srcLeft < 0) throw DecompressFail("RangeCompression.Decompress");
        if (srcLeft > avail) srcLeft = avail;
        counts = GetModelCounts();
        quasiDist = 0L;
        delta = -1L;
        chars = 0L;
        for (int i = 0; i < 8; ++i)
        {
            chars = (chars << 8) | (srcLeft-- > 0 ? src.ReadByte() & 0xff : 0);
        }
        while (len > 0)
        {
            delta = MathUtil.Min(delta, (long)counts[256]);
            int x = (int)MathUtil.Min(chars - quasiDist, delta);
            // Descends the Fenwick tree with h at 128, 64 and so on, finding the symbol j whose
            // cumulative span holds x; c sums the counts of all smaller symbols.
            int j = 0, c = 0, h = 256;
            do
            {
                int m = j + (h >>= 1);
                int count;
                if (x - c >= (count = counts[m]))
                {
                    j = m;
                    if (h == 0) break;
                    c += count;
                }
            } while (h != 0);
            dst.PutByte((sbyte)j);
            if (--len <= 0) break;
            x = counts[(h = j) + 1];
            for (int k = h + 1 & h; h != k; h &= h - 1) x -= counts[h];
            j++;
            do
            {
                counts[j] += 32768;
                j += j & -j;
            } while (j < 257);
            if (counts[256] > 0x7fff7fff) NormalizeRangeCounts(counts);
            quasiDist += c * delta;
            delta *= x;
            while (true)
            {
                if (((quasiDist ^ (quasiDist + delta)) & ~0x00ffffffffffffffL) != 0)
                {
                    if ((delta & ~0xffffffffffffL) != 0) break;
                    delta = -quasiDist & 0xffffffffffffL;
                }
                chars = (chars << 8) | (srcLeft-- > 0 ? src.ReadByte() & 0xff : 0);
                delta <<= 8;
                quasiDist <<= 8;
            }
        }
        _modelPool.GetInstance().ReturnLocked(counts);
        return retVal;
    }
    #endregion
    #region PRIVATE

    private static ArchiveIoException DecompressFail(string context)
    {
        return ArchiveIoException.ForDataFormat(context, "RangeCompression", null);
    }

    private static int[] NewRangeCountArray()
    {
        return new int[257];
    }

    /// <summary>
    /// Creates the pool of 257-int arrays and, as a side effect, fills _rcModels with 1 &lt;&lt;
    /// shift for each shift value from UnlockInt8s(3). GetModelCounts asks the pool singleton for
    /// an array before copying, so this runs before the first copy.
    /// </summary>
    [Configure]
    private static ObjectPool<int[]> InitClass()
    {
        ObjectPool<int[]> result = new ObjectPool<int[]>("RangeCompression",
            ObjectFactory<int[]>.CreateFromDelegate(new ObjectFactoryDelegate<int[]>(NewRangeCountArray)), 12, 0, null);
        sbyte[] shifts = LicenceDomain.Instance.UnlockInt8s(3);
        _rcModels = new int[257];
        for (int i = 0; i < 257; i++)
        {
            _rcModels[i] = 1 << shifts[i];
        }
        return result;
    }

    /// <summary>
    /// For each symbol, recovers its count from the tree and subtracts half of it, rounded down,
    /// from every covering node. Counts become ceil(count / 2), so a count of 1 stays 1 and 5
    /// becomes 3.
    /// </summary>
    private static void NormalizeRangeCounts([ArrayParam] int[] counts)
    {
        for (int i = 0; i < 256; ++i)
        {
            int j, val = counts[(j = i) + 1];
            for (int k = i + 1 & i; j != k; j = j & (j - 1)) val -= counts[j];
            val = -(val >> 1);
            j = i + 1;
            do
            {
                counts[j] += val;
                j += j & -j;
            } while (j < 257);
        }
    }

    internal static void ResetTable()
    {
        _rcModels = null;
    }

    private static int[] GetModelCounts()
    {
        int[] counts = _modelPool.GetInstance().TakeLocked();
        ArrayUtil.Copy(_rcModels, 0, counts, 0, 257);
        return counts;
    }

    private static readonly SingletonBase<ObjectPool<int[]>> _modelPool =
        new FactorySingleton<ObjectPool<int[]>>(new FactoryMethod<ObjectPool<int[]>>(InitClass));
    #endregion
}
