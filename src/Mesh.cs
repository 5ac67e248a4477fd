internal class Mesh
{
}
