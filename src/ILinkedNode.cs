/// <summary>A padded element (found by IVisitable2.VisitFirst).</summary>
internal interface ILinkedNode
{
}
