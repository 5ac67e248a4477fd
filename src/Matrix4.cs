using System;

internal struct Matrix4
{
}
