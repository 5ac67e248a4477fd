using System;

/// <summary>
/// Event data of a change notification: the notifier and the value it sent.
/// </summary>
internal sealed class ChangedArgs : EventArgs
{
    public readonly INotifySource Source;

    public readonly object Value;

    public ChangedArgs(INotifySource source, object value)
    {
        Source = source;
        Value = value;
    }
}
