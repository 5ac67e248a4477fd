using System;

internal static class ArrayMath
{
}
