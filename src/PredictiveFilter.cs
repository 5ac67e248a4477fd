/// <summary>
/// Applies and undoes a two-dimensional byte predictor, in place, over a row-major grid of size0D
/// columns by size1D rows starting at startIdx. FilterInverse replaces each byte with its
/// difference from a prediction, and FilterForward adds the prediction back. The prediction is the
/// left neighbour on the first row, the byte above in the first column, and PaethPredict elsewhere,
/// all in wrapping 8-bit arithmetic.
/// </summary>
internal static class PredictiveFilter
{
    /// <summary>
    /// Works top to bottom and left to right, so every neighbour used for a prediction has already
    /// been restored; filter carries the restored left byte.
    /// </summary>
    public static void FilterForward(ByteBuffer buffer, int startIdx, int size0D, int size1D)
    {
        sbyte filter = buffer.GetByteAt(startIdx);
        startIdx++;
        for (int col = 1; col < size0D; col++)
        {
            sbyte value = (sbyte)(buffer.GetByteAt(startIdx) + filter);
            buffer.SetByteAt(startIdx, value);
            filter = value;
            startIdx++;
        }

        for (int row = 1; row < size1D; row++)
        {
            int aboveIdx = startIdx - size0D;
            filter = (sbyte)(buffer.GetByteAt(startIdx) + buffer.GetByteAt(aboveIdx));
            buffer.SetByteAt(startIdx, filter);
            startIdx++;
            aboveIdx++;
            for (int col = 1; col < size0D; col++)
            {
                sbyte value = (sbyte)(buffer.GetByteAt(startIdx) + PaethPredict(filter, buffer.GetByteAt(aboveIdx), buffer.GetByteAt(aboveIdx - 1)));
                buffer.SetByteAt(startIdx, value);
                startIdx++;
                aboveIdx++;
                filter = value;
            }
        }
    }

    public static void FilterInverse(ByteBuffer buffer, int startIdx, int size0D, int size1D)
    {
        // Starts at the last row and moves upward, so the row above still holds original bytes
        // when it is used. update keeps each original left byte before it is overwritten.
        startIdx += (size1D - 1) * size0D;
        sbyte update;
        for (int row = 1; row < size1D; row++)
        {
            int aboveIdx = startIdx - size0D;
            update = buffer.GetByteAt(startIdx);
            buffer.SetByteAt(startIdx, (sbyte)(update - buffer.GetByteAt(aboveIdx)));
            startIdx++;
            aboveIdx++;
            for (int col = 1; col < size0D; col++)
            {
                sbyte value = buffer.GetByteAt(startIdx);
                buffer.SetByteAt(startIdx, (sbyte)(value - PaethPredict(update, buffer.GetByteAt(aboveIdx), buffer.GetByteAt(aboveIdx - 1))));
                startIdx++;
                aboveIdx++;
                update = value;
            }
            // aboveIdx now sits at the start of the row just processed, so this steps back to the
            // start of the row above it.
            startIdx = aboveIdx - size0D;
        }
        update = buffer.GetByteAt(startIdx++);
        for (int col = 1; col < size0D; col++)
        {
            sbyte val = buffer.GetByteAt(startIdx);
            buffer.SetByteAt(startIdx++, (sbyte)(val - update));
            update = val;
        }
    }

    /// <summary>
    /// Returns whichever of a, b or c is nearest to a + b - c, preferring a and then b on ties;
    /// inputs are taken as unsigned bytes. Example: a 10, b 20, c 15 give p 15 and distances 5, 5
    /// and 0, so c is returned.
    /// </summary>
    internal static int PaethPredict(int a, int b, int c)
    {
        a &= 0xff;
        b &= 0xff;
        c &= 0xff;
        int p = a + b - c, pa, pb, pc;
        pa = p - a;
        if (pa < 0)
        {
            pa = -pa;
        }
        pb = p - b;
        if (pb < 0)
        {
            pb = -pb;
        }
        pc = p - c;
        if (pc < 0)
        {
            pc = -pc;
        }
        if (pa > pb || pa > pc)
        {
            if (pb > pc) return c;
            return b;
        }
        return a;
    }
}
