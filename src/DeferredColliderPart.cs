/// <summary>
/// Copy of a ColliderPartBase that recomputes its bounds, center, extent and child transforms
/// lazily. Transform, Center, Extent and ChildTransforms first compare attributes.Version with the
/// version last rebuilt at, and call Rebuild when they differ. The stored version starts one below
/// the current one, so the first read rebuilds. The part also counts as disabled while the
/// attributes mark its element Hidden.
/// </summary>
internal sealed class DeferredColliderPart : ColliderPartBase
{
	private readonly IModelNode element;
	private readonly ModelAttributes attributes;
	private int version;
	public override Bounds32 Transform
	{
		get
		{
			EnsureCurrent();
			return base.Transform;
		}
	}
	public override Vector3 Center
	{
		get
		{
			EnsureCurrent();
			return base.Center;
		}
	}
	public override Bounds3 Extent
	{
		get
		{
			EnsureCurrent();
			return base.Extent;
		}
	}
	protected override bool IsEnabled
	{
		get
		{
			if (base.IsEnabled)
			{
				return (attributes.GetMode(element) & ElementDisplayFlags.Hidden) == 0;
			}
			return false;
		}
	}
	protected override Affine3d[] ChildTransforms
	{
		get
		{
			EnsureCurrent();
			return base.ChildTransforms;
		}
	}
	internal DeferredColliderPart(ColliderPartBase original, IModelNode element, ModelAttributes attributes)
		: base(original, element, attributes)
	{
		this.element = element;
		this.attributes = attributes;
		version = attributes.Version - 1;
	}
	private void EnsureCurrent()
	{
		int current;
		if ((current = attributes.Version) != version)
		{
			version = current;
			Rebuild(element, attributes);
		}
	}
}
