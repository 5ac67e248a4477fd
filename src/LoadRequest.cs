/// <summary>
///   Wrapper for a resource creation task.
/// </summary>
internal sealed class LoadRequest : DisposableBase
{
	protected override void ReleaseResources()
	{
		// Disposes the owned and resolved objects and drops every other reference.
		if( owned != null )
		{
			owned.Dispose();
			owned = null;
		}

		if( resolved != null )
		{
			resolved.Dispose();
			resolved = null;
		}
		registry = null;
		error = null;
		context = null;
		key = null;
		name = null;
		sourceKey = null;

		base.ReleaseResources();
	} // ReleaseResources()


	internal LoadRequest( RenderContext context, IComparableKey key, string name, IEventRegistry registry ) : base( false )
	{
		this.context = context;
		this.key = key;
		this.name = name;
		this.registry = registry;
		// Only IStyleRef keys whose IsStreamed is set go through the background path.
		sourceKey = key as IStyleRef;
		if( sourceKey != null && !sourceKey.IsStreamed )
			sourceKey = null;
	} // LoadRequest()


	/// <summary>
	/// Creates the resource from the loader that Prepare built, or from the key when there is none,
	/// and hands it to the registry. If the registry is no longer usable, the new resource is
	/// disposed.
	/// </summary>
	internal void Execute()
	{
		IGridCell resource;
		try
		{
			if( resolved != null )
				resource = resolved.Create( context );
			else
				resource = key.Create( context );
		}
		catch( TinmanException e )
		{
			// A creation failure is recorded and stored in the registry with a null resource and
			// the error.
			error = e.Info;

			if( ArrayUtil.IsUsable( registry ) )
				registry.Store( name, key, null, error );

			return;
		}

		// A null result stores nothing, not even an error.
		if( resource == null )
			return;

		if( ArrayUtil.IsUsable( registry ) )
			registry.Store( name, key, resource, null );
		else
			resource.Dispose();
	} // Execute()


	/// <summary>
	/// Called from the preload queue before Execute. Only archive I/O errors are caught here; they
	/// leave resolved null, so Execute falls back to key.Create.
	/// </summary>
	internal void Prepare()
	{
		try
		{
			if( sourceKey != null )
				resolved = sourceKey.CreateLoader();
		}
		catch( ArchiveIoException e )
		{
			error = ( (TinmanException) e ).Info;
		}
	} // Prepare()


	private IEventRegistry registry;

	[Borrowed]
	private ResolvedTexture resolved;

	private ErrorInfo error;

	private RenderContext context;

	internal IComparableKey key;

	private string name;

	internal IStyleRef sourceKey;

	[Borrowed]
	private Disposable owned;
}
