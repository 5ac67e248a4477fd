/// <summary>
/// An object that sends change notifications; it is the sender of <see cref="ChangedArgs"/>.
/// </summary>
internal interface INotifySource
{
}
