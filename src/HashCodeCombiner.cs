/*
 * Folds values of several kinds into 32-bit hash codes that take a running hashCode, so calls can
 * be chained, for example h = CombineString(s, CombineInt(a, 0)). Most helpers multiply the
 * running code by 397 and XOR in the new value, so the order of the calls matters. Floats and
 * doubles are hashed through their bit patterns.
 */
using System;

internal static class HashCodeCombiner {
    [HotPath]
    public static int CombineSingle(float value, int hashCode = 0) {
        return MixInt(PlatformInfo.SingleToBits(value), hashCode);
    }
    [HotPath]
    public static int CombineDouble(double value, int hashCode = 0) {
        return CombineLong(PlatformInfo.DoubleToBits(value), hashCode);
    }
    /// <summary>
    /// Unlike the other helpers, multiplies value rather than the running hashCode, and does no
    /// mixing.
    /// </summary>
    [HotPath]
    public static int CombineInt(int value, int hashCode) {
        return (value * 397) ^ hashCode;
    }
    [HotPath]
    public static int MixInt(int value, int hashCode = 0) {
        value = (~value) + (value << 15);
        value ^= ((value >> 12) & 1048575);
        value += value << 2;
        value ^= ((value >> 4) & 268435455);
        value *= 2057;
        value = value ^ ((value >> 16) & 65535);
        return ((hashCode * 397) ^ value);
    }
    [HotPath]
    public static int CombineLong(long value, int hashCode = 0) {
        var _value = value;
        _value = (~_value) + (_value << 18);
        _value ^= ((_value >> 31) & 8589934591);
        _value *= 21;
        _value = _value ^ ((_value >> 11) & 9007199254740991);
        _value += _value << 6;
        _value ^= ((_value >> 22) & 1073741823);
        return (hashCode * 397) ^ ((int) _value);
    }
    /// <summary>
    /// Uses the object's own GetHashCode, so equal objects hash alike; null leaves hashCode
    /// unchanged.
    /// </summary>
    [HotPath]
    public static int CombineObject(object value, int hashCode = 0) {
        if (value != null){
            return hashCode * 397 ^ value.GetHashCode();
        }
        return hashCode;
    }
    /// <summary>
    /// Uses the identity hash instead, so two equal but distinct objects give different codes.
    /// </summary>
    [HotPath]
    public static int MixObject(object value, int hashCode = 0) {
        if (value != null){
            return hashCode * 397 ^ Comparers<object>.IdentityHashCode(value);
        }
        return hashCode;
    }
    /// <summary>
    /// The minimum &gt; 0 test guards the first division, and numerator / minimum &gt; 4 makes
    /// numerator positive before it is used as a divisor. Example: 2, 10 and 15 give 5 &gt; 4 and 1
    /// &lt; 2, so the result is true.
    /// </summary>
    public static bool IsSaneGrowth(int minimum, int numerator, int denominator) {
        return minimum > 0 && numerator / minimum > 4 && denominator / numerator < 2;
    }
    [HotPath]
    public static int CombineString(string value, int hashCode = 0, bool caseSensitive = true) {
        if (value == null){
            return hashCode;
        }
        int hash1;
        int hash2;
        hash1 = hash2 = 352654597;
        var end = value.Length;
        var index = 0;
        if (caseSensitive) {
            for (; end - index >= 4; index += 4) {
                hash1 = ((((hash1 << 5) + hash1) + (hash1 >> 27)) ^ (value[index] | (value[index + 1] << 16)));
                hash2 = ((((hash2 << 5) + hash2) + (hash2 >> 27)) ^ (value[index + 2] | (value[index + 3] << 16)));
            }
            switch (end - index) {
                case 1:
                    hash1 = (((hash1 << 5) + hash1) + (hash1 >> 27)) ^ value[index];
                    break;
                case 2:
                    hash1 = ((((hash1 << 5) + hash1) + (hash1 >> 27)) ^ (value[index] | (value[index + 1] << 16)));
                    break;
                case 3:
                    hash1 = ((((hash1 << 5) + hash1) + (hash1 >> 27)) ^ (value[index] | (value[index + 1] << 16)));
                    hash2 = ((((hash2 << 5) + hash2) + (hash2 >> 27)) ^ value[index + 2]);
                    break;
            }
        } else {
            for (; end - index >= 4; index += 4) {
                hash1 = ((((hash1 << 5) + hash1) + (hash1 >> 27)) ^ (StringUtil.ToLower(value[index]) | (StringUtil.ToLower(value[index + 1]) << 16)));
                hash2 = ((((hash2 << 5) + hash2) + (hash2 >> 27)) ^ (StringUtil.ToLower(value[index + 2]) | (StringUtil.ToLower(value[index + 3]) << 16)));
            }
            switch (end - index) {
                case 1:
                    hash1 = (((hash1 << 5) + hash1) + (hash1 >> 27)) ^ StringUtil.ToLower(value[index]);
                    break;
                case 2:
                    hash1 = ((((hash1 << 5) + hash1) + (hash1 >> 27)) ^ (StringUtil.ToLower(value[index]) | (StringUtil.ToLower(value[index + 1]) << 16)));
                    break;
                case 3:
                    hash1 = ((((hash1 << 5) + hash1) + (hash1 >> 27)) ^ (StringUtil.ToLower(value[index]) | (StringUtil.ToLower(value[index + 1]) << 16)));
                    hash2 = ((((hash2 << 5) + hash2) + (hash2 >> 27)) ^ StringUtil.ToLower(value[index + 2]));
                    break;
            }
        }
        return hashCode ^ (hash1 + (hash2 * 1566083941));
    }
}
