using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the collection enumerators: subclasses step with MoveNext and drop their references
/// in Release, which Dispose calls.
/// </summary>
internal abstract class EnumeratorBase<T> : IEnumerator<T>
{
    public abstract T Current { get; }

    object IEnumerator.Current
    {
        get { return Current; }
    }

    protected abstract bool MoveNext();

    protected virtual void Release()
    {
    }

    bool IEnumerator.MoveNext()
    {
        return MoveNext();
    }

    void IEnumerator.Reset()
    {
        throw new NotSupportedException();
    }

    public void Dispose()
    {
        Release();
    }
}
