/// <summary>
/// Describes a line dash pattern as alternating on and off lengths plus an offset, where a null or
/// empty length list means solid. Append returns a new value with one on/off pair added, and the
/// static patterns are built from the default value that way.
/// </summary>
[Tag]
[Flag]
[Inline]
internal	struct	DashPattern : System.IEquatable<DashPattern>
{
	/// <summary>
	/// Append(1) adds the pair (1, 1): one unit drawn, one unit skipped.
	/// </summary>
	public static readonly DashPattern		Dotted		= default(DashPattern).Append(1);
	public static readonly DashPattern		Solid		= default(DashPattern);
	
	private readonly int[]			lengths;
	private readonly double			offset;
	
	
	public int						Count	=> lengths != null ? lengths.Length : 0;
	public bool						IsSolid	=> Count == 0;
	public int						TotalLength
	{
		get
		{
			int	total	= 0;
			if (lengths != null)
				foreach (int length in lengths)
					total	+= length;
			return total;
		}
	}
	public double					Offset	=> offset;

 
	private						DashPattern(int[] dashLengths, double dashOffset)
	{
		lengths	= dashLengths;
		offset	= dashOffset;
	}

	[HotPath]
	public DashPattern						Append(int length)									=> Append(length, length);
	[HotPath]
	public DashPattern						Append(int on, int off)
	{
		var count	= Count;
		var resized	= ArrayUtil2<int>.Resize(lengths, count, count + 2);
		resized[count]	= on;
		resized[count+1]	= off;
		return new DashPattern(resized, offset);
	}

	/// <summary>
	/// Only the lengths are compared, so two patterns that differ just in Offset are equal.
	/// </summary>
	public bool						Equals(DashPattern other)							=> ArrayUtil.AreEqual(lengths, other.lengths);
	
	[HotPath]
	public int						GetLength(int index)									=> lengths[index];
	
	public override string			ToString()
	{
		int			count	= Count;
		var			text	= new CharArrayBuilder(32);
		text.Append('[', 1);
		if (count == 0)
			text.Append('-', 1);
		else
			for (int n = 0; n < count; ++n)
				text.Append(n % 2 == 0 ? '-' : ' ', lengths[n]);
		text.Append(']', 1);
		return text.ToString();
	}
}
