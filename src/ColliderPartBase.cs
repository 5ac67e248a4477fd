internal partial class ColliderPartBase : ICollisionShape, IMeasureCalculator, IMeasureSource
{
	/// <summary>
	/// Union of the inner shape's Primary and each child's Primary mapped through its child
	/// transform; set by Rebuild.
	/// </summary>
	private Bounds32 bounds;
	private readonly ICollisionShape[] children;
	private Vector3 center;
	/// <summary>
	/// Shape of this node alone; Segments, Indices, Triangles, GetTransforms, Source and GetPoints
	/// return its data without any children.
	/// </summary>
	private readonly ICollisionShape inner;
	private readonly bool enabled;
	private Bounds3 extent;
	/// <summary>
	/// One entry per child, parallel to children; null when there are no children, and rewritten in
	/// place by Rebuild.
	/// </summary>
	private readonly Affine3d[] childTransforms;
	public virtual Bounds32 Transform
	{
		get
		{
			return bounds;
		}
	}
	public bool IsTransformed
	{
		get
		{
			return !bounds.IsEmpty;
		}
	}
	public IReadOnlyArray<Size2> Segments
	{
		get
		{
			return inner.Items;
		}
	}
	public virtual Vector3 Center
	{
		get
		{
			return center;
		}
	}
	public IReadOnlyArray<int> Indices
	{
		get
		{
			return inner.Indices;
		}
	}
	public virtual Bounds3 Extent
	{
		get
		{
			return extent;
		}
	}
	public IReadOnlyArray<Edge> Triangles
	{
		get
		{
			return inner.Entries;
		}
	}
	public double GetRange(Box box, out Interval range)
	{
		// A disabled part reports a miss as -1 with an empty interval, the same value the child
		// loop below skips.
		if (!IsEnabled)
		{
			range = Interval.Empty;
			return -1;
		}
		double result = inner.GetRange(box, out range);
		if (children != null)
		{
			Affine3d[] transforms = ChildTransforms;
			for (int i = 0; i < children.Length; i++)
			{
				Affine3d childTransform = transforms[i];
				double childResult;
				Interval childRange;
				// The box is moved into the child's space; the child's result and interval ends
				// are multiplied by the child's scale to bring them back, and negative child
				// results are ignored.
				childResult = children[i].GetRange(childTransform.TransformBox(box), out childRange);
				if (!(childResult < 0))
				{
					result = MathUtil.Max(result, childResult * childTransform.Scale);
					range = range.Include(childRange.Max * childTransform.Scale);
					range = range.Include(childRange.Min * childTransform.Scale);
				}
			}
		}
		return result;
	}
	public double SweepDistance(Vector3 point, double maxDistance = double.MaxValue, double minDistance = 0)
	{
		// Nothing is searched when the window is already empty or the part is disabled; the result
		// is still raised to minDistance.
		if (maxDistance > minDistance && IsEnabled)
		{
			maxDistance = inner.SweepDistance(point, maxDistance, minDistance);
			if (children != null)
			{
				Affine3d[] transforms = ChildTransforms;
				// Each child can only lower maxDistance, and the loop stops once it reaches
				// minDistance, because no closer hit can matter.
				for (int i = 0; i < children.Length && maxDistance > minDistance; i++)
				{
					maxDistance = MeshUtil.SphereSweepHit(point, maxDistance, minDistance, children[i], transforms[i]);
				}
			}
		}
		return MathUtil.Max(minDistance, maxDistance);
	}
	public double SweepCollider(IMeasureCalculator other, Affine3d transform, double maxDistance = double.MaxValue, double minDistance = 0, double margin = 0, IPathCommands path = null)
	{
		if (maxDistance > minDistance && IsEnabled)
		{
			// Empty colliders, and instances without an element or without the Collidable flag,
			// report no hit by returning maxDistance unchanged.
			if (other is EmptyCollider)
			{
				return maxDistance;
			}
			IMeasureCalculator target;
			Affine3d relative;
			if (other is ColliderInstance instance)
			{
				if (instance.Element == null || (instance.Flags & ObjectDrawFlags.Collidable) == 0)
				{
					return maxDistance;
				}
				target = instance.Element.Container;
				// An instance is swept through its element's container, with the transform made
				// relative to the instance placement.
				relative = transform.Relative(instance.Placement);
			}
			else
			{
				target = other;
				relative = transform;
			}
			if (target is ColliderPartBase part && part.IsEnabled)
			{
				// Only enabled ColliderPartBase targets are swept; SweepPair takes maxDistance
				// before minDistance, the reverse of the two child helpers below.
				return SweepPair(this, part, relative, maxDistance, minDistance, margin, path, 0);
			}
		}
		return maxDistance;
	}
	public Boundaries<Bounds32> GetTransforms(int kind = 0)
	{
		return inner.GetTransforms(kind);
	}
	public bool RayCast(Box ray, out Vector3 hitPoint, out Vector3 normal, double maxDistance = double.MaxValue)
	{
		if (IsEnabled)
		{
			bool hit = inner.RayCast(ray, out hitPoint, out normal, maxDistance);
			if (hit)
			{
				// A hit on the inner shape shortens the search, so children can only replace it
				// with closer hits.
				maxDistance = ray.Project(hitPoint);
			}
			if (children != null)
			{
				Affine3d[] transforms = ChildTransforms;
				for (int i = 0; i < children.Length; i++)
				{
					Affine3d childTransform = transforms[i];
					Box localRay = childTransform.TransformBox(ray);
					// double.MaxValue is passed through as is rather than converted into the
					// child's space.
					double localMax = (maxDistance == double.MaxValue) ? double.MaxValue : childTransform.UnscaleLength(maxDistance);
					Vector3 localPoint;
					Vector3 localNormal;
					if (children[i].RayCast(localRay, out localPoint, out localNormal, localMax))
					{
						hit = true;
						double distance = localRay.Project(localPoint);
						// Only hits closer than the current best update the point, the normal and
						// maxDistance; the normal goes through the inverse direction transform and
						// is renormalized.
						if (distance < localMax)
						{
							hitPoint = childTransform.TransformPoint(localPoint);
							normal = childTransform.InverseTransformDirection(localNormal).Normalized();
							maxDistance = childTransform.ScaleLength(distance);
						}
					}
				}
			}
			return hit;
		}
		hitPoint = Vector3.Zero;
		normal = Vector3.Zero;
		return false;
	}
	public ISerializable Source()
	{
		return inner.Source();
	}
	public IReadOnlyArray<Vector3> GetPoints(int kind = 0)
	{
		return inner.GetPoints(kind);
	}
	protected virtual bool IsEnabled
	{
		get
		{
			return enabled;
		}
	}
	/// <summary>
	/// Virtual so a subclass can refresh the transforms before the range, sweep and ray loops read
	/// them.
	/// </summary>
	protected virtual Affine3d[] ChildTransforms
	{
		get
		{
			return childTransforms;
		}
	}
	protected void Rebuild(IModelNode node, ModelAttributes attributes)
	{
		// Starts from the inner shape's values, so a part without children mirrors its inner shape
		// exactly.
		bounds = inner.Primary;
		extent = inner.Bounds;
		center = inner.Secondary;
		if (children != null)
		{
			WeightedColorSet samples = new WeightedColorSet();
			samples.AddSample(inner.Secondary, extent.Radius);
			for (int i = 0; i < children.Length; i++)
			{
				// Each child transform must be stored before the sample, bounds and extent steps
				// below read it; when attributes are given, the child's orientation from them is
				// composed onto the node transform.
				childTransforms[i] = NodeTransforms.GetChildTransform(node, i);
				if (attributes != null)
				{
					childTransforms[i] = attributes.GetOrientation(node.GetChild(i)).Compose(childTransforms[i]);
				}
				// The center becomes a centroid of the inner center and each transformed child
				// center, weighted by their bounding radii.
				samples.AddSample(childTransforms[i].TransformPoint(children[i].Secondary), children[i].Bounds.Radius);
				Bounds32 childBounds = children[i].Primary;
				// Empty child bounds and extents are skipped so they do not widen the unions.
				if (!childBounds.IsEmpty)
				{
					bounds = bounds.Union(childTransforms[i].TransformBounds(childBounds));
				}
				Bounds3 childExtent = children[i].Bounds;
				if (!childExtent.IsEmpty)
				{
					childExtent = childTransforms[i].TransformCircle(childExtent);
					extent = extent.Union(childExtent);
				}
			}
			center = samples.GetCentroid();
		}
	}
	internal ColliderPartBase(IModelNode node, ICollisionShape inner)
	{
		this.inner = inner;
		bounds = Bounds32.Empty;
		center = Vector3.Zero;
		extent = Bounds3.Empty;
		// NoCollide on the node disables this part for range, sweep and ray queries.
		enabled = (node.Options & ScanFlags.NoCollide) == 0;
		// node.Index is used as the child count; each child shape is the child node's Container.
		if (node.Index > 0)
		{
			children = new ICollisionShape[node.Index];
			childTransforms = new Affine3d[children.Length];
			for (int i = 0; i < children.Length; i++)
			{
				children[i] = node.GetChild(i).Container;
			}
		}
		// Without attributes, child transforms come from the node alone.
		Rebuild(node, null);
	}
	internal ColliderPartBase(ColliderPartBase original, IModelNode node, ModelAttributes attributes)
	{
		bounds = Bounds32.Empty;
		center = Vector3.Zero;
		extent = Bounds3.Empty;
		if (original.children != null)
		{
			children = new ICollisionShape[original.children.Length];
			for (int i = 0; i < children.Length; i++)
			{
				// Only ColliderPartBase children get a DeferredColliderPart tied to the matching
				// child node and the attributes; any other child becomes EmptyCollider.Instance.
				if (original.children[i] is ColliderPartBase part)
				{
					children[i] = new DeferredColliderPart(part, node.GetChild(i), attributes);
				}
				else
				{
					children[i] = EmptyCollider.Instance;
				}
			}
		}
		// The inner shape and enabled flag are shared with the original, while children and
		// transforms are new arrays owned by this copy.
		inner = original.inner;
		enabled = original.enabled;
		childTransforms = (children != null) ? new Affine3d[children.Length] : null;
		Rebuild(node, attributes);
	}
	/// <summary>
	/// Sweeps each enabled ColliderPartBase child of first in that child's space. Min, max and
	/// margin are converted by UnscaleLength, localMax is kept at least one ulp above localMin so
	/// the window is never empty, and double.MaxValue passes through unchanged. A hit at or below
	/// localMin ends the search at minDistance. A closer hit is scaled back and clamped between
	/// minDistance and one ulp under the current maxDistance, so each accepted hit strictly
	/// shortens it.
	/// </summary>
	[HotPath]
	private static double SweepChildrenOfFirst(ColliderPartBase first, ColliderPartBase second, Affine3d transform, double minDistance, double maxDistance, double margin, IPathCommands path, int depth)
	{
		Affine3d[] transforms = first.ChildTransforms;
		for (int i = 0; i < first.children.Length; i++)
		{
			if (first.children[i] is ColliderPartBase child && child.IsEnabled)
			{
				Affine3d childTransform = transforms[i];
				double hit;
				double localMin = childTransform.UnscaleLength(minDistance);
				double localMax = (maxDistance == double.MaxValue) ? double.MaxValue : MathUtil.Max(childTransform.UnscaleLength(maxDistance), localMin + MathUtil.Ulp(localMin));
				double localMargin = childTransform.UnscaleLength(margin);
				// Path recording for each child is bracketed: brush and stroke before the
				// recursive sweep, fill and close after it.
				if (path != null)
				{
					path.ApplyBrush(childTransform);
					path.SetStroke(true, i);
				}
				hit = SweepPair(child, second, childTransform.Compose(transform), localMax, localMin, localMargin, path, depth);
				if (path != null)
				{
					path.SetFill(true);
					path.ClosePath();
				}
				if (hit <= localMin)
				{
					return minDistance;
				}
				if (hit < localMax)
				{
					maxDistance = MathUtil.Clamp(childTransform.ScaleLength(hit), minDistance, maxDistance - MathUtil.Ulp(maxDistance));
				}
			}
		}
		return maxDistance;
	}
	/// <summary>
	/// Sweeps each enabled ColliderPartBase child of second. The child transform is folded into the
	/// relative transform rather than into first's space, so distances need no rescaling. A hit at
	/// or below minDistance ends the search, and each closer hit lowers maxDistance.
	/// </summary>
	[HotPath]
	private static double SweepChildrenOfSecond(ColliderPartBase first, ColliderPartBase second, Affine3d transform, double minDistance, double maxDistance, double margin, IPathCommands path, int depth)
	{
		Affine3d[] transforms = second.ChildTransforms;
		for (int i = 0; i < second.children.Length; i++)
		{
			if (second.children[i] is ColliderPartBase child && child.IsEnabled)
			{
				Affine3d childTransform = transforms[i];
				if (path != null)
				{
					path.SetStroke(false, i);
				}
				double hit = SweepPair(first, child, transform.Relative(childTransform), maxDistance, minDistance, margin, path, depth);
				if (hit <= minDistance)
				{
					return minDistance;
				}
				if (hit < maxDistance)
				{
					maxDistance = hit;
				}
			}
		}
		return maxDistance;
	}
}
