/// <summary>Rows that are items of type <typeparamref name="T"/>.</summary>
internal interface IItemSource3<T>
{
    T ItemAt(int index);
}
