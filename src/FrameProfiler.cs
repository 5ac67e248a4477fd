sealed partial class FrameProfiler : DisposableBase, ITypedChangeHandler<ShaderOperand>
{
	public int ActiveIndex
	{
		get
		{
			return activeIndex;
		}
		set
		{
			// The index is clamped to the entries: 7 with five entries becomes 4. If a timer
			// exists, the flags mark it as changed and request a restart.
			activeIndex = MathUtil.Clamp(value, 0, entries.Length - 1);
			if (timer != null)
			{
				timerChanged = true;
				restartPending = true;
			}
		}
	}

	public void AddItem(ShaderOperand task)
	{
		section.Add(task);
	}

	protected override void ReleaseResources()
	{
		if (thread != null)
		{
			if (running)
			{
				// Exit is posted only while the thread is running. A running timer is stopped and
				// the thread interrupted so Join does not wait on it.
				thread.Post(ShaderOperand.Exit);
			}
			if (timer != null)
			{
				timer.Stop();
				thread.Interrupt();
			}
			// The thread is joined before it is closed and disposed, so it has finished before the
			// resources below are released.
			thread.Join();
			thread.Close();
			thread.Dispose();
			thread = null;
		}
		if (statistics != null)
		{
			statistics.Dispose();
			statistics = null;
		}
		if (averages != null)
		{
			averages.Dispose();
			averages = null;
		}
		if (timer != null)
		{
			timer.Dispose();
			timer = null;
		}
		if (provider != null)
		{
			// The profiler is removed from the provider's host before the provider is disposed.
			provider.Host.Remove(this);
			provider.Dispose();
			provider = null;
		}
		section = null;
		entries = null;
		instances = null;
		base.ReleaseResources();
	}

	static FrameProfiler()
	{
		// The dimensions form a tree. CPU and GPU rates and times, CPU usage and memory sit under
		// Application; the input, prepare, present, render, update and wait timings sit under
		// CpuTime; Total and Used sit under Memory.
		applicationDimension = new Dimension("Application", Unit.Unknown, 0, null);
		cpuRateDimension = new Dimension("CpuRate", Unit.Hertz, 0, applicationDimension).SetRange(50d, 40d);
		cpuTimeDimension = new Dimension("CpuTime", Unit.Millisecond, 1, applicationDimension).SetRange(20d, 25d);
		cpuTotalDimension = new Dimension("CpuTotal", Unit.Percent, 0, applicationDimension).SetRange(1d, 90d);
		cpuUsedDimension = new Dimension("CpuUsed", Unit.Percent, 0, applicationDimension).SetRange(1d, 90d);
		gpuRateDimension = new Dimension("GpuRate", Unit.Hertz, 0, applicationDimension).SetRange(50d, 40d);
		gpuTimeDimension = new Dimension("GpuTime", Unit.Millisecond, 1, applicationDimension).SetRange(20d, 25d);
		memoryDimension = new Dimension("Memory", Unit.Percent, 0, applicationDimension).SetRange(0d, 75d);
		inputDimension = new Dimension("Input", Unit.Millisecond, 1, cpuTimeDimension).SetRange(1d, 5d);
		prepareDimension = new Dimension("Prepare", Unit.Millisecond, 1, cpuTimeDimension).SetRange(1d, 5d);
		presentDimension = new Dimension("Present", Unit.Millisecond, 1, cpuTimeDimension).SetRange(1d, 5d);
		renderDimension = new Dimension("Render", Unit.Millisecond, 1, cpuTimeDimension).SetRange(1d, 5d);
		updateDimension = new Dimension("Update", Unit.Millisecond, 1, cpuTimeDimension).SetRange(1d, 5d);
		waitDimension = new Dimension("Wait", Unit.Millisecond, 1, cpuTimeDimension).SetRange(1d, 5d);
		memoryTotalDimension = new Dimension("Total", Unit.Megabit, 0, memoryDimension);
		memoryUsedDimension = new Dimension("Used", Unit.Megabit, 0, memoryDimension);
		log = LogFactory.GetLog("Tinman.Engine.Application.ApplicationLoop");
	}
}
