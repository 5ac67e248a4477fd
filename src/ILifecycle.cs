/// <summary>Has a lifetime of its own.</summary>
internal interface ILifecycle
{
}
