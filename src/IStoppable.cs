/// <summary>Can be stopped.</summary>
internal interface IStoppable
{
}
