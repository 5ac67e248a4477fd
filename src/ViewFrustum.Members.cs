using System;

internal sealed partial class ViewFrustum
{
    bool IFlagA.IsArmed
    {
        get { return this.Enabled; }
        set { this.Enabled = value; }
    }
}
