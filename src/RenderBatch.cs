using System;
using System.Collections.Generic;

/// <summary>
/// Draw actions queued during a frame; Finish runs them in the order they were queued and empties
/// the batch for the next frame.
/// </summary>
internal sealed class RenderBatch : DisposableBase
{
    private List<Action> pending = new List<Action>();

    public RenderBatch() : base(false)
    {
    }

    public int Count
    {
        get { return pending.Count; }
    }

    public void Add(Action draw)
    {
        pending.Add(draw);
    }

    public void Finish()
    {
        List<Action> items = pending;
        pending = new List<Action>();
        foreach (Action draw in items)
        {
            draw();
        }
    }

    protected override void ReleaseResources()
    {
        pending.Clear();
        base.ReleaseResources();
    }
}
