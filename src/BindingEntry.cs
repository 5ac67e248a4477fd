/*
 * Immutable record of a path, a label, an index and a suffix. CompareTo orders entries by label,
 * then suffix, then path, then index, and returns the first nonzero result, so two entries compare
 * equal only when all four match.
 */
using System;

sealed class BindingEntry : IComparable<BindingEntry>
{
	public readonly FilePath Node;
	public readonly string Label;
	public readonly int Index;
	public readonly string Suffix;
	public int CompareTo(BindingEntry other)
	{
		int result;
		if ((result = StringUtil.Compare(Label, other.Label)) != 0) { return result; }
		if ((result = StringUtil.Compare(Suffix, other.Suffix)) != 0) { return result; }
		if ((result = Node.CompareTo(other.Node)) != 0) { return result; }
		if ((result = Index.CompareTo(other.Index)) != 0) { return result; }
		return 0;
	}
	internal BindingEntry(FilePath node, string label, int index, string suffix)
	{
		Node = node;
		Label = label;
		Suffix = suffix;
		Index = index;
	}
}
