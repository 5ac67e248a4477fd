/// <summary>
/// A named unit of work that runs in a task domain.
/// </summary>
internal interface ILinkable
{
    string Name { get; }
    IContext Domain { get; set; }
}
