/// <summary>An item that can be named in the user interface.</summary>
internal interface INamedItem2
{
}
