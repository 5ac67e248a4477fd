/// <summary>Holds resources it releases.</summary>
internal interface IReleasable
{
}
