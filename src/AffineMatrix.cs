using System;

internal struct AffineMatrix
{
}
