/// <summary>An image element (found by IVisitable2.VisitNext).</summary>
internal interface IValueNode
{
}
