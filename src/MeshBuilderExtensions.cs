/*
 * Feeds a collision shape's geometry into an adjacency builder: each Edge entry adds a triangle
 * from points of GetPoints(3), and each Size2 item adds an edge from points of GetPoints(2). A new
 * builder is made when none is passed, and the builder is returned either way.
 */
using System;

internal static class MeshBuilderExtensions
{
	public static AdjacencyBuilder BuildMesh(this ICollisionShape node, AdjacencyBuilder builder = null)
	{
		AdjacencyBuilder result = builder ?? new AdjacencyBuilder();
		IReadOnlyArray<Edge> entries = node.Entries;
		IReadOnlyArray<Size2> items = node.Items;
		// With neither list present, the builder is returned unchanged.
		if (entries != null || items != null)
		{
			if (entries != null)
			{
				int entryCount = entries.Count;
				Vector3[] points = node.GetPoints(3).Array;
				Edge[] entryArray = entries.Array;
				for (int i = 0; i < entryCount; i++)
				{
					Edge edge = entryArray[i];
					result.AddTriangle(points[edge.A], points[edge.B], points[edge.C]);
				}
			}
			if (items != null)
			{
				int itemCount = items.Count;
				Vector3[] linePoints = node.GetPoints(2).Array;
				Size2[] itemArray = items.Array;
				for (int j = 0; j < itemCount; j++)
				{
					Size2 item = itemArray[j];
					result.AddEdge(linePoints[item.A], linePoints[item.B]);
				}
			}
		}
		return result;
	}
}
