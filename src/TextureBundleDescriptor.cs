/// <summary>
/// Builds a cube texture from a directory, or from six face files whose names come from the base
/// path and the face names with a .txb extension. It returns null when the path is neither, or when
/// any face differs from the first in size, format, level count or flag.
/// </summary>
internal sealed class TextureBundleDescriptor : ResourceDescriptor
{
	public override IGridCell Create( RenderContext context )
	{
		if ( PathExtensions.IsDirectory( source ) )
			return GraphicsContextExtensions.CreateTexture( context.Graphics, source );

		if ( source.ExtensionAfter( '.' ) != "txb" )
			return null;

		var basePath = source.StripExtension( '.' );
		SampleLevel[] list;
		// The collection disposes every loaded face when the block exits, on early return or
		// exception too, after their data has been copied into the cube.
		using ( var builder = new DisposableCollection() )
		{
			list = new SampleLevel[6];
			for ( var face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++ )
			{
				var level = SampleLevel.LoadFile( basePath.AppendSeparated( '.', CubemapMath.FaceName( face ) ).AppendToName( ".txb" ), true );
				builder.Add( level );
				list[(int) face] = level;
			}

			// Each face is compared with face 0, and a single mismatch returns null before any
			// cube is created.
			for ( var i = 1; i < list.Length; i++ )
				if ( list[i].Width != list[0].Width || list[i].Height != list[0].Height ||
				     list[i].Format != list[0].Format || list[i].LevelCount != list[0].LevelCount ||
				     list[i].Flag != list[0].Flag )
					return null;

			// The cube's edge comes from face 0's width alone, which the loop above has checked
			// against every other face.
			IRasterNode cube = context.Graphics.CreateRaster( list[0].Width, list[0].Format, list[0].LevelCount, list[0].Flag );

			for ( var face = Orientation.PositiveX; face <= Orientation.NegativeZ; face++ )
				cube.CopyFace( list[(int) face], face );

			return cube;
		}
	} // Create()


	public override bool Equals( IComparableKey other )
	{
		return base.Equals( other ) &&
		       other is TextureBundleDescriptor;
	} // Equals()
}
