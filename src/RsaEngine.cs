/// <summary>
/// Class <c>RsaEngine</c> extends <c>DigestBase</c> to transform
/// fixed-size blocks with RSA, using Montgomery multiplication for the
/// modular exponentiation. Big numbers are stored as arrays of 32-bit
/// words, most significant word first.
/// </summary>
internal sealed class RsaEngine : DigestBase {
    /// <summary>
    /// Masking with this reads a signed int word as its unsigned 32-bit value inside a long, so
    /// that 0x80000000 compares above 0x7FFFFFFF and products don't sign-extend.
    /// </summary>
    private const long WordMask = 4294967295L;

    private readonly int _key_bits;
    private readonly int _block_size;
    private readonly int _encoded_length;
    private readonly bool _decrypt;
    /// <summary>
    /// Exponent and modulus are word arrays with the most significant word first, the same layout
    /// as every number in this class.
    /// </summary>
    private readonly int[] _exponent;
    private readonly int[] _modulus;
    /// <summary>
    /// In each Montgomery step, the low word of the running sum is multiplied by this factor to
    /// pick which multiple of the modulus to add.
    /// </summary>
    private readonly long _factor;

    public override int BlockSize {
        get {
            return _block_size;
        }
    }

    public override int EncodedLength {
        get {
            return _encoded_length;
        }
    }

    public override PayloadKind Algorithm {
        get {
            return _decrypt ? PayloadKind.Decrypt : PayloadKind.Encrypt;
        }
    }

    public override string AlgorithmName {
        get {
            return TextBuilder.CreateParser("RSA #")
            .Substitute((long)_key_bits, NumberStyle.Default);
        }
    }

    /// <summary>
    /// Each call transforms one block: it reads _block_size bytes, raises them to the exponent
    /// modulo the modulus, and writes _encoded_length bytes.
    /// </summary>
    public override void CopyTo(ByteBuffer source, ByteBuffer target) {
        this.WriteWords(ModPow(ReadWords(source, _block_size),
        _exponent, _modulus, _factor), target);
    }

    public override void CopyTo(sbyte[] source, int source_offset,
    sbyte[] target, int target_offset) {
        // Same as the buffer overload, but reads from source_offset and writes from target_offset.
        this.WriteWords(ModPow(ReadWords(source, source_offset, _block_size),
        _exponent, _modulus, _factor), target, target_offset);
    }

    /// <summary>
    /// Compares two numbers, ignoring leading zero words.
    /// </summary>
    private static int Compare(int[] left, int[] right) {
        // Leading zero words are skipped first, so {0, 5} and {5} compare as equal.
        int left_start = 0;
        while (left_start < left.Length && left[left_start] == 0) {
            left_start++;
        }
        int right_start = 0;
        while (right_start < right.Length && right[right_start] == 0) {
            right_start++;
        }
        return Compare(left, left_start, right, right_start);
    }

    /// <summary>
    /// Compares two numbers starting at the given word indices.
    /// </summary>
    private static int Compare(int[] left, int left_start,
    int[] right, int right_start) {
        // This is the difference in the number of remaining words; the side with more words wins.
        // That reflects magnitude only when both start indices sit on a nonzero word.
        int difference = left.Length - right.Length - left_start + right_start;
        if (difference != 0) {
            return difference > 0 ? 1 : -1;
        }
        while (left_start < left.Length) {
            // Words are compared as unsigned values, from the most significant word downward.
            long left_word = left[left_start++] & WordMask;
            long right_word = right[right_start++] & WordMask;
            if (left_word != right_word) {
                return left_word > right_word ? 1 : -1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Reads a big-endian number of the given byte length from an array.
    /// </summary>
    private static int[] ReadWords([ArrayParam] sbyte[] data, int offset, int length) {
        // Leading zero bytes are dropped. Because offset is post-incremented, it ends one past the
        // first nonzero byte, which the decrement below undoes; if every byte is zero, count ends
        // at 0 and the result is an empty array.
        int count = length;
        while (count > 0 && data[offset++] == 0) {
            count--;
        }
        offset--;
        // One word per four bytes, rounded up. The first, most significant word takes count & 3
        // bytes, or a full 4 when that is 0; 5 bytes give two words, holding 1 and 4 bytes.
        int[] words = new int[(count + 3) >> 2];
        int remaining = count & 3;
        if (remaining == 0) {
            remaining = 4;
        }
        int word = 0;
        int index = 0;
        while (count-- > 0) {
            // Bytes are shifted in big-endian order, and the word is stored once its byte quota is
            // used up.
            word = (word << 8) | (data[offset++] & 255);
            if (--remaining <= 0) {
                words[index++] = word;
                remaining = 4;
                word = 0;
            }
        }
        if (index < words.Length) {
            words[index] = word;
        }
        return words;
    }

    /// <summary>
    /// Reads a big-endian number of the given byte length from a buffer.
    /// </summary>
    private static int[] ReadWords(ByteBuffer buffer, int length) {
        int count = length;
        while (count > 0 && buffer.ReadByte() == 0) {
            count--;
        }
        // ReadByte has already consumed the first nonzero byte, so the position steps back one.
        // When all bytes are zero, nothing steps back and all length bytes stay consumed.
        buffer.Position = buffer.Position - (count > 0 ? 1 : 0);
        int[] words = new int[(count + 3) >> 2];
        int remaining = count & 3;
        if (remaining == 0) {
            remaining = 4;
        }
        int word = 0;
        int index = 0;
        while (count-- > 0) {
            word = (word << 8) | (buffer.ReadByte() & 255);
            if (--remaining <= 0) {
                words[index++] = word;
                remaining = 4;
                word = 0;
            }
        }
        if (index < words.Length) {
            words[index] = word;
        }
        return words;
    }

    /// <summary>
    /// Returns the number of significant bits of a word, or 32 for a
    /// negative word.
    /// </summary>
    private static int BitLength(int value) {
        // A negative word has its top bit set, so it uses all 32 bits; for example, 5 gives 3.
        if (value < 0) {
            return 32;
        }
        int bits = 0;
        while (value != 0) {
            bits++;
            value >>= 1;
        }
        return bits;
    }

    /// <summary>
    /// Returns the number of significant bits of a number, starting at
    /// the given word index.
    /// </summary>
    private static int BitLength(int[] words, int start) {
        while (start < words.Length && words[start] == 0) {
            start++;
        }
        if (start >= words.Length) {
            return 0;
        }
        // Each word after the first significant one adds 32 bits. For {0, 1, 7} the start moves to
        // index 1, giving (3 - 1 - 1) * 32 + 1 = 33.
        return ((words.Length - start - 1) << 5) + BitLength(words[start]);
    }

    /// <summary>
    /// Raises a value to the exponent modulo the modulus.
    /// </summary>
    private static int[] ModPow(int[] value, int[] exponent,
    int[] modulus, long factor) {
        // Shifting left by 32 bits per modulus word multiplies the value by R = 2^(32n), and
        // reducing it gives value * R mod modulus: the Montgomery form used by every multiply
        // below.
        int[] base_value = ShiftLeft(value, modulus.Length << 5);
        Reduce(base_value, modulus);
        base_value = TrimLeadingZeros(base_value);
        // Scratch space holds one more word than the modulus; index 0 keeps the top carry word.
        int[] scratch = new int[modulus.Length + 1];
        int[] result;
        // The base is padded back to the modulus length, because MontgomeryMultiply indexes both
        // operands by the modulus length.
        if (base_value.Length < modulus.Length) {
            int[] padded = new int[modulus.Length];
            ArrayUtil.Copy(base_value, 0, padded,
            padded.Length - base_value.Length, base_value.Length);
            base_value = padded;
        }
        result = new int[modulus.Length];
        // Left-to-right square-and-multiply over the exponent bits. Shifting each word left puts
        // the next bit in the sign position, so bits < 0 tests it.
        for (int word_index = 0; word_index < exponent.Length; word_index++) {
            int bits = exponent[word_index];
            int shifted = 0;
            // In the first word, the loop stops once the leading one reaches bit 31. The result
            // starts as the base, which accounts for that bit, and the extra shift moves past it.
            if (word_index == 0) {
                // Skip to the leading one bit, which starts the result
                while (bits > 0) {
                    bits <<= 1;
                    shifted++;
                }
                ArrayUtil.Copy(base_value, 0, result, 0, base_value.Length);
                bits <<= 1;
                shifted++;
            }
            // Each remaining bit costs one squaring, plus a multiply by the base when the bit is
            // one. For exponent 65537, 0x00010001, the first word runs 15 skip shifts and one
            // consuming shift, then 16 squarings with one multiply at the end, which gives
            // base^(2^16 + 1).
            while (bits != 0) {
                MontgomeryMultiply(scratch, result, result, modulus, factor);
                shifted++;
                if (bits < 0) {
                    MontgomeryMultiply(scratch, result, base_value, modulus, factor);
                }
                bits <<= 1;
            }
            // The loop above stops once the remaining bits are all zero. These squarings cover the
            // trailing zero bits, so each word accounts for exactly 32 bits.
            for (; shifted < 32; shifted++) {
                MontgomeryMultiply(scratch, result, result, modulus, factor);
            }
        }
        // The base array is reused as the plain number 1, with its lowest word last. A Montgomery
        // multiply by 1 removes the factor R and turns the result back into ordinary form.
        for (int index = 0; index < base_value.Length; index++) {
            base_value[index] = 0;
        }
        base_value[base_value.Length - 1] = 1;
        MontgomeryMultiply(scratch, result, base_value, modulus, factor);
        return result;
    }

    /// <summary>
    /// Multiplies <paramref name="left"/> by <paramref name="right"/>
    /// in Montgomery form and stores the product in
    /// <paramref name="left"/>.
    /// </summary>
    private static void MontgomeryMultiply(int[] accumulator,
    [ArrayParam] int[] left, [ArrayParam] int[] right,
    int[] modulus, long factor) {
        // Works word by word from the least significant word of left. Each step adds word * right
        // and quotient * modulus to the accumulator, then drops the low word, which shifts
        // everything one word down. Left and right may be the same array, because left is only
        // written at the end.
        int length = modulus.Length;
        long low_right = right[length - 1] & WordMask;
        for (int index = 0; index < length + 1; index++) {
            accumulator[index] = 0;
        }
        for (int outer = length; outer > 0; outer--) {
            long word = left[outer - 1] & WordMask;
            // The quotient is (low accumulator word + low word of word * right_low) * factor, all
            // mod 2^32.
            long quotient = ((((accumulator[length] & WordMask)
            + ((word * low_right) & WordMask)) & WordMask) * factor) & WordMask;
            long product = word * low_right;
            long reduction = quotient * (modulus[length - 1] & WordMask);
            // The sum of up to four 32-bit parts fits in a long, at most about 2^34. Only its high
            // half moves on as carry; the low word is not stored.
            long sum = (accumulator[length] & WordMask)
            + (product & WordMask) + (reduction & WordMask);
            long carry = ((product >> 32) & WordMask)
            + ((reduction >> 32) & WordMask) + ((sum >> 32) & WordMask);
            for (int inner = length - 1; inner > 0; inner--) {
                product = word * (right[inner - 1] & WordMask);
                reduction = quotient * (modulus[inner - 1] & WordMask);
                sum = (accumulator[inner] & WordMask) + (product & WordMask)
                + (reduction & WordMask) + (carry & WordMask);
                carry = ((carry >> 32) & WordMask) + ((product >> 32) & WordMask)
                + ((reduction >> 32) & WordMask) + ((sum >> 32) & WordMask);
                // The word computed for position inner is stored at inner + 1, which makes the
                // one-word shift toward the low end.
                accumulator[inner + 1] = (int)sum;
            }
            // The old top word and the final carry become the new words 1 and 0.
            carry += accumulator[0] & WordMask;
            accumulator[1] = (int)carry;
            accumulator[0] = (int)((carry >> 32) & WordMask);
        }
        // One conditional subtraction of the modulus from the low end of the n+1-word accumulator.
        if (Compare(accumulator, modulus) >= 0) {
            Subtract(accumulator, 0, modulus);
        }
        // Words 1 to n of the accumulator are copied back into left; word 0 is the carry word.
        ArrayUtil.Copy(accumulator, 1, left, 0, length);
    }

    /// <summary>
    /// Reduces a number modulo the modulus, in place.
    /// </summary>
    private static void Reduce(int[] value, int[] modulus) {
        // The first check uses the untrimmed arrays; the check below compares from the first
        // nonzero word of each.
        if (Compare(value, 0, modulus, 0) < 0) {
            return;
        }
        int value_start = 0;
        while (value_start < value.Length && value[value_start] == 0) {
            value_start++;
        }
        int modulus_start = 0;
        while (modulus_start < modulus.Length && modulus[modulus_start] == 0) {
            modulus_start++;
        }
        if (Compare(value, value_start, modulus, modulus_start) <= 0) {
            return;
        }
        // Shift-and-subtract division: the modulus is shifted left so its top bit lines up with
        // the value's top bit, and the resulting divisor then walks back down to the modulus size.
        int modulus_bits = BitLength(modulus, modulus_start);
        int value_bits = BitLength(value, value_start);
        int difference = value_bits - modulus_bits;
        int[] divisor;
        int divisor_start = 0;
        int divisor_bits = modulus_bits;
        if (difference > 0) {
            divisor = ShiftLeft(modulus, difference);
            divisor_bits += difference;
        } else {
            int length = modulus.Length - modulus_start;
            divisor = new int[length];
            ArrayUtil.Copy(modulus, modulus_start, divisor, 0, length);
        }
        while (true) {
            // Subtract whenever the divisor has fewer bits than the value, or is not larger than
            // it.
            if (divisor_bits < value_bits
            || Compare(value, value_start, divisor, divisor_start) >= 0) {
                Subtract(value, divisor_start, divisor);
                // Leading words emptied by the subtraction are skipped; a value that drops to zero
                // returns at once.
                while (value[value_start] == 0) {
                    if (++value_start == value.Length) {
                        return;
                    }
                }
                value_bits = 32 * (value.Length - value_start - 1)
                + BitLength(value[value_start]);
                // Stop once the value has fewer bits than the modulus, or the same number of bits
                // and is not larger.
                if (value_bits <= modulus_bits) {
                    if (value_bits < modulus_bits) {
                        return;
                    }
                    if (Compare(value, value_start, modulus, modulus_start) <= 0) {
                        break;
                    }
                }
            }
            difference = divisor_bits - value_bits;
            // When the divisor is one bit longer, its top word halved is compared with the value's
            // top word; if it is still larger, the shift grows to two bits.
            if (difference == 1) {
                long divisor_high = (divisor[divisor_start] & WordMask) >> 1;
                long value_high = value[value_start] & WordMask;
                if (divisor_high > value_high) {
                    difference++;
                }
            }
            if (difference < 2) {
                // A one-bit shift uses the cheaper single-bit routine.
                ShiftRightOne(divisor, divisor_start);
                divisor_bits--;
            } else {
                ShiftRight(divisor, divisor_start, difference);
                divisor_bits -= difference;
            }
            // Words emptied by the right shift are skipped, so comparisons and Subtract start at
            // the divisor's significant words.
            while (divisor[divisor_start] == 0) {
                divisor_start++;
            }
        }
    }

    /// <summary>
    /// Returns a new number shifted left by the given number of bits.
    /// </summary>
    private static int[] ShiftLeft(int[] words, int bits) {
        // The shift is split into whole words and a remaining bit count; 40 bits gives 1 word and
        // 8 bits.
        int word_shift = bits >> 5;
        int bit_shift = bits & 31;
        int[] result;
        // Copying into the front of a longer array leaves zero words at the low end; for example,
        // {5} shifted by 32 becomes {5, 0}.
        if (bit_shift == 0) {
            result = new int[words.Length + word_shift];
            ArrayUtil.Copy(words, 0, result, 0, words.Length);
        } else {
            int index = 0;
            int carry_shift = 32 - bit_shift;
            // These are the bits pushed out of the top word; the array only grows a word when they
            // are nonzero. {0x80000001} shifted by 1 gives {1, 2}.
            int high = (int)((words[0] & WordMask) >> carry_shift);
            if (high != 0) {
                result = new int[words.Length + word_shift + 1];
                result[index++] = high;
            } else {
                result = new int[words.Length + word_shift];
            }
            int current = words[0];
            for (int word_index = 0; word_index < words.Length - 1; word_index++) {
                int next = words[word_index + 1];
                result[index++] = current << bit_shift
                | (int)((next & WordMask) >> carry_shift);
                current = next;
            }
            result[index] = words[words.Length - 1] << bit_shift;
        }
        return result;
    }

    /// <summary>
    /// Shifts the words from <paramref name="start"/> onwards right by
    /// the given number of bits, in place.
    /// </summary>
    private static void ShiftRight(int[] words, int start, int bits) {
        // Whole words first move toward the low end by word_shift, dropping the lowest ones, and
        // the vacated words from start onward are zeroed.
        int word_start = (bits >> 5) + start;
        int bit_shift = bits & 31;
        if (word_start != start) {
            int word_shift = word_start - start;
            for (int index = words.Length - 1; index >= word_start; index--) {
                words[index] = words[index - word_shift];
            }
            for (int index = word_start - 1; index >= start; index--) {
                words[index] = 0;
            }
        }
        if (bit_shift == 0) {
            return;
        }
        int carry_shift = 32 - bit_shift;
        int current = words[words.Length - 1];
        // Working upward from the last word, each word takes the low bits of the more significant
        // word before it into its top bits.
        for (int index = words.Length - 1; index > word_start; index--) {
            int previous = words[index - 1];
            words[index] = (int)((current & WordMask) >> bit_shift)
            | previous << carry_shift;
            current = previous;
        }
        // The top word has nothing above it to take bits from.
        words[word_start] = (int)((words[word_start] & WordMask) >> bit_shift);
    }

    /// <summary>
    /// Shifts the words from <paramref name="start"/> onwards right by
    /// one bit, in place.
    /// </summary>
    private static void ShiftRightOne(int[] words, int start) {
        int index = words.Length;
        int current = words[index - 1];
        while (--index > start) {
            int previous = words[index - 1];
            // Bit 31 of each word comes from the low bit of the word before it; {1, 0} becomes {0,
            // 0x80000000}.
            words[index] = (int)((current & WordMask) >> 1) | previous << 31;
            current = previous;
        }
        words[start] = (int)((words[start] & WordMask) >> 1);
    }

    /// <summary>
    /// Subtracts the words of <paramref name="subtrahend"/> from
    /// <paramref name="start"/> onwards from the low end of
    /// <paramref name="minuend"/>, in place.
    /// </summary>
    private static void Subtract(int[] minuend, int start, int[] subtrahend) {
        // Both arrays are walked from their last, least significant word, so the subtrahend lines
        // up with the low end of the minuend.
        int minuend_index = minuend.Length;
        int subtrahend_index = subtrahend.Length;
        int borrow = 0;
        long difference;
        do {
            difference = minuend[--minuend_index] & WordMask;
            difference -= subtrahend[--subtrahend_index] & WordMask;
            difference += borrow;
            minuend[minuend_index] = (int)difference;
            // A negative difference shifts down to -1, a borrow that the next word's difference
            // adds. For example, 0 - 1 stores 0xFFFFFFFF and borrows.
            borrow = (int)(difference >> 63);
        } while (subtrahend_index > start);
        // A leftover borrow decrements more significant minuend words until one does not wrap to
        // -1. This relies on the minuend being at least as large as the subtracted part.
        if (borrow == 0) {
            return;
        }
        int word;
        do {
            minuend_index--;
            word = minuend[minuend_index] - 1;
            minuend[minuend_index] = word;
        } while (word == -1);
    }

    /// <summary>
    /// Returns the number without its leading zero words.
    /// </summary>
    private static int[] TrimLeadingZeros(int[] words) {
        // The same array comes back when nothing is trimmed; otherwise a shorter copy is returned,
        // which is empty for an all-zero input.
        int start = 0;
        while (start < words.Length && words[start] == 0) {
            start++;
        }
        if (start == 0) {
            return words;
        }
        int[] result = new int[words.Length - start];
        ArrayUtil.Copy(words, start, result, 0, result.Length);
        return result;
    }

    /// <summary>
    /// Writes the number as big-endian bytes, padded to the encoded
    /// length, into an array.
    /// </summary>
    private void WriteWords(int[] words, [ArrayParam] sbyte[] target, int offset) {
        int start = 0;
        while (start < words.Length && words[start] == 0) {
            start++;
        }
        // A zero value is written as _encoded_length zero bytes.
        if (start >= words.Length) {
            for (int index = 0; index < _encoded_length; index++) {
                target[offset++] = 0;
            }
            return;
        }
        // This counts the significant bytes: a top word of 0x00012345 has 17 bits, and (17 + 7) >>
        // 3 gives 3 bytes.
        int byte_count = (((words.Length - start - 1) << 5)
        + BitLength(words[start]) + 7) >> 3;
        if (byte_count > _encoded_length) {
            byte_count = _encoded_length;
        }
        // Zero bytes are written first, so the output fills _encoded_length bytes.
        for (int index = byte_count; index < _encoded_length; index++) {
            target[offset++] = 0;
        }
        // The top word supplies only byte_count & 3 bytes, here 3 for 0x00012345. Case 0 leaves
        // the full top word to the loop below.
        switch (byte_count & 3) {
        case 1:
            target[offset++] = (sbyte)words[start];
            start++;
            break;
        case 2:
            target[offset++] = (sbyte)(words[start] >> 8);
            target[offset++] = (sbyte)words[start];
            start++;
            break;
        case 3:
            target[offset++] = (sbyte)(words[start] >> 16);
            target[offset++] = (sbyte)(words[start] >> 8);
            target[offset++] = (sbyte)words[start];
            start++;
            break;
        }
        // The remaining words are written as four big-endian bytes each; the sbyte cast keeps the
        // low 8 bits of each shift.
        for (int index = start; index < words.Length; index++) {
            target[offset++] = (sbyte)(words[index] >> 24);
            target[offset++] = (sbyte)(words[index] >> 16);
            target[offset++] = (sbyte)(words[index] >> 8);
            target[offset++] = (sbyte)words[index];
        }
    }

    /// <summary>
    /// Writes the number as big-endian bytes, padded to the encoded
    /// length, into a buffer.
    /// </summary>
    private void WriteWords(int[] words, ByteBuffer target) {
        int start = 0;
        while (start < words.Length && words[start] == 0) {
            start++;
        }
        // Same layout as the array overload, written through PutByte.
        if (start >= words.Length) {
            for (int index = 0; index < _encoded_length; index++) {
                target.PutByte((sbyte)0);
            }
            return;
        }
        // Significant bytes, clamped to the encoded length and left-padded with zeros as in the
        // array overload.
        int byte_count = (((words.Length - start - 1) << 5)
        + BitLength(words[start]) + 7) >> 3;
        if (byte_count > _encoded_length) {
            byte_count = _encoded_length;
        }
        for (int index = byte_count; index < _encoded_length; index++) {
            target.PutByte((sbyte)0);
        }
        // The top word's partial bytes come first, then four bytes for each remaining word.
        switch (byte_count & 3) {
        case 1:
            target.PutByte((sbyte)words[start]);
            start++;
            break;
        case 2:
            target.PutByte((sbyte)(words[start] >> 8));
            target.PutByte((sbyte)words[start]);
            start++;
            break;
        case 3:
            target.PutByte((sbyte)(words[start] >> 16));
            target.PutByte((sbyte)(words[start] >> 8));
            target.PutByte((sbyte)words[start]);
            start++;
            break;
        }
        for (int index = start; index < words.Length; index++) {
            target.PutByte((sbyte)(words[index] >> 24));
            target.PutByte((sbyte)(words[index] >> 16));
            target.PutByte((sbyte)(words[index] >> 8));
            target.PutByte((sbyte)words[index]);
        }
    }
}
