using System;

sealed partial class MapView
{
    ITree IGridView.Source6 => CurrentMap;

    int IGridView.Index => CurrentLevel;

    bool IFlagB.IsLatched
    {
        get { return IsEnabled; }
        set { IsEnabled = value; }
    }
}
