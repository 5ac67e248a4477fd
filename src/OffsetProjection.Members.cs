internal sealed partial class OffsetProjection
{
	/// <summary>The source <paramref name="inner"/> turned by an azimuth offset, and flipped upside down when asked.</summary>
	public OffsetProjection(ISkySource inner)
	{
		this.inner = inner;
	}

	public bool Flipped
	{
		set
		{
			if (flipped != value)
			{
				flipped = value;
				NotifyChanged();
			}
		}
	}
}
