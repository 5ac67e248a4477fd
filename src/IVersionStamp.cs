/// <summary>A drawable source: its bounds, a version that changes with its content, and the source it stands for.</summary>
internal interface IVersionStamp
{
    Rect2f Size { get; }

    long Version { get; }

    IVersionStamp Resolve();
}
