sealed partial class RefinementThread
{
    private MeshBuffer buffer;
}
