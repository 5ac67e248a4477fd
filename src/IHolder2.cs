/// <summary>An object that holds a driver context.</summary>
internal interface IHolder2
{
    IGlContext Context { get; }
}
