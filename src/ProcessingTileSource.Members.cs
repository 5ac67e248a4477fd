using System;

sealed partial class ProcessingTileSource
{
    CommandCallback ITaggedSurface.Callback
    {
        get { return Processor; }
        set { Processor = value; }
    }

    object ITaggedSurface.Tag
    {
        get { return UserState; }
        set { UserState = value; }
    }
}
