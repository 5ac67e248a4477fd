using System;

internal static class Cast2<T>
{
}
