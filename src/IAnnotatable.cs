/// <summary>A declaration that can carry attributes.</summary>
internal interface IAnnotatable
{
}
