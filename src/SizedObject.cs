/// <summary>An object that can tell its size, such as the number of symbols a set of scripts declares.</summary>
internal abstract class SizedObject
{
    protected abstract int Size { get; }
}
