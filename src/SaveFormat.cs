using System;

internal enum SaveFormat
{
}
