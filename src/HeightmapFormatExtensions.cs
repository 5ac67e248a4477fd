/*
 * Merges two formats into one GroupFormat holding the parts each reports through Visit, first's
 * before second's.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Microsoft.Build.Framework;

internal static class HeightmapFormatExtensions
{
	public static ISurface Merge(this ISurface first, ISurface second)
	{
		IIndexedList<ISurface> list = new ArrayList<ISurface>(12);

		first.Visit(list);
		second.Visit(list);

		return new GroupFormat(list.ToArray());
	}
}
