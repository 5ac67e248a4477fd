internal static class LayerSet
{
}
