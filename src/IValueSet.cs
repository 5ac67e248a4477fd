internal interface IValueSet<T>
{
}
