using System;

internal partial struct ColorMapping
{
}
