/// <summary>The type descriptor that the resource package sets up at start.</summary>
internal static class SceneConverter
{
    public static readonly ReadContext TypeInfo = new ReadContext();
}
