using System;

internal sealed partial class CanopyFilter
{
    float IFilter.Single
    {
        get { return this.MinWeight; }
        set { this.MinWeight = value; }
    }

    bool IResettable.IsAtEnd
    {
        get { return this.HasClassifier; }
    }
}
