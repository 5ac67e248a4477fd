/// <summary>How the items of a documentation list are marked.</summary>
internal enum ListKind
{
    Unordered = 0,
    Ordered = 1
}
