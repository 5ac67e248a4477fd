/// <summary>Handles requests.</summary>
internal interface IHandler
{
}
