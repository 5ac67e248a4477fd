/// <summary>
/// Predicate over a ColorBuffer; IDocumentNode.Connect takes one.
/// </summary>
internal delegate bool ItemFilter(ColorBuffer buffer);
