using tpl_bool = System.Boolean;

/// <summary>Static methods for working with packed material values that hold four channel identifiers and four channel weights.</summary>
internal static class MaterialMath {
  /// <summary>Gets the binder that converts packed material values to and from configuration values.</summary>
  public static IBinder<long> Materials {
    get {
      return MaterialConverter.Instance.GetInstance();
    }
  }

  /// <summary>Measures the largest per-channel weight difference between two packed material values.</summary>
  /// <param name="a">A packed material value.</param>
  /// <param name="b">A packed material value.</param>
  /// <returns>Returns zero if the two values are equal, otherwise the largest weight difference, saturated at <c>255</c>.</returns>
  [HotPath] public static int ComputeDistance(long a, long b) {
    if (a == b) return 0;
    int x, y;
    tpl_bool x_done, y_done;
    int signum = 0;
    x_done = y_done = false;
    // Channel identifiers sit in bits 32..63 and weights in bits 0..31, so byte i of the low half
    // is the weight of the identifier in byte i of the high half.
    x = (int)(a >> 32 & 0xFFL);
    y = (int)(b >> 32 & 0xFFL);
    int remaining = 4;
    int next;
    // Both values are walked together like a merge of two lists in descending identifier order, so
    // channels present in only one value count their full weight as difference.
    do {
      // The side whose current identifier is larger, or the side still running while the other is
      // done, advances alone.
      if (x_done || (!y_done && x < y)) {
        if ((signum = MathUtil.Max(signum, (int)(b & 0xFFL))) == 0xFF) return 0xFF;
        b >>= 8;
        // Padding slots repeat the previous identifier, so seeing the same identifier again marks
        // that side as exhausted.
        if ((next = (int)(b >> 32 & 0xFFL)) == y) y_done = true;
        else y = next;
      }
      else if (y_done || y < x) {
        if ((signum = MathUtil.Max(signum, (int)(a & 0xFFL))) == 0xFF) return 0xFF;
        a >>= 8;
        if ((next = (int)(a >> 32 & 0xFFL)) == x) x_done = true;
        else x = next;
      }
      else {
        // Matching identifiers compare their weights directly, so 200 against 150 yields 50.
        if ((signum = MathUtil.Max(signum, (int)MathUtil.Abs((a & 0xFFL) - (b & 0xFFL)))) == 0xFF) return 0xFF;
        a >>= 8;
        if ((next = (int)(a >> 32 & 0xFFL)) == x) x_done = true;
        else x = next;
        b >>= 8;
        if ((next = (int)(b >> 32 & 0xFFL)) == y) y_done = true;
        else y = next;
      }
      // At most four steps are taken, so a channel of one value may be left unvisited once the
      // other value has used up the budget.
      --remaining;
    } while (remaining > 0 && (!x_done || !y_done));
    return signum;
  }

  /// <summary>Creates a packed material value that uses the same channel identifier in all four channel slots.</summary>
  /// <param name="id">A channel identifier.</param>
  /// <param name="weight">The weight of the channel, clamped to <c>0..255</c>.</param>
  /// <returns>Returns the packed material value, or <c>0</c> if <paramref name="weight"/> is zero.</returns>
  [HotPath] public static long ReplicateByte(int id, int weight = 0xFF) {
    // A zero weight gives the all-zero value, which is the empty material everywhere else in this
    // class.
    if (weight == 0) return 0L;
    // Copies the low byte of the identifier into all four identifier slots, so an id of 7 becomes
    // 0x07070707 in the high half; only the first slot gets a weight.
    id |= id << 8;
    id |= id << 16;
    return (long)id << 32 & ~0xFFFFFFFFL | MathUtil.Clamp(weight, 0, 255);
  }

  /// <summary>Creates a packed material value from four channel identifiers and their weights.</summary>
  /// <param name="id0">The first channel identifier, or a negative number if absent.</param>
  /// <param name="id1">The second channel identifier, or a negative number if absent.</param>
  /// <param name="id2">The third channel identifier, or a negative number if absent.</param>
  /// <param name="id3">The fourth channel identifier, or a negative number if absent.</param>
  /// <param name="w0">The weight of the first channel.</param>
  /// <param name="w1">The weight of the second channel.</param>
  /// <param name="w2">The weight of the third channel.</param>
  /// <param name="w3">The weight of the fourth channel.</param>
  /// <returns>Returns a packed material value with channels sorted by descending identifier and equal identifiers merged.</returns>
  [HotPath] public static long SortWeights(
    int id0, int id1, int id2, int id3, int w0, int w1, int w2, int w3
  ) {
    // An absent identifier drops its weight and a non-positive weight drops its identifier, so the
    // sort below sees consistent pairs.
    if (id0 < 0) w0 = 0;
    else if (w0 <= 0) id0 = -1;
    if (id1 < 0) w1 = 0;
    else if (w1 <= 0) id1 = -1;
    if (id2 < 0) w2 = 0;
    else if (w2 <= 0) id2 = -1;
    if (id3 < 0) w3 = 0;
    else if (w3 <= 0) id3 = -1;

    // A five-comparison sorting network for four items; the third swap moves the second pair with
    // the first so both pairs stay sorted before the final two fixes.
    if (id0 < id1) {
      (id0, id1) = (id1, id0);
      (w0, w1) = (w1, w0);
    }
    if (id2 < id3) {
      (id2, id3) = (id3, id2);
      (w2, w3) = (w3, w2);
    }
    if (id0 < id2) {
      (id0, id2) = (id2, id0);
      (w0, w2) = (w2, w0);
      (id1, id3) = (id3, id1);
      (w1, w3) = (w3, w1);
    }
    if (id1 < id2) {
      (id1, id2) = (id2, id1);
      (w1, w2) = (w2, w1);
    }
    if (id2 < id3) {
      (id2, id3) = (id3, id2);
      (w2, w3) = (w3, w2);
    }

    // After sorting, equal identifiers are adjacent; merging from the tail forward lets a run of
    // three or four equal ids collapse into one slot, with sums capped at 255.
    if (id3 == id2 && w3 > 0) {
      w2 = MathUtil.Min(255, w2 + w3);
      w3 = 0;
    }
    if (id2 == id1 && w2 >= 0) {
      w1 = MathUtil.Min(255, w1 + w2);
      id2 = id3;
      w2 = w3;
      w3 = 0;
    }
    if (id1 == id0 && w1 >= 0) {
      w0 = MathUtil.Min(255, w0 + w1);
      id1 = id2;
      w1 = w2;
      id2 = id3;
      w2 = w3;
      w3 = 0;
    }

    // Absent slots repeat the previous identifier, which the scans in ComputeDistance and the
    // blend loops rely on to detect the end of a value.
    if (id0 < 0) id0 = 0;
    if (id1 < 0) id1 = id0;
    if (id2 < 0) id2 = id1;
    if (id3 < 0) id3 = id2;
    // Casts to long before shifting so identifiers in the upper 32 bits are not lost to int
    // overflow.
    return w0 | w1 << 8 | w2 << 16 | (long)w3 << 24 | (long)id0 << 32 | (long)id1 << 40 | (long)id2 << 48 | (long)id3 << 56;
  }

  /// <summary>Translates a packed material value into a bitmask of the channel identifiers that carry weight.</summary>
  /// <param name="value">A packed material value.</param>
  /// <returns>Returns the bitflags of the channel identifiers whose weight is non-zero.</returns>
  [HotPath] public static long ChannelMask(long value) {
    long mask = 0L;
    for (int i = 0; i < 4; ++i) {
      if (GetByte(value, i) != 0) {
        int id = GetChannel(value, i);
        // Identifiers of 64 or more wrap with the shift count, so the mask is only exact for
        // identifiers 0..63.
        mask |= 1L << id;
      }
    }
    return mask;
  }

  /// <summary>Returns the channel identifier at a channel index.</summary>
  /// <param name="value">A packed material value.</param>
  /// <param name="index">A channel index.</param>
  /// <returns>Returns the channel identifier (0..255) at the provided index.</returns>
  [HotPath] public static int GetChannel(long value, int index) {
    // The index is masked to 0..3, so larger indices wrap instead of reading other bits.
    return (int)(value >> (32 + ((index << 3) & 0x18)) & 0xFFL);
  }

  /// <summary>Merges the strongest four channels of two packed material values, each scaled by its own weight.</summary>
  /// <param name="a">A packed material value.</param>
  /// <param name="b">A packed material value.</param>
  /// <param name="wa">The weight of <paramref name="a"/>, from <c>0</c> to <c>255</c>.</param>
  /// <param name="wb">The weight of <paramref name="b"/>, from <c>0</c> to <c>255</c>.</param>
  /// <returns>Returns the blended packed material value.</returns>
  [HotPath] public static long BlendTopFour(long a, long b, int wa, int wb) {
    int current = -1;
    int sum = 0;
    int id0 = -1, id1 = -1, id2 = -1, id3 = -1;
    int s0 = 0, s1 = 0, s2 = 0, s3 = 0;
    // Loops while any weight byte is left; each step consumes the first channel of one value.
    while (((a | b) & 0xFFFFFFFFL) != 0L) {
      // Compares identifier and weight together, so the value with the larger leading identifier
      // goes first, ties broken by weight, keeping identifiers in descending order across both
      // values.
      if ((a & 0xFF000000FFL) < (b & 0xFF000000FFL)) {
        (a, b) = (b, a);
        (wa, wb) = (wb, wa);
      }
      int id = (int)(a >> 32 & 0xFFL);
      int weighted = (int)(a & 0xFFL) * wa;
      // Shifts the next channel into slot 0 and clears the top byte of each half so the consumed
      // slot reads as empty.
      a = a >> 8 & 0x00FFFFFF00FFFFFFL;
      // A new identifier closes the previous run; its summed weight is inserted into the top four,
      // ordered by descending sum, and smaller runs are dropped.
      if (id != current) {
        if (sum > 0) {
          if (sum >= s0) {
            (id3, id2, id1, id0) = (id2, id1, id0, current);
            (s3, s2, s1, s0) = (s2, s1, s0, sum);
          }
          else if (sum >= s1) {
            (id3, id2, id1) = (id2, id1, current);
            (s3, s2, s1) = (s2, s1, sum);
          }
          else if (sum >= s2) {
            (id3, id2) = (id2, current);
            (s3, s2) = (s2, sum);
          }
          else if (sum >= s3) {
            id3 = current;
            s3 = sum;
          }
        }
        current = id;
        sum = 0;
      }
      sum += weighted;
    }
    // Flushes the last run, which the loop never closes.
    if (sum > 0) {
      if (sum >= s0) {
        (id3, id2, id1, id0) = (id2, id1, id0, current);
        (s3, s2, s1, s0) = (s2, s1, s0, sum);
      }
      else if (sum >= s1) {
        (id3, id2, id1) = (id2, id1, current);
        (s3, s2, s1) = (s2, s1, sum);
      }
      else if (sum >= s2) {
        (id3, id2) = (id2, current);
        (s3, s2) = (s2, sum);
      }
      else if (sum >= s3) {
        id3 = current;
        s3 = sum;
      }
    }
    // Weights were products of two 0..255 values; dividing by 255 with rounding maps them back, so
    // 255 times 255 gives 255.
    s0 = MathUtil.Min((s0 + 128) / 255, 255);
    s1 = MathUtil.Min((s1 + 128) / 255, 255);
    s2 = MathUtil.Min((s2 + 128) / 255, 255);
    s3 = MathUtil.Min((s3 + 128) / 255, 255);
    return SortWeights(id0, id1, id2, id3, s0, s1, s2, s3);
  }

  /// <summary>Merges the strongest four channels of four packed material values, each scaled by a weight from <c>0</c> to <c>255</c>.</summary>
  /// <param name="p0">A packed material value.</param>
  /// <param name="p1">A packed material value.</param>
  /// <param name="p2">A packed material value.</param>
  /// <param name="p3">A packed material value.</param>
  /// <param name="w0">The weight of <paramref name="p0"/>.</param>
  /// <param name="w1">The weight of <paramref name="p1"/>.</param>
  /// <param name="w2">The weight of <paramref name="p2"/>.</param>
  /// <param name="w3">The weight of <paramref name="p3"/>.</param>
  /// <returns>Returns the blended packed material value.</returns>
  [HotPath] public static long BlendFour(
    long p0, long p1, long p2, long p3, int w0, int w1, int w2, int w3
  ) {
    int current = -1;
    int sum = 0;
    int id0 = -1, id1 = -1, id2 = -1, id3 = -1;
    int s0 = 0, s1 = 0, s2 = 0, s3 = 0;
    // Same merge as BlendTopFour, but the largest of four values is found with three comparisons
    // on each step.
    while (((p0 | p1 | p2 | p3) & 0xFFFFFFFFL) != 0L) {
      if ((p0 & 0xFF000000FFL) < (p1 & 0xFF000000FFL)) {
        (p0, p1) = (p1, p0);
        (w0, w1) = (w1, w0);
      }
      if ((p2 & 0xFF000000FFL) < (p3 & 0xFF000000FFL)) {
        (p2, p3) = (p3, p2);
        (w2, w3) = (w3, w2);
      }
      if ((p0 & 0xFF000000FFL) < (p2 & 0xFF000000FFL)) {
        (p0, p2) = (p2, p0);
        (w0, w2) = (w2, w0);
      }
      int id = (int)(p0 >> 32 & 0xFFL);
      int weighted = (int)(p0 & 0xFFL) * w0;
      p0 = p0 >> 8 & 0x00FFFFFF00FFFFFFL;
      if (id != current) {
        if (sum > 0) {
          if (sum >= s0) {
            (id3, id2, id1, id0) = (id2, id1, id0, current);
            (s3, s2, s1, s0) = (s2, s1, s0, sum);
          }
          else if (sum >= s1) {
            (id3, id2, id1) = (id2, id1, current);
            (s3, s2, s1) = (s2, s1, sum);
          }
          else if (sum >= s2) {
            (id3, id2) = (id2, current);
            (s3, s2) = (s2, sum);
          }
          else if (sum >= s3) {
            id3 = current;
            s3 = sum;
          }
        }
        current = id;
        sum = 0;
      }
      sum += weighted;
    }
    if (sum > 0) {
      if (sum >= s0) {
        (id3, id2, id1, id0) = (id2, id1, id0, current);
        (s3, s2, s1, s0) = (s2, s1, s0, sum);
      }
      else if (sum >= s1) {
        (id3, id2, id1) = (id2, id1, current);
        (s3, s2, s1) = (s2, s1, sum);
      }
      else if (sum >= s2) {
        (id3, id2) = (id2, current);
        (s3, s2) = (s2, sum);
      }
      else if (sum >= s3) {
        id3 = current;
        s3 = sum;
      }
    }
    s0 = MathUtil.Min((s0 + 128) / 255, 255);
    s1 = MathUtil.Min((s1 + 128) / 255, 255);
    s2 = MathUtil.Min((s2 + 128) / 255, 255);
    s3 = MathUtil.Min((s3 + 128) / 255, 255);
    return SortWeights(id0, id1, id2, id3, s0, s1, s2, s3);
  }

  /// <summary>Packs the smallest non-zero weight, the largest weight and the weight sum of a packed material value, with guard bits between the fields.</summary>
  /// <param name="value">A packed material value.</param>
  /// <returns>Returns the packed statistics.</returns>
  [HotPath] public static int PackStats(long value) {
    int first = (int)(value & 0xFFL);
    int min = first, max = first, sum = first;
    // A zero first weight starts the minimum at 256 so it is replaced by any non-zero weight; with
    // no weights at all the minimum field reads as 0.
    if (min == 0) min = 256;
    for (int i = 0; i < 3; ++i) {
      value >>= 8;
      int weight = (int)(value & 0xFFL);
      if (weight > 0 && weight < min) min = weight;
      if (weight > max) max = weight;
      sum += weight;
    }
    // Fields sit at bits 0, 10 and 20 with a set guard bit just above each, so subtracting two
    // stats words field by field never borrows across fields.
    return min & 0xFF | max << 10 | sum << 20 | unchecked((int)0x80080200);
  }

  /// <summary>Returns the largest weight of a value produced by <see cref="PackStats"/>.</summary>
  /// <param name="stats">A packed statistics value.</param>
  /// <returns>Returns the largest weight (0..255).</returns>
  [HotPath] public static int GetSpread(int stats) {
    return stats >> 10 & 0xFF;
  }

  /// <summary>Combines two values produced by <see cref="PackStats"/>, field by field.</summary>
  /// <param name="a">A packed statistics value.</param>
  /// <param name="b">A packed statistics value.</param>
  /// <returns>Returns the smaller minimum, the larger maximum and the larger sum.</returns>
  [HotPath] public static int ClampPair(int a, int b) {
    // With the guard bits, bit 8, 18 and 30 of the difference tell whether the field of a is at
    // least that of b, with no branch per field.
    int difference = a - b;
    // Keeps the smaller minimum by clearing the minimum field of the other value.
    if ((difference & 0x100) == 0) a &= ~0xFF;
    else b &= ~0xFF;
    // Keeps the larger maximum; the mask also covers the guard bit so only one guard survives the
    // final OR.
    if ((difference & 0x40000) == 0) b &= ~0x3FC00;
    else a &= ~0x3FC00;
    if ((difference & 0x40000000) == 0) b &= ~0x3FF00000;
    else a &= ~0x3FF00000;
    return a | b;
  }

  /// <summary>Returns the lowest byte of a value.</summary>
  /// <param name="value">A value.</param>
  /// <returns>Returns the lowest byte (0..255).</returns>
  [HotPath] public static int GetLowByte(int value) {
    return value & 0xFF;
  }

  /// <summary>Returns the channel weight at a channel index.</summary>
  /// <param name="value">A packed material value.</param>
  /// <param name="index">A channel index.</param>
  /// <returns>Returns the channel weight (0..255) at the provided index.</returns>
  [HotPath] public static int GetByte(long value, int index) {
    return (int)(value >> ((index << 3) & 0x18) & 0xFFL);
  }

  /// <summary>Attempts to return the first channel weight for a given channel identifier.</summary>
  /// <param name="value">A packed material value.</param>
  /// <param name="channelId">A channel identifier.</param>
  /// <returns>Returns the first channel weight (0..255) whose identifier matches <paramref name="channelId"/>, or <c>0</c> if no such channel is present.</returns>
  [HotPath] public static int FindChannelIndex(long value, int channelId) {
    for (int i = 0; i < 4; ++i) {
      // Returns the weight rather than the slot index, and zero when the identifier is not
      // present.
      if ((value >> 32 & 0xFFL) == channelId) return (int)(value & 0xFFL);
      value >>= 8;
    }
    return 0;
  }

  /// <summary>Adds the weights of all channels of a packed material value.</summary>
  /// <param name="value">A packed material value.</param>
  /// <returns>Returns the combined weight of each channel (0..1020).</returns>
  [HotPath] public static int SumChannels(long value) {
    return (int)((value & 0xFFL) + (value >> 8 & 0xFFL) + (value >> 16 & 0xFFL) + (value >> 24 & 0xFFL));
  }

  /// <summary>Interpolates between four consecutive packed material values with cubic interpolating weights.</summary>
  /// <param name="p0">The value before the interpolated range.</param>
  /// <param name="p1">The value at the start of the interpolated range.</param>
  /// <param name="p2">The value at the end of the interpolated range.</param>
  /// <param name="p3">The value after the interpolated range.</param>
  /// <param name="t">A position from <c>0</c> to <c>0x10000</c> within the interpolated range.</param>
  /// <returns>Returns the interpolated packed material value.</returns>
  [HotPath] internal static long MixFour(long p0, long p1, long p2, long p3, int t) {
    // Both orders give the same curve with t mirrored, so the operands are put in one canonical
    // order before rounding, making results independent of direction.
    if (p0 + p1 > p2 + p3) {
      return MixFour(p3, p2, p1, p0, 0x10000 - t);
    }
    long tt = (long)t * (long)t;
    long ttt = tt * t;
    // Weights are 16-bit fixed point with t in 0..0x10000; at t=0 the weights are 0x10000 for p1
    // and zero for the others.
    int w1 = (int)((562949953421312L - 327680L * tt + 3L * ttt + 4294967296L) / 8589934592L);
    int w2 = (int)((4294967296L * t + 262144L * tt - 3L * ttt + 4294967296L) / 8589934592L);
    int w3 = (int)((ttt - 65536L * tt + 4294967296L) / 8589934592L);
    // Deriving the first weight from the others makes the four always sum to 0x10000 despite
    // rounding.
    return BlendFourFixedPoint(p0, p1, p2, p3, 0x10000 - w1 - w2 - w3, w1, w2, w3);
  }

  /// <summary>Merges the strongest four channels of four packed material values, each scaled by a 16-bit fixed-point weight.</summary>
  /// <param name="p0">A packed material value.</param>
  /// <param name="p1">A packed material value.</param>
  /// <param name="p2">A packed material value.</param>
  /// <param name="p3">A packed material value.</param>
  /// <param name="w0">The weight of <paramref name="p0"/>.</param>
  /// <param name="w1">The weight of <paramref name="p1"/>.</param>
  /// <param name="w2">The weight of <paramref name="p2"/>.</param>
  /// <param name="w3">The weight of <paramref name="p3"/>.</param>
  /// <returns>Returns the blended packed material value.</returns>
  [HotPath] private static long BlendFourFixedPoint(
    long p0, long p1, long p2, long p3, int w0, int w1, int w2, int w3
  ) {
    int current = -1;
    int sum = 0;
    int id0 = -1, id1 = -1, id2 = -1, id3 = -1;
    int s0 = 0, s1 = 0, s2 = 0, s3 = 0;
    while (((p0 | p1 | p2 | p3) & 0xFFFFFFFFL) != 0L) {
      if ((p0 & 0xFF000000FFL) < (p1 & 0xFF000000FFL)) {
        (p0, p1) = (p1, p0);
        (w0, w1) = (w1, w0);
      }
      if ((p2 & 0xFF000000FFL) < (p3 & 0xFF000000FFL)) {
        (p2, p3) = (p3, p2);
        (w2, w3) = (w3, w2);
      }
      if ((p0 & 0xFF000000FFL) < (p2 & 0xFF000000FFL)) {
        (p0, p2) = (p2, p0);
        (w0, w2) = (w2, w0);
      }
      int id = (int)(p0 >> 32 & 0xFFL);
      int weighted = (int)(p0 & 0xFFL) * w0;
      p0 = p0 >> 8 & 0x00FFFFFF00FFFFFFL;
      if (id != current) {
        if (sum > 0) {
          if (sum >= s0) {
            (id3, id2, id1, id0) = (id2, id1, id0, current);
            (s3, s2, s1, s0) = (s2, s1, s0, sum);
          }
          else if (sum >= s1) {
            (id3, id2, id1) = (id2, id1, current);
            (s3, s2, s1) = (s2, s1, sum);
          }
          else if (sum >= s2) {
            (id3, id2) = (id2, current);
            (s3, s2) = (s2, sum);
          }
          else if (sum >= s3) {
            id3 = current;
            s3 = sum;
          }
        }
        current = id;
        sum = 0;
      }
      sum += weighted;
    }
    if (sum > 0) {
      if (sum >= s0) {
        (id3, id2, id1, id0) = (id2, id1, id0, current);
        (s3, s2, s1, s0) = (s2, s1, s0, sum);
      }
      else if (sum >= s1) {
        (id3, id2, id1) = (id2, id1, current);
        (s3, s2, s1) = (s2, s1, sum);
      }
      else if (sum >= s2) {
        (id3, id2) = (id2, current);
        (s3, s2) = (s2, sum);
      }
      else if (sum >= s3) {
        id3 = current;
        s3 = sum;
      }
    }
    // Weight times 16-bit fraction is shifted back by 16 bits with rounding, then capped at 255.
    s0 = MathUtil.Min(s0 + 32768 >> 16, 255);
    s1 = MathUtil.Min(s1 + 32768 >> 16, 255);
    s2 = MathUtil.Min(s2 + 32768 >> 16, 255);
    s3 = MathUtil.Min(s3 + 32768 >> 16, 255);
    return SortWeights(id0, id1, id2, id3, s0, s1, s2, s3);
  }

  /// <summary>Interpolates between four consecutive packed material values with cubic B-spline weights.</summary>
  /// <param name="p0">The value before the interpolated range.</param>
  /// <param name="p1">The value at the start of the interpolated range.</param>
  /// <param name="p2">The value at the end of the interpolated range.</param>
  /// <param name="p3">The value after the interpolated range.</param>
  /// <param name="t">A position from <c>0</c> to <c>0x10000</c> within the interpolated range.</param>
  /// <returns>Returns the interpolated packed material value.</returns>
  [HotPath] internal static long MixFourRounded(long p0, long p1, long p2, long p3, int t) {
    if (p0 + p1 > p2 + p3) {
      return MixFourRounded(p3, p2, p1, p0, 0x10000 - t);
    }
    long tt = (long)t * (long)t;
    long ttt = tt * t;
    // At t=0 the weights come out near 1/6, 4/6 and 1/6 of 0x10000 for p0, p1 and p2, so the curve
    // smooths rather than passes through p1.
    int w1 = (int)((1125899906842624L - 393216L * tt + 3L * ttt + 12884901888L) / 25769803776L);
    int w2 = (int)((281474976710656L + 12884901888L * t + 196608L * tt - 3L * ttt + 12884901888L) / 25769803776L);
    int w3 = (int)((ttt + 12884901888L) / 25769803776L);
    return BlendFourFixedPoint(p0, p1, p2, p3, 0x10000 - w1 - w2 - w3, w1, w2, w3);
  }
}
