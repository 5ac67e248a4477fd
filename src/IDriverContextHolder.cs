/// <summary>An object that holds a driver context.</summary>
internal interface IDriverContextHolder
{
    IGlContext Context { get; }
}
