// Stand-in for the graphics device: no driver, draws are recorded in memory.
using System.Diagnostics;

/// <summary>One draw the stand-in device was given: the topology, the range and the group bound.</summary>
internal struct StandInDraw
{
    public LayoutMode Mode;
    public int Start;
    public int Count;
    public bool Indexed;
    public int BaseVertex;
    public IRenderGroup Group;
}

/// <summary>The draw state of the stand-in device: the sampler state, and the draws it is told to make, recorded on the device.</summary>
internal sealed class StandInDrawState : SamplerBase
{
    private readonly StandInDevice device;

    public StandInDrawState(StandInDevice device)
    {
        this.device = device;
    }

    public override bool CanSetTexture => true;

    public override bool CanSetLevel => true;

    public override bool CanSetWrap => true;

    public override bool CanSetFilter => true;

    public override bool CanSetBorder => true;

    /// <summary>Draws count vertices from start in the current mode.</summary>
    public override void Apply(int start, int count)
    {
        device.Record(new StandInDraw { Mode = Filter, Start = start, Count = count });
    }

    /// <summary>Draws count indices from start, offset by the base vertex.</summary>
    public override void ApplyRange(int start, int count, int baseVertex = 0)
    {
        device.Record(new StandInDraw { Mode = Filter, Start = start, Count = count, Indexed = true, BaseVertex = baseVertex });
    }

    /// <summary>Unbinds the texture.</summary>
    public override void Revert(int unit, int slot)
    {
        Texture = null;
    }
}

/// <summary>The compute queue of the stand-in device: it keeps the buffer, the kernel and the group counts it was given.</summary>
internal sealed class StandInComputeQueue : IGridController, IStateProvider
{
    public IGridBuffer Buffer { get; set; }

    public int Kernel { get; private set; }

    public int GroupsX { get; private set; }

    public int GroupsY { get; private set; }

    public int GroupsZ { get; private set; }

    /// <summary>Work is done when it is given: the queue is never busy.</summary>
    public bool IsBusy => false;

    public bool IsActive => false;

    public void Configure(int x = 1, int y = 1, int z = 1)
    {
        GroupsX = x;
        GroupsY = y;
        GroupsZ = z;
    }

    public void Select(int index)
    {
        Kernel = index;
    }
}

/// <summary>A fence of the stand-in device: the device does its work when given, so a started fence is passed at once.</summary>
internal sealed class StandInFence : DisposableBase, IDirtyTracker
{
    private bool started;

    public void Start()
    {
        started = true;
    }

    public bool TryComplete(int timeout = 0)
    {
        return started;
    }
}

/// <summary>A timer of the stand-in device: the seconds since it was made.</summary>
internal sealed class StandInTimer : DisposableBase, IFloatSource
{
    private readonly Stopwatch watch = Stopwatch.StartNew();

    public double GetElapsedTime()
    {
        return watch.Elapsed.TotalSeconds;
    }
}
