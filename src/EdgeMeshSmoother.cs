/// <summary>
/// Node tree built with the quality switch on. Its constraint pass works one level shallower and
/// subdivides two edges of every fifth face root, six roots in all. Its post pass releases the
/// subtrees of top nodes 14 through 25 and then frees each top node.
/// </summary>
internal sealed class EdgeMeshSmoother : NodeTreeBase
{
	protected override CubeTable CreateStateSet()
	{
		return CubeTable.CreateForQuality(SwitchState.On);
	}

	protected override void ApplyConstraints(int depth)
	{
		depth--;
		for (int i = 0; i < 6; i++)
		{
			int node = this.faceRoots[i * 5] << 2;
			this.SubdivideNodeWithLimit(depth, this.edgeChildren[node | 2], node, this.edgeLinks[node | 1]);
			this.SubdivideNodeWithLimit(depth, this.edgeChildren[node], node, this.edgeLinks[node]);
		}
	}

	internal override void ApplyPostPass()
	{
		if (this.topNodes == null)
		{
			return;
		}
		for (int i = 14; i < 26; i++)
		{
			this.ReleaseSubtree(this.topNodes[i]);
		}
		foreach (int node in this.topNodes)
		{
			this.FreeNode(node);
		}
	}
}
