/// <summary>The busy flag under the name the widgets poll: while loads run, they keep repainting.</summary>
internal sealed partial class ResourceLoader
{
}
