/// <summary>Style of a documentation list.</summary>
internal enum ListStyle
{
    Bullet,
    Number,
    Bulleted = Bullet,
    Numbered = Number,
    Ordered = Number
}
