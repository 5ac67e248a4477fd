internal sealed class FileTextureDescriptor : ResourceDescriptor
{
	public override bool IsStreamed
	{
		// Reporting true sends file textures through the background loader instead of synchronous
		// creation.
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
		// The cube faces are prepared from the file during preload and wrapped as a BufferArray.
		return BufferArray.From( ced.tws( source, (ImageDefaults) null, true ).__n7af777c467ff4abc5e9fd4b5( Orientation.NegativeZ, null, 0, true ) );
	} // CreateLoader()
}
