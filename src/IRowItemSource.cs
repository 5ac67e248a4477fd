/// <summary>Rows that are items of type <typeparamref name="T"/>.</summary>
internal interface IRowItemSource<T>
{
    T ItemAt(int index);
}
