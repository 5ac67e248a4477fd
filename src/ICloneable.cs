/// <summary>A value that makes an independent copy of itself.</summary>
internal interface ICloneable<out T>
{
    T Clone();
}
