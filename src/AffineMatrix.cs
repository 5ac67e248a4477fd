using System;

internal partial struct AffineMatrix
{
}
