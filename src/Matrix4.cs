using System;

internal partial struct Matrix4
{
}
