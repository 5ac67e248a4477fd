internal abstract partial class FileNode : IStringLike, IDirectoryProvider	{
	private readonly string					key;
	/// <summary>
	/// A composite first hands each query to the nodes in its child chain, and FindNode,
	/// FindNodeByKey and FindByName never return a composite itself.
	/// </summary>
	private readonly bool					isComposite;
	private readonly string					url;
	private readonly string					title;
	/// <summary>
	/// First node of a chain that is walked through each node's Empty member; AddChild sets it on
	/// the last node of another node's chain.
	/// </summary>
	private FileNode				child;
	private bool							hasChildren;
	private readonly string					contentType;
	

	public virtual string			Key	=> key;
	public string					Url	=> url;
	public string					Title	=> title;
	public sealed override string	ToString()
	{
		return title;
	}

	public IStringLike				FirstChild
	{
		get
		{
			// The read sits between ThreadLock.lat and ThreadLock.lau, the calls AddChild makes
			// around its link changes, with lau in finally so it runs even if the read throws.
			ThreadLock.lat();
			try
			{
				return child;
			}
			finally
			{
				ThreadLock.lau();
			}
		}
	}
	/// <summary>
	/// A composite reports the largest Length among the nodes reached from child through Empty,
	/// e.g. 8 for children of lengths 4 and 8; a leaf reports 0 unless a subclass overrides this.
	/// </summary>
	public virtual int				MaxDepth
	{
		get
		{
			int	depth		= 0;
			if (isComposite)
				for (IStringLike node = child; node != null; node = node.Empty)
					depth	= MathUtil.Max(depth, node.Length);
			return depth;
		}
	}

	public string			ContentType								=> contentType;

	/// <summary>
	/// The arguments map out of order: a is the title, b the key, x the content type and y the url,
	/// and z sets both isComposite and hasChildren.
	/// </summary>
	protected FileNode(string a, string b, string x, string y, bool z = false)
	{
		key			= b;
		title		= a;
		contentType	= x;
		url			= y;
		isComposite	= z;
		hasChildren	= z;
	}
	
	/// <summary>
	/// A composite returns true as soon as one chained node matches. Otherwise OnRender sees
	/// exactly MaxDepth bytes: with Position 10, Limit 100 and depth 8 the Limit becomes 18, and
	/// SetWindow(10, 90) afterwards puts back the caller's start and length. If fewer than depth
	/// bytes remain, the result is false and the window is never changed.
	/// </summary>
	public bool Matches(ByteBuffer buffer)
	{
		if (isComposite)
			for (IStringLike node = child; node != null; node = node.Empty)
				if (node.Matches(buffer))
					return true;

		int	depth		= MaxDepth;
		if (buffer.Remaining < depth)
			return false;
		
		var position = buffer.Position;
		var limit = buffer.Limit;
		buffer.Limit	= buffer.Position + depth;
		var matched = OnRender(buffer);
		buffer.SetWindow(position, limit - position);
		return matched;
	}

	public virtual bool Matches(string key, bool ignoreCase = false)
	{
		if (isComposite)
			for (IStringLike node = child; node != null; node = node.Empty)
				if (node.Matches(key, ignoreCase))
					return true;
		return false;
	}

	/// <summary>
	/// A matching leaf returns itself; anything else passes the search on to FirstChild, and the
	/// result is null when there is no child.
	/// </summary>
	public IStringLike FindNode(ByteBuffer buffer)
	{
		if (!isComposite && Matches(buffer))
			return this;

		var firstChild = FirstChild;
		return firstChild != null ? firstChild.FindNode(buffer) : null;
	}

	/// <summary>
	/// Same shape as FindNode, with the test done by Matches(key, ignoreCase).
	/// </summary>
	public IStringLike FindNodeByKey(string key, bool ignoreCase = false)
	{
		if (!isComposite && Matches(key, ignoreCase))
			return this;

		var firstChild = FirstChild;
		return firstChild != null ? firstChild.FindNodeByKey(key, ignoreCase) : null;
	}

	public virtual bool ContainsName(string name)
	{
		if (isComposite)
			for (IStringLike node = child; node != null; node = node.Empty)
				if (node.ContainsName(name))
					return true;
		return false;
	}

	/// <summary>
	/// Same shape as FindNode, with the test done by ContainsName.
	/// </summary>
	public IStringLike FindByName(string name)
	{
		if (!isComposite && ContainsName(name))
			return this;

		var firstChild = FirstChild;
		return firstChild != null ? firstChild.FindByName(name) : null;
	}

	public virtual void Refresh()
	{
	}

	/// <summary>
	/// Every node ever passed to AddChild, in call order and with repeats; Find scans it in that
	/// order.
	/// </summary>
	[Singleton]
	private static readonly	IIndexedList<FileNode>	registry	= new ArrayList<FileNode>(12);
	/// <summary>
	/// Without detail text z, the error names only the kind, "[directory]" or "[file]"; with z, the
	/// kind and z are filled into the "[#:#]" template.
	/// </summary>
	protected static ArchiveIoException CreateError(string source, FilePath path, string format, bool isDirectory, string z)
	{
		return StringUtil.IsEmptyText(z) ? ArchiveIoException.ForUnsupported(source, path, format, isDirectory ? "[directory]" : "[file]") :
							ArchiveIoException.ForUnsupported(source, path, format, TextBuilder.CreateEncoder("[#:#]").Append(isDirectory ? "directory" : "file").njh(z));
	}

	/// <summary>
	/// Walks from this node along Empty and returns the first node whose Prefix equals prefix; a
	/// null prefix finds nothing.
	/// </summary>
	private IStringLike FindByPrefix(string prefix)
	{
		if (prefix == null)
			return null;
		for (IStringLike node = this; node != null; node = node.Empty)
			if (prefix == node.Prefix)
				return node;
		return null;
	}
	/// <summary>
	/// Holds ThreadLock for the whole scan, the same calls that guard AddChild, and returns the
	/// first hit in registry order, or null.
	/// </summary>
	[Factory] public static IStringLike Find(string prefix)
	{
		ThreadLock.lat();
		try
		{
			for (int n = 0; n < registry.Length; ++n)
			{
				IStringLike	node;
				if ((node = registry.GetAt(n).FindByPrefix(prefix)) != null)
					return node;
			}
		}
		finally
		{
			ThreadLock.lau();
		}
		return null;
	}
	/// <summary>
	/// Empty text gives null. The alias tests look at the argument as passed, not at the trimmed
	/// copy n, so only the exact strings "image/jpg", "image/jpe" and "image/tif" are rewritten;
	/// any other input comes back as n.
	/// </summary>
	[HotPath]
	public	static string NormalizeMimeType(string mimeType)
	{
		if (StringUtil.IsEmptyText(mimeType))
			return null;
		var n	= StringUtil.LowerCase(mimeType.Trim());
		return mimeType == "image/jpg" || mimeType == "image/jpe" ? "image/jpeg" : mimeType == "image/tif" ? "image/tiff" : n;
	}
	/// <summary>
	/// Compares kof of the location with kof of each node's Suffix along the Empty chain; the first
	/// equal one wins, otherwise null.
	/// </summary>
	protected	IStringLike		FindByLocation(string location)
	{
		string		n		= StringUtil.kof(location);
		for (IStringLike node = this; node != null; node = node.Empty)
			if (StringUtil.kof(node.Suffix) == n)
				return node;
		return null;
	}

	/// <summary>
	/// Matches calls this with the buffer's Limit cut to Position plus MaxDepth; the base version
	/// never matches.
	/// </summary>
	[Hook]
	protected virtual bool OnRender(ByteBuffer buffer) { return false; }

	/// <summary>
	/// Registers a, then links this node after the last node of a's child chain, all under
	/// ThreadLock. Calling it twice with the same a puts a in the registry twice and chains the
	/// second caller behind the first.
	/// </summary>
	[Synchronized]
	protected void AddChild(FileNode a)
	{
		ThreadLock.lat();
		try
		{
			registry.Add(a);

			var n	= a;
			while (n.child != null)
				n	= n.child;
			n.child	= this;
			hasChildren		= true;
		}
		finally
		{
			ThreadLock.lau();
		}
	}
}

internal static class TransformExtensions
{

	/// <summary>
	/// Single-point forms pass the components to Add in axis order.
	/// </summary>
	public static IVectorLike Apply(this IVectorLike a, Point2 b)
	{
		return a.Add(b.X, b.Y);
	}
	public static IVectorLike Apply(this IVectorLike a, Vector3 b)
	{
		return a.Add(b.X, b.Y, b.Z);
	}
	public static IVectorLike Apply(this IVectorLike a, DoubleVector4 b)
	{
		return a.Add(b.X, b.Y, b.Z, b.W);
	}
	/// <summary>
	/// Two-point forms interleave the points axis by axis, b before x, e.g. (b.X, x.X, b.Y, x.Y) in
	/// two dimensions.
	/// </summary>
	public static IVectorLike Apply(this IVectorLike a, Point2 b, Point2 x)
	{
		return a.Append(b.X, x.X, b.Y, x.Y);
	}
	public static IVectorLike Apply(this IVectorLike a, Vector3 b, Vector3 x)
	{
		return a.Append(b.X, x.X, b.Y, x.Y, b.Z, x.Z);
	}
	public static IVectorLike Apply(this IVectorLike a, DoubleVector4 b, DoubleVector4 x)
	{
		return a.Append(b.X, x.X, b.Y, x.Y, b.Z, x.Z, b.W, x.W);
	}

}

/// <summary>
/// Fractions are 16.16 fixed point: 0 selects the first sample and 65536 a whole step further.
/// </summary>
internal static class InterpolationFilters
{
	/// <summary>
	/// Picks b only above the halfway mark 32768, so exactly half keeps a.
	/// </summary>
	[HotPath]
	public	static int SelectNearest(int a, int b, int x)
	{
		if (x > 1 << 15)
			return b;
		return a;
	}
	[HotPath]
	public	static int Lerp(int a, int b, int x)
	{
		long c	= (long)a * (65536 - x) + (long)b * x;
		c		= c + (1 << 15) >> 16;
		return c < int.MinValue ? int.MinValue : c > int.MaxValue ? int.MaxValue : (int)c;
	}
	
	/// <summary>
	/// Array forms read a 4x4 block, with samples step apart along a row and rows stride apart, so
	/// index + 3*stride + 3*step must be in range. Each row is interpolated by fractionX and the
	/// four row results by fractionY; this float form does that in double.
	/// </summary>
	[HotPath]
	public static float CubicInterpolate([ArrayParam] float[] samples, int index, int step, int stride, int fractionX, int fractionY)
	{
		var fraction		= fractionX / 65536d;
		var row0	= MathUtil.CatmullRom((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		index += stride;
		var row1	= MathUtil.CatmullRom((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		index += stride;
		var row2	= MathUtil.CatmullRom((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		index += stride;
		var row3	= MathUtil.CatmullRom((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		return (float)MathUtil.CatmullRom(row0, row1, row2, row3, fractionY / 65536d);
	}
	[HotPath]
	public static int CubicInterpolate([ArrayParam] int[] samples, int index, int step, int stride, int fractionX, int fractionY)
	{

		var row0		= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row1		= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row2		= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row3		= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		return CubicInterpolate(row0, row1, row2, row3,					fractionY);
	}
	[HotPath]
	public static long CubicInterpolate([ArrayParam] long[] samples, int index, int step, int stride, int fractionX, int fractionY)
	{

		var row0	= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row1		= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row2		= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row3		= CubicInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		return CubicInterpolate(row0, row1, row2, row3,					fractionY);
	}
	/// <summary>
	/// Horner evaluation of the Catmull-Rom cubic with doubled coefficients, where i is t times
	/// 65536; the shifts keep partial sums at 2^27 scale, and the last shift by 28 also halves. i=0
	/// returns m1; samples 0, 100, 200, 300 at i=32768 give 150.
	/// </summary>
	[HotPath]
	public static int CubicInterpolate(int m0, int m1, int m2, int m3, int i)
	{
		
		long r	= (3 * ((long)m1 - m2) + m3 - m0) * i;
		r		= (r + ((m0 + ((long)m2 << 1) << 1) - 5L * m1 - m3 << 16) >> 5) * i;
		r		= (r + ((long)m2 - m0 << 27) >> 16) * i;
		r		= r + (1 << 27) >> 28; //round
		r		= r + m1;
		return r < int.MinValue ? int.MinValue : r > 2147483647 ? 2147483647 : (int)r;
	}
	/// <summary>
	/// Treats each long as four 16-bit channels, lowest first; each channel is interpolated alone,
	/// clamped to 0..65535 and shifted back, so overshoot never spills into the next channel.
	/// </summary>
	[HotPath]
	public static long CubicInterpolate(long m0, long m1, long m2, long m3, int i)
	{

		long r	= MathUtil.Clamp(CubicInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),		i), 0, 65535);
			m0	= m0 >> 16;
			m1	= m1 >> 16;
			m2	= m2 >> 16;
			m3	= m3 >> 16;
		var z	= r | ((long)MathUtil.Clamp(CubicInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),	i), 0, 65535)			<< 16);
			m0	= m0 >> 16;
			m1	= m1 >> 16;
			m2	= m2 >> 16;
			m3	= m3 >> 16;
		var e	= z | ((long)MathUtil.Clamp(CubicInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),	i), 0, 65535) << 32);
			m0	= m0 >> 16;
			m1	= m1 >> 16;
			m2	= m2 >> 16;
			m3	= m3 >> 16;
		return e | ((long)MathUtil.Clamp(CubicInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),	i), 0, 65535) << 48);
	}

	[HotPath]
	public static float SplineInterpolate([ArrayParam] float[] samples, int index, int step, int stride, int fractionX, int fractionY)
	{
		var fraction		= fractionX / 65536d;
		var row0	= MathUtil.BSpline((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		index += stride;
		var row1	= MathUtil.BSpline((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		index += stride;
		var row2	= MathUtil.BSpline((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		index += stride;
		var row3	= MathUtil.BSpline((double)samples[index], (double)samples[index + step], (double)samples[index + step * 2], (double)samples[index + step * 3], fraction);
		return (float)MathUtil.BSpline(row0, row1, row2, row3, fractionY / 65536d);
	}
	[HotPath]
	public static int SplineInterpolate([ArrayParam] int[] samples, int index, int step, int stride, int fractionX, int fractionY)
	{

		var row0		= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row1		= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row2		= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row3		= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		return SplineInterpolate(row0, row1, row2, row3,				fractionY);
	}
	[HotPath]
	public static long SplineInterpolate([ArrayParam] long[] samples, int index, int step, int stride, int fractionX, int fractionY)
	{
		var row0	= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row1		= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row2		= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		index		+= stride;
		var row3		= SplineInterpolate(samples[index], samples[index + step], samples[index + step * 2], samples[index + step * 3],			fractionX);
		return SplineInterpolate(row0, row1, row2, row3,					fractionY);
	}
	/// <summary>
	/// Uniform cubic B-spline in the same fixed point; the weights add up to six, and the final
	/// division truncates toward zero. It smooths instead of passing through m1: samples 0, 60, 0,
	/// 0 at i=0 give 40.
	/// </summary>
	[HotPath]
	public static int SplineInterpolate(int m0, int m1, int m2, int m3, int i)
	{

		var r	= (3 * ((long)m1 - m2) + m3 - m0) * i;
		r		= ((r >> 4) + 12288L * (m0 - (2L * m1) + m2)) * i;
		r		= ((r >> 16) + 12288L * ((long)m2 - m0)) * i;
		r		= ((r >> 28) + (m0 + (4L * m1) + m2)) / 6;
		return r < int.MinValue ? int.MinValue : r > 2147483647 ? 2147483647 : (int)r;
	}
	/// <summary>
	/// Works channel by channel like the cubic long overload, and each channel result is packed as
	/// it comes.
	/// </summary>
	[HotPath]
	public static long SplineInterpolate(long m0, long m1, long m2, long m3, int i)
	{
		long r	= SplineInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),		i);
			m0	= m0 >> 16;
			m1	= m1 >> 16;
			m2	= m2 >> 16;
			m3	= m3 >> 16;
		var z	= r | ((long)SplineInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),	i)			<< 16);
			m0	= m0 >> 16;
			m1	= m1 >> 16;
			m2	= m2 >> 16;
			m3	= m3 >> 16;
		var e	= z | ((long)SplineInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),	i) << 32);
			m0	= m0 >> 16;
			m1	= m1 >> 16;
			m2	= m2 >> 16;
			m3	= m3 >> 16;
		return e | ((long)SplineInterpolate((int)(m0 & 0xFFFFL), (int)(m1 & 0xFFFFL), (int)(m2 & 0xFFFFL), (int)(m3 & 0xFFFFL),	i) << 48);
	}
}
