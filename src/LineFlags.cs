using System;

[Flags]
internal enum LineFlags
{
    None = 0,
    NoFilter = 1
}
