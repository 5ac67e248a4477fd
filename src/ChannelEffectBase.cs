/// <summary>
/// Shared base for per-particle effects: Bind stores the mesh and caches its channel arrays in
/// fields, SetTimeStep stores the step, and subclasses read and write those arrays in ProcessRange
/// for a range of particle indices. Begin, End and Step do nothing unless overridden.
/// </summary>
internal abstract class ChannelEffectBase : IVectorMath, CacheObject
{
	protected float[] inputX;

	protected float[] inputY;

	protected int[] outputIndices;

	protected Mesh sourceBuffer;

	protected int[] outputIds;

	protected float[] outputA;

	protected float[] outputB;

	protected double[] accumulator;

	protected float[] outputC;

	protected float timeStep;

	protected float[] positionsA;

	protected float[] forces;

	/// <summary>
	/// The new EffectChain holds both effects, and later Chain calls on it append to it rather than
	/// nesting.
	/// </summary>
	public IVectorMath Chain(IVectorMath next)
	{
		return new EffectChain(this, next);
	}

	[Hook]
	public virtual void Begin()
	{
	}

	[Hook]
	public virtual void End()
	{
	}

	[Hook]
	public virtual void Step(int start, int count)
	{
	}

	public virtual void SetTimeStep(float step)
	{
		timeStep = step;
	}

	public virtual void Bind(Mesh mesh)
	{
		sourceBuffer = mesh;
		// Runs before any array is fetched, so a subclass can request the channels it writes
		// first.
		BindOutputs(sourceBuffer);
		inputX = mesh.GetFloats(ParticleBuffer.AccelerationChannel);
		inputY = mesh.GetFloats(ParticleBuffer.AgeChannel);
		outputIndices = mesh.GetInts(ParticleBuffer.ColorChannel);
		outputIds = mesh.GetInts(ParticleBuffer.GroupChannel);
		outputA = mesh.GetFloats(ParticleBuffer.SizeChannel);
		outputB = mesh.GetFloats(ParticleBuffer.RotationChannel);
		accumulator = mesh.GetDoubles(VertexAttribute.Position);
		outputC = mesh.GetFloats(ParticleBuffer.AlphaChannel);
		positionsA = mesh.GetFloats(ParticleBuffer.AngularVelocityChannel);
		// forces holds the velocity channel and accumulator the positions, as doubles.
		forces = mesh.GetFloats(ParticleBuffer.VelocityChannel);
	}

	public abstract void ProcessRange(int start, int count);

	[Hook]
	protected virtual void BindOutputs(Mesh mesh)
	{
	}
}
