/// <summary>A sidebar block of documentation content.</summary>
internal sealed partial class SidebarNode
{
}
