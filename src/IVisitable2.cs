/// <summary>An element whose nested padded, image and text parts can be found.</summary>
internal interface IVisitable2
{
    ILinkedNode VisitFirst();

    IValueNode VisitNext();

    INamedNode VisitLast();
}
