using System;

/// <summary>
/// The undo steps of the mesh changes made since the last applied update, newest last, so that a
/// failed update can be taken back with <see cref="Rollback"/> or dropped with <see cref="Discard"/>.
/// </summary>
internal sealed class RollbackLog : DisposableBase
{
    private Deque<Action> steps = new Deque<Action>(12);

    internal RollbackLog() : base(false)
    {
    }

    public int Count => steps.Length;

    public void Record(Action undo)
    {
        steps.PushLast(undo);
    }

    /// <summary>Runs the undo steps, newest first, and empties the log.</summary>
    public void Rollback()
    {
        while (steps.Length > 0)
        {
            steps.PopLast()();
        }
    }

    /// <summary>Drops every step without running it; with release, the storage is given up too.</summary>
    public void Discard(bool release)
    {
        steps.Clear();
        if (release)
        {
            steps = new Deque<Action>(12);
        }
    }

    protected override void ReleaseResources()
    {
        steps = null;
        base.ReleaseResources();
    }
}
