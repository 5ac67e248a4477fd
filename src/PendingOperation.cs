/*
 * Tracks one asynchronous operation: Start marks it pending before calling OnStart, and
 * TryComplete reports done at once when nothing is pending, otherwise it asks DoRelease. DoRelease
 * checks IsCompleted without and then with force, and returns false at once for a zero timeout.
 * Otherwise it polls IsCompleted(false) until the deadline.
 */
using System;

internal abstract class PendingOperation : DisposableBase, IDirtyTracker, Disposable, IDisposableResource, IDisposable
{
    bool _leave;

    protected abstract void OnStart();

    public void Start()
    {
        _leave = true;
        OnStart();
    }

    public bool TryComplete(int timeOut = 0)
    {
        if (_leave == false)
            return true;

        if (DoRelease(timeOut))
        {
            _leave = false;
            return true;
        }

        return false;
    }

    protected virtual bool DoRelease(int timeOut)
    {
        if (IsCompleted(false) || IsCompleted(true))
        {
            _leave = false;
            return true;
        }

        if (timeOut == 0)
            return false;

        // The timeout is in milliseconds, so a timeout of 5 sets a deadline 5000 microseconds
        // ahead.
        var tickCount = PlatformInfo.ElapsedMicroseconds + (timeOut * 1000L);

        do
        {
            Job.Sleep(0);

            if (IsCompleted(false))
            {
                _leave = false;
                return true;
            }
        }
        while (PlatformInfo.ElapsedMicroseconds < tickCount);

        return false;
    }

    [Hook]
    protected virtual bool IsCompleted(bool forced) => false;

    protected PendingOperation() : base(false) { }
}
