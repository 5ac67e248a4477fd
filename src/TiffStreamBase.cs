/// <summary>
/// Base for the TIFF decoding streams. It reads from a source stream, passes Name and Position
/// through, and lets callers mark the source position and later seek the source back to it.
/// </summary>
internal abstract class TiffStreamBase : ReadonlyDataStreamBase
{
	[Borrowed]
	protected BinaryStream Source;
	private long mOffset;

	public sealed override FilePath Name
	{
		get { return Source.Path; }
	}

	public sealed override long Position
	{
		get { return Source.Position; }
		set
		{
			// Only the current position may be set; any other value throws, so these streams
			// cannot seek.
			if (Position != value)
				throw ArchiveIoException.ForAccessDenied("Image_File_Reader_Tiff_Stream.Position", Name);
		}
	}

	protected override void ReleaseResources()
	{
		if (Source != null)
		{
			Source.Dispose();
			Source = null;
		}

		base.ReleaseResources();
	}

	internal TiffStreamBase([Borrowed] BinaryStream stream)
	{
		Source = stream;
	}

	internal virtual void RestorePosition()
	{
		Source.Position = mOffset;
	}

	internal virtual void MarkPosition()
	{
		mOffset = Source.Position;
	}

	internal virtual void Reset()
	{
		mOffset = Source.Position;
	}
}
