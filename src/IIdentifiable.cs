/// <summary>An object that resolves to the <typeparamref name="T"/> it stands for (a source to its current version).</summary>
internal interface IIdentifiable<T>
{
    T Resolve();
}
