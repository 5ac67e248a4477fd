/// <summary>Holds a value of type <typeparamref name="T"/> (an editor of that value).</summary>
internal interface IValueEditor<T>
{
    T Value5 { get; set; }
}
