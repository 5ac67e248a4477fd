/// <summary>A request passed to a widget.</summary>
internal interface IListingModel
{
}
