internal abstract partial class GraphicsObject2
{
	protected GraphicsObject2( string debugName )
	{
		this.debugName = debugName;
	} // GraphicsObject2()


	public abstract void Release();


	public string DebugName
	{
		get { return debugName; }
	} // DebugName


	private long flags;

	private readonly string debugName;


	/// <summary>
	/// In this base class the hook methods do nothing and return defaults; subclasses override
	/// them.
	/// </summary>
	[Hook]
	public virtual void Upload( ITableSource table, bool exclusive = false ) {	}


	[Hook]
	public virtual void BindBuffer( ITableSource table, int slot = 0 ) {	}


	[Hook]
	public virtual void DescribeShaders( ILogSink sink, int slot = 0 ) {	}


	public void SetFlag( long flag )
	{
		// Flags accumulate by bitwise OR, and in this class bits are cleared only by SetAllFlags.
		flags |= flag;
	} // SetFlag()


	[HotPath]
	public virtual long GetFlags()
	{
		return flags;
	} // GetFlags()


	public virtual void SetAllFlags( bool enabled )
	{
		// -1 sets every bit of the 64-bit field and 0 clears them all.
		this.flags = enabled ? -1 : 0;
	} // SetAllFlags()


	[HotPath]
	public long FlagOrDefault( long value )
	{
		// This goes through the virtual GetFlags, so an override decides the result. For example,
		// with flags 0 FlagOrDefault(5) returns 0, and with any bit set it returns 5.
		if( GetFlags() != 0 )
			return value;

		return 0;
	} // FlagOrDefault()


	[Hook]
	public virtual FieldFlags GetView( int index )
	{
		return default( FieldFlags );
	}


	[Hook]
	public virtual MaskFlags GetNamedView( string name )
	{
		return default( MaskFlags );
	}


	public virtual string DescribeSlot( int index )
	{
		return TextBuilder.CreateParser( "Pass-#" ).njh( index, default( NumberStyle ) );
	}
}
