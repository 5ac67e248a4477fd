/// <summary>
/// Writes an image by resolving it and passing the stored path to WriteTo; unlike the BMP and TGA
/// writers, Apply neither disposes the image nor reports progress.
/// </summary>
internal sealed class FileReferenceWriter : ImageWriterBase
{
	private FilePath mPath;

	public override ConfigValue ToConfig()
	{
		return ImageWriterFactory.Instance.Get().PxbSchema.CreateValue().NewInstance().SetPath("path", mPath).SetLong("srgb", Priority2).Resolve(this);
	}

	public override bool IsFinished
	{
		get { return false; }
	}

	public override void Apply(IMutableMeasurement image, IProgress progress = null)
	{
		image.Resolve().WriteTo(mPath);
	}

	protected override void ReleaseResources()
	{
		mPath = null;

		base.ReleaseResources();
	}

	internal FileReferenceWriter(FilePath path)
	{
		mPath = path;
	}
}
