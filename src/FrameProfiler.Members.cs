using System.Threading;

partial class FrameProfiler
{
    /// <summary>
    /// The loop's worker thread and the events posted to it. Post queues an event and wakes the
    /// thread; Close drops the events not yet taken.
    /// </summary>
    private sealed class LoopThread : DisposableBase
    {
        private readonly Thread thread;

        private readonly Deque<ShaderOperand> queue = new Deque<ShaderOperand>(12);

        private readonly ThreadLock queueLock = new ThreadLock();

        public LoopThread(ThreadStart body) : base(false)
        {
            thread = new Thread(body);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Post(ShaderOperand value)
        {
            queueLock.Enter();
            try
            {
                queue.Enqueue(value);
                queueLock.PulseAll();
            }
            finally
            {
                queueLock.Exit();
            }
        }

        public void Interrupt()
        {
            thread.Interrupt();
        }

        public void Join()
        {
            thread.Join();
        }

        public void Close()
        {
            queueLock.Enter();
            try
            {
                queue.Clear();
            }
            finally
            {
                queueLock.Exit();
            }
        }

        protected override void ReleaseResources()
        {
            queueLock.Dispose();
            base.ReleaseResources();
        }
    }

    /// <summary>The source of the input events this profiler observes.</summary>
    internal interface IEventProvider : Disposable
    {
        ITypedNotifier<ShaderOperand> Host { get; }
    }

    private static readonly LogChannel log;

    private static readonly Dimension applicationDimension;

    private static readonly Dimension cpuRateDimension;

    private static readonly Dimension cpuTimeDimension;

    private static readonly Dimension cpuTotalDimension;

    private static readonly Dimension cpuUsedDimension;

    private static readonly Dimension gpuRateDimension;

    private static readonly Dimension gpuTimeDimension;

    private static readonly Dimension memoryDimension;

    private static readonly Dimension inputDimension;

    private static readonly Dimension prepareDimension;

    private static readonly Dimension presentDimension;

    private static readonly Dimension renderDimension;

    private static readonly Dimension updateDimension;

    private static readonly Dimension waitDimension;

    private static readonly Dimension memoryTotalDimension;

    private static readonly Dimension memoryUsedDimension;

    private LoopThread thread;

    private bool running;

    private System.Timers.Timer timer;

    private bool timerChanged;

    private bool restartPending;

    private IEventProvider provider;

    private Disposable statistics;

    private Disposable averages;

    /// <summary>The tasks queued for the next frame.</summary>
    private Deque<ShaderOperand> section;

    /// <summary>The dimensions the profiler can show; ActiveIndex selects one.</summary>
    private Dimension[] entries;

    private int activeIndex;

    private Dimension[] instances;

    /// <summary>Hands an input event to the loop thread.</summary>
    public void NotifyTyped(ShaderOperand value)
    {
        thread.Post(value);
    }
}
