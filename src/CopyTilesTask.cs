/*
 * Copies tiles from a source pyramid into an optional target, one patch key at a time, from a work
 * queue. Without an explicit key list, the run seeds the queue with one level-0 tile for each
 * orientation from PosX through NegZ. It then pushes the four children of each rendered tile until
 * the source's last level. With a list, only the listed keys are processed. Failed tiles are
 * either logged or added to the supplied locations set, and the progress totals grow with the
 * queue.
 */
using System;

internal sealed class CopyTilesTask : Operation
{
    private IDeque<PatchKey> queue;
    private IMatchTest<PatchKey> locations;
    private readonly int mode;
    [Borrowed]
    private PyramidSourceData source;
    [Borrowed]
    private PyramidSourceData target;
    private ISequence<PatchKey> holder;

    public static IBinder<Drawing> Factory { get { return CopyNodeFactory.Instance.GetInstance(); } }

    public override ConfigValue ToConfig()
    {
        // The Copy schema has fields only for source, target and mode, so a task with an explicit
        // key list or a failure set cannot be expressed and produces no config.
        if (holder != null || locations != null)
            return ConfigValue.EmptyValue;

        return CopyNodeFactory.Instance.GetInstance().Schema
                          .NewValue()
                          .NewInstance()
                          .SetConfigured("source", (IFactory) source)
                          .SetConfigured("target", (IFactory) target)
                          .SetLong("mode", mode)
                          .Resolve(this);
    }

    public override string Name
    {
        get { return "PixelPyramid.CopyTiles"; }
    }

    protected override void ReleaseResources()
    {
        if (target != null)
        {
            target.Dispose();
            target = null;
        }

        if (source != null)
        {
            source.Dispose();
            source = null;
        }

        queue  = null;
        locations = null;
        holder = null;

        base.ReleaseResources();
    }

    protected override void RunCore(IProgress curr)
    {
        // A single buffer, source.Top by source.Top, is reused for each rendered tile before it is
        // written to the target.
        var context = ColorBuffer.Create(source.Top, source.Top);

        int context_Count;

        var expand = holder == null;

        if (holder == null)
        {
            for (var i = Orientation.PosX; i <= Orientation.NegZ; i++)
                queue.Push(new PatchKey(i, 0, 0, 0));

            // 1024 is an up-front progress estimate for child tiles; each expansion uses up 4 of
            // it, and whatever remains is removed at the end.
            context_Count = 1024;
        }
        else
        {
            foreach (var i in holder)
                queue.Push(i);

            holder        = null;
            context_Count = 0;
        }

        curr.AddTotal(queue.Length);
        curr.AddTotal(context_Count);

        while (queue.Length > 0)
        {
            if (IsCancelled)
                break;

            Result r;

            var i = queue.Pop();

            // With a target and a non-zero mode, a tile is skipped (and still counted as done)
            // when the target's IsVisible2 result equals mode == 1. Mode 0 copies every tile.
            if (target != null && mode != 0)
            {
                var pixels = mode == 1;

                if (((IRenderTarget) target).IsVisible2(i) == pixels)
                {
                    curr.AddDone(1);

                    continue;
                }
            }

            r = ((IRenderSurface<ColorBuffer>) source).Render(i, context, 0, 0);

            curr.AddDone(1);

            if (r == Result.Error)
            {
                var e = this.locations;

                if (e == null)
                {
                    if (Logger.IsEnabled(Log))
                        Logger.Info(Log, TextBuilder.CreateParser("Failed to copy pyramid tile #.").Arg(i.ToString(), null));
                }
                else
                    e.Add(i);
            }
            else if (r != Result.Missing)
            {
                // Reached for every result except Error and Missing. Complete writes the buffer
                // and Empty writes a null buffer, and only these results queue child tiles.
                if (target != null)
                {
                    if (r == Result.Complete)
                        PyramidExtensions.WriteTile(target, i, context, 0, 0);
                    else if (r == Result.Empty)
                        PyramidExtensions.WriteTile(target, i, null, 0, 0);
                }

                if (expand && i.Level < source.Height - 1)
                {
                    for (var j = 0; j < 4; j++)
                        queue.Push(i.Child(j));

                    // Example: with the starting estimate of 1024, the first 256 expansions draw
                    // from it, and each later expansion adds 4 to the total.
                    if (context_Count > 0)
                        context_Count -= 4;
                    else
                        curr.AddTotal(4);
                }
            }
        }

        // Removes the part of the estimate that was not used so the progress totals stay
        // consistent.
        curr.AddTotal(-context_Count);
    }

    internal CopyTilesTask(ISequence<PatchKey> holder, IMatchTest<PatchKey> locations, int mode, [Borrowed] PyramidSourceData source, [Borrowed] PyramidSourceData target)
    {
        this.holder = holder;
        this.locations = locations;

        this.mode   = mode;
        this.source = source;
        this.target = target;

        if (target != null)
            this.source = this.source.Rotate(target.Left).Scale(target.Top).Clip(target.Width);

        queue = new Deque<PatchKey>(12);
    }

    public static readonly LogChannel Log = LogFactory.GetChannel("Tinman.Terrain.Pyramids.PixelPyramid_CopyTiles");
}
