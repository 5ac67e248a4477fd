/// <summary>
/// Turns angles in degrees into byte codes from 0 to 255 and packs them into the eight bytes of a
/// long. PackAngle quantizes the angle of offset/distance with QuantizeAngle and stores it in one
/// chosen byte. ComputeAngle shifts offset by a signed entry of the read-only slopes table, picked
/// by such a code, and returns the resulting angle.
/// </summary>
static class AngleMath
{
    /// <summary>
    /// Maps 1.5 codes per degree around 128, clamps, then truncates: 10 gives 143, -90 gives 0, and
    /// 90 gives 255.
    /// </summary>
    [HotPath]
    public static int QuantizeAngle(float angle) =>
      (int)MathUtil.Clamp(128f + angle * 1.5f, 0f, 255f);

    /// <summary>
    /// The eight bytes sum to 0..2040, so subtracting 1020 and scaling by 85 spans -86700 (value 0)
    /// to 86700 (value -1).
    /// </summary>
    [HotPath]
    public static int HashBytes(long value) =>
      ((int)((value >>  0) & 0xFF) +
       (int)((value >>  8) & 0xFF) +
       (int)((value >> 16) & 0xFF) +
       (int)((value >> 24) & 0xFF) +
       (int)((value >> 32) & 0xFF) +
       (int)((value >> 40) & 0xFF) +
       (int)((value >> 48) & 0xFF) +
       (int)((value >> 56) & 0xFF) - 1020) * 85;

    /// <summary>
    /// Taking Sign as -1, 0 or 1, the signs of (xCount, zCount) map to (+,+) 7, (+,0) 0, (+,-) 1,
    /// (0,-) 2, (-,-) 3, (-,0) 4, (-,+) 5 and (0,+) 6, and (0,0) also gives 6.
    /// </summary>
    [HotPath]
    public static int Combine(int xCount, int zCount)
    {
        int x = 1 + MathUtil.Sign(xCount);
        int z = 1 - MathUtil.Sign(zCount);

        return (5 + x - z + z * x + ((x * (z >> 1)) << 2)) & 7;
    }

    [HotPath]
    public static float ComputeAngle(
      float distance,
      float offset,
      int value)
    {
        // value must lie in 0..255: 200 adds slopes[72] * distance / 1.2 and 55 subtracts it,
        // while any other value throws IndexOutOfRangeException.
        offset += (value > 127 ? slopes[value - 128] : -slopes[127 - value]) * distance / 1.2f;

        // 180/π converts the arctangent from radians to degrees.
        return (float)(MathUtil.Atan(offset / distance) * 57.29577951308232);
    }

    [HotPath]
    public static long PackAngle(
      long color, int alias, float distance, float offset)
    {
        // alias 10 gives 10 & 7 = 2, which selects byte 2 at bit 16.
        int shift = (alias & 7) << 3;

        long use = (color >> shift) & 0xFF; color &= ~(0xFFL << shift);

        int phase = QuantizeAngle((float)(MathUtil.Atan(offset / distance) *
          57.29577951308232));

        // Keeps the larger of the old byte and the new code, so a stored byte never decreases.
        return color | (MathUtil.Max(use, phase) << shift);
    }

    private static readonly float[] slopes =
        {
            0.0058178296f, 0.017455066f,
            0.029097028f, 0.04074688f,
            0.05240778f, 0.06408291f,
            0.07577547f, 0.087488666f,
            0.09922573f, 0.110989936f,
            0.12278456f, 0.13461293f,
            0.14647843f, 0.15838444f,
            0.17033441f, 0.18233186f,
            0.19438031f, 0.2064834f,
            0.21864477f, 0.23086819f,
            0.24315746f, 0.25551647f,
            0.2679492f, 0.28045967f,
            0.2930521f, 0.30573067f,
            0.3184998f, 0.33136392f,
            0.3443276f, 0.35739562f,
            0.37057275f, 0.38386405f,
            0.39727458f, 0.4108097f,
            0.4244748f, 0.4382756f,
            0.45221788f, 0.46630767f,
            0.48055118f, 0.49495488f,
            0.5095255f, 0.5242698f,
            0.5391952f, 0.55430907f,
            0.5696191f, 0.5851335f,
            0.6008606f, 0.6168092f,
            0.63298833f, 0.64940757f,
            0.6660769f, 0.6830066f,
            0.70020753f, 0.71769106f,
            0.7354691f, 0.75355405f,
            0.77195895f, 0.79069746f,
            0.80978405f, 0.8292337f,
            0.8490624f, 0.8692867f,
            0.8899244f, 0.910994f,
            0.9325151f, 0.9545083f,
            0.9769956f, 1f,
            1.0235461f, 1.0476598f,
            1.0723687f, 1.097702f,
            1.123691f, 1.1503685f,
            1.1777698f, 1.2059326f,
            1.2348971f, 1.2647061f,
            1.2954056f, 1.3270448f,
            1.3596764f, 1.3933572f,
            1.428148f, 1.4641148f,
            1.5013282f, 1.539865f,
            1.579808f, 1.6212469f,
            1.6642795f, 1.7090117f,
            1.755559f, 1.8040477f,
            1.8546159f, 1.9074148f,
            1.9626105f, 2.0203862f,
            2.0809438f, 2.144507f,
            2.2113235f, 2.2816694f,
            2.3558524f, 2.4342172f,
            2.5171506f, 2.605089f,
            2.6985254f, 2.79802f,
            2.9042108f, 3.0178301f,
            3.1397195f, 3.2708526f,
            3.4123626f, 3.565575f,
            3.732051f, 3.913642f,
            4.112561f, 4.3314757f,
            4.573629f, 4.8430047f,
            5.144554f, 5.484505f,
            5.8708043f, 6.3137517f,
            6.826944f, 7.428706f,
            8.144346f, 9.009826f,
            10.078032f, 11.430053f
        };
}
