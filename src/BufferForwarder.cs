/// <summary>
/// Acts as a ChannelNode on the X axis that mirrors an IGridLayout2. The constructor publishes the
/// target's mode, then its top, width and flags. Each chunk read replaces the item at that index in
/// the target and is then published, and discards do nothing.
/// </summary>
internal sealed class BufferForwarder : ChannelNode
{
	#region Fields

	private IGridLayout2 target;

	#endregion

	#region Construction and Destruction

	internal BufferForwarder(IGridLayout2 target) : base(Axes.X)
	{
		this.target = target;
		this.Publish(target.Mode);
		this.Publish(target.Top, target.Width, target.Flags);
	}

	#endregion

	#region Methods

	protected override void ReleaseResources()
	{
		target = null;
		base.ReleaseResources();
	}

	protected override void ReadRows(int index, AudioChunk chunk)
	{
		target.ReplaceItem(index, chunk);
		this.Publish(chunk);
	}

	protected override void DiscardRows(int index)
	{
	}

	#endregion
}
