using System;

internal partial class FixedArray
{
    int ICursor.Position
    {
        get { return this.Length; }
    }
}
