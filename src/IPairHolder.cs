/// <summary>Holds a value together with the option it is shown with (a unit, a format).</summary>
internal interface IPairHolder<T, TOption>
{
    T Value5 { get; set; }

    TOption Option { get; set; }
}
