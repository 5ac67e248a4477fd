/// <summary>Holds a value of type <typeparamref name="T"/> (an editor of that value).</summary>
internal interface IValueHolder3<T>
{
    T Value5 { get; set; }
}
