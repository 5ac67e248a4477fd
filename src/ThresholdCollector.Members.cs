using System;

internal sealed partial class ThresholdCollector
{
    bool IResettable.IsAtEnd
    {
        get { return this.HasLevels; }
    }
}
