/*
 * Classifies lines one at a time. A top-level "#region Native {guid}" line opens a block and
 * records the GUID, and the #endregion that matches it closes the block.
 */
using System;

sealed class NativeRegionParser : ILineClassifier
{
	private Guid nativeGuid;
	/// <summary>
	/// Region nesting depth, kept across calls, so lines must be passed in file order.
	/// </summary>
	private int depth;

	public Guid NativeGuid => nativeGuid;
	public LineState ParseLine(string line)
	{
		line = line.Trim();
		if (depth == 0)
		{
			// 16 is the length of "#region Native {" and 36 the length of a hyphenated GUID. With
			// one trailing character, that makes 53.
			if ( line.StartsWith("#region Native {") && line.Length == 16 + 36 + 1 )
			{
				nativeGuid = new Guid(line.Substring(16, 36));
				++depth;
				return LineState.Begin;
			}
			return LineState.Outside;
		}
		if ( line.StartsWith("#endregion") )
		{
			// Nested regions only move the depth. Only the #endregion that brings it back to zero
			// reports End.
			if ( --depth == 0 )
			{
				return LineState.End;
			}
		}
		else if ( line.StartsWith("#region") )
		{
			++depth;
		}
		return LineState.Inside;
	}
}
