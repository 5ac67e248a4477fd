/// <summary>
/// Node tree built with the quality switch off. Its constraint pass subdivides face roots 25 and
/// 28, each scaled by four, with all four flags set. Its post pass releases the subtree of top node
/// 4 and then frees each top node.
/// </summary>
internal sealed class CornerMeshSmoother : NodeTreeBase
{
	protected override CubeTable CreateStateSet()
	{
		return CubeTable.CreateForQuality(SwitchState.Off);
	}

	protected override void ApplyConstraints(int depth)
	{
		int root = 25;
		int first = this.faceRoots[root] << 2;
		int second = this.faceRoots[root + 3] << 2;
		this.SubdivideNodeFlagged(depth, first, second, true, true, true, true);
	}

	internal override void ApplyPostPass()
	{
		if (this.topNodes == null)
		{
			return;
		}
		this.ReleaseSubtree(this.topNodes[4]);
		foreach (int node in this.topNodes)
		{
			this.FreeNode(node);
		}
	}
}
