internal static class ShapeFormat
{
}
