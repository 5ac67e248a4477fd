/*
 * Press, Release and a refresh step drive a three-state cycle in _advanceSignal, with the
 * subclass's IsSatisfied deciding each move: Press takes 0 to 1, Release takes 1 to 2 or back to
 * 0, and the refresh returns 2 to 0.
 */
using System;

internal abstract class DebouncedInput : DisposableBase, IFloatSource, Disposable, IDisposableResource, IDisposable, CacheObject
{
    int _advanceSignal;
    double _intervalValue;

    protected abstract bool IsSatisfied(int signal);

    public void Press()
    {
        Refresh();

        if (_advanceSignal == 0 && IsSatisfied(0))
            _advanceSignal = 1;
    }

    public void Release()
    {
        if (_advanceSignal == 1)
        {
            if (IsSatisfied(1))
                _advanceSignal = 2;
            else
                _advanceSignal = 0;
        }
    }

    public double GetElapsedTime()
    {
        Refresh();
        return _intervalValue;
    }

    void Refresh()
    {
        if (_advanceSignal == 2 && IsSatisfied(2))
            _advanceSignal = 0;
    }

    protected DebouncedInput() : base(false) { }
}
