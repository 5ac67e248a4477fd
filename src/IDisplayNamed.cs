/// <summary>A declaration shown under a name of its own (the plain declared name).</summary>
internal interface IDisplayNamed
{
    string DisplayName { get; }
}
