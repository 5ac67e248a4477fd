internal static class ProjectionFactory
{
}
