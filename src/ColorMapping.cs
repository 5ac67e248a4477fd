using System;

internal struct ColorMapping
{
}
