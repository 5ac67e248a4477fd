[Tag]
[Flag]
[Inline]
internal	struct	DashPattern : System.IEquatable<DashPattern>
{
	/// <summary>
	/// One unit on followed by one unit off; Solid holds no lengths.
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
			int	z	= 0;
			if (lengths != null)
				foreach (int w in lengths)
					z	+= w;
			return z;
		}
	}
	public double					Offset	=> offset;

 
	private						DashPattern(int[] a, double b)
	{
		lengths	= a;
		offset	= b;
	}

	[HotPath]
	public DashPattern						Append(int a)									=> Append(a, a);
	[HotPath]
	public DashPattern						Append(int a, int b)
	{
		var z	= Count;
		var w	= ArrayUtil2<int>.Resize(lengths, z, z + 2);
		w[z]	= a;
		w[z+1]	= b;
		return new DashPattern(w, offset);
	}

	/// <summary>
	/// Only the lengths are compared; the offset is ignored.
	/// </summary>
	public bool						Equals(DashPattern other)							=> ArrayUtil.AreEqual(lengths, other.lengths);
	
	[HotPath]
	public int						GetLength(int a)									=> lengths[a];
	
	public override string			ToString()
	{
		int			z	= Count;
		var			o	= new CharArrayBuilder(32);
		o.Append('[', 1);
		if (z == 0)
			o.Append('-', 1);
		else
			for (int n = 0; n < z; ++n)
				o.Append(n % 2 == 0 ? '-' : ' ', lengths[n]);
		o.Append(']', 1);
		return o.ToString();
	}
}
