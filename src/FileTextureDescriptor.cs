/// <summary>
/// Cache key for a texture read from a file path. IsStreamed is true, so CreateLoader runs during
/// background preparation to load the image into a BufferArray, while Create allocates straight
/// from the path.
/// </summary>
internal sealed class FileTextureDescriptor : ResourceDescriptor
{
	public override bool IsStreamed
	{
		get { return true; }
	}
	public override IGridCell Create( RenderContext context )
	{
		return BufferFactoryExtensions.Allocate( context.Graphics.Factory, source );
	} // Create()


	public override bool Equals( IComparableKey other )
	{
		return base.Equals( other ) &&
		       other is FileTextureDescriptor;
	} // Equals()


	public override ResolvedTexture CreateLoader()
	{
		return BufferArray.From( ImageLoader.Load( source, (ImageDefaults) null, true ).Compute( Orientation.NegativeZ, null, 0, true ) );
	} // CreateLoader()
}
