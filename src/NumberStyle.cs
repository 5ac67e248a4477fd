using System;

/// <summary>
/// Number formatting style. Bits 0-5 hold the minimum digit count minus one, bits 6-7 the radix,
/// bits 8-9 the floating-point notation and bits 10-25 a biased scale exponent (see
/// CharArrayBuilder.Append); the remaining bits are independent options.
/// </summary>
[Flags]
internal enum NumberStyle : long
{
    None = 0,
    Default = 0,
    Decimal = 0,
    OneDecimal = 1,
    FourDigits = 3,
    Hex = 0x40,
    Hexadecimal = 0x40,
    Oct = 0x80,
    RadixMask = 0xC0,
    BaseMask = 0xC0,
    Hex32 = Hex | 7,
    HexPadded = Hex | ZeroPadded | 7,
    Fixed = 0x100,
    Sci = 0x200,
    PrecisionMask = 0x300,
    Grouped = 1L << 26,
    ZeroPadded = 1L << 27,
    Compact = 1L << 28,
    RoundTrip = 1L << 29,
    SinglePrecision = 1L << 30,
    DoublePrecision = 1L << 31,
    Invariant = 1L << 32,
    IntegralNumber = 1L << 33,
    Plain = 1L << 34,
    Float = 1L << 35,
    Undefined = 1L << 36,
    RoundTripSingle = RoundTrip | SinglePrecision,
}
