/// <summary>
/// Makes the objects of a pool and hears when they are taken, returned or dropped.
/// </summary>
internal interface Handle<T>
{
    T Create();
    void Discard(T value);
    void OnReturned(T value);
    void OnTaken(T value);
}
