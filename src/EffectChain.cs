/// <summary>
/// Combines effects into one: every call is forwarded to each member in the order added, so Bind,
/// SetTimeStep and ProcessRange reach effects in chaining order. Chain appends and returns the same
/// instance.
/// </summary>
internal sealed class EffectChain : IVectorMath, CacheObject
{
	private readonly ArrayList<IVectorMath> effects;

	public IVectorMath Chain(IVectorMath next)
	{
		effects.Add(next);
		return this;
	}

	public void Begin()
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects.Get(i).Begin();
		}
	}

	public void End()
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects.Get(i).End();
		}
	}

	public void Step(int start, int count)
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects.Get(i).Step(start, count);
		}
	}

	public void SetTimeStep(float step)
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects.Get(i).SetTimeStep(step);
		}
	}

	public void Bind(Mesh mesh)
	{
		for (int i = 0; i < effects.Count; i++)
		{
			effects.Get(i).Bind(mesh);
		}
	}

	public void ProcessRange(int start, int count)
	{
		for (int i = 0; i < effects.Count; i++)
		{
			// A later effect sees the array changes made by earlier ones in the same pass.
			effects.Get(i).ProcessRange(start, count);
		}
	}

	internal EffectChain(IVectorMath first, IVectorMath second)
	{
		effects = new ArrayList<IVectorMath>(6);
		effects.Add(first);
		effects.Add(second);
	}
}
