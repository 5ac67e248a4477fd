/// <summary>Advanced once per frame by the elapsed time; reports whether anything changed and needs drawing.</summary>
internal interface IHitTest
{
    bool Contains(float elapsed);
}
