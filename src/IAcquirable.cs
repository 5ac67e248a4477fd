internal interface IAcquirable<T> : Disposable
{
}
