internal sealed partial class ResourceLoader : DisposableBase
{
	/// <summary>
	///   Gets a value indicating whether resource loading is still in process.
	/// </summary>
	public bool IsBusy
	{
		// Enqueue increments pending for each queued request, and the queue callbacks decrement
		// it.
		get { return pending > 0; }
	}


	/// <summary>
	///   (Internal) Initializes a new <see cref="ResourceLoader"/> instance.
	/// </summary>
	public ResourceLoader( RenderContext context ) : base( false )
	{
		this.context = context;

		jobContext = new IContext( "ResourceLoader" );
		preloadQueue = JobFactory<LoadRequest>.CreateQueue( new JobStartHandler<LoadRequest>( OnPreload ), "PreloadResource", JobPriority.Low, jobContext, new JobCompleteHandler<LoadRequest>( OnCompleted ), new JobFailHandler<LoadRequest>( OnFailed ) );
		createQueue = JobFactory<LoadRequest>.CreateQueue( new JobStartHandler<LoadRequest>( OnCreate ), "CreateResource", JobPriority.Normal, jobContext, new JobCompleteHandler<LoadRequest>( OnCompleted ), new JobFailHandler<LoadRequest>( OnFailed ) );
	} // ResourceLoader()


	public void Flush()
	{
		jobContext.RunQueued();
	} // Flush()


	/// <summary>
	///   (Internal) Initiates the asynchronous creation of an API-level resource.
	/// </summary>
	public void Enqueue( string name, IComparableKey key, IEventRegistry registry, IComparableKey placeholder = null )
	{
		// Keys that are not streamed are created synchronously, and the request is disposed even
		// when creation throws. Only streamed keys go through the two queues.
		LoadRequest request = new LoadRequest( context, key, name, registry );
		if( request.sourceKey == null )
		{
			try { request.Execute(); }
			finally { request.Dispose(); }

			return;
		}

		// The placeholder resource is stored under the same name and key before the request is
		// queued. If creating it fails, the failure is only logged.
		if( placeholder != null )
		{
			IGridCell resource;
			try { resource = placeholder.Create( context ); }
			catch( TinmanException e )
			{
				if( Logger.mpd( Log ) )
					Logger.LogWarning( Log, e );

				resource = null;
			}

			if( resource != null && ArrayUtil.IsUsable( registry ) )
				registry.Store( name, key, resource, null );
		}

		// Preload runs first at low priority; OnPreload then passes the request on to the
		// normal-priority create queue.
		preloadQueue.Start( request, null, null, null );
		pending++;
	} // Enqueue()

	protected override void ReleaseResources()
	{
		if( jobContext != null )
		{
			// Both queues share this job context, so ending it here stops work for preload and
			// create alike.
			jobContext.EndWork( true );
			jobContext.Dispose();
			jobContext = null;
		}

		context = null;

		createQueue = null;
		preloadQueue = null;

		base.ReleaseResources();
	} // ReleaseResources()


	private void OnCompleted( [Borrowed] LoadRequest request )
	{
		pending--;
		// The request is disposed here, which also disposes the loader it holds.
		request.Dispose();
	} // OnCompleted()


	private void OnFailed( [Borrowed] LoadRequest request, ErrorInfo error )
	{
		pending--;

		if( Logger.moz( Log ) )
			Logger.moz( Log, TextBuilder.CreateEncoder( "Failed to load resource object: #\r\n#" ).Append( request.key ).njh( error ) );

		request.Dispose();
	} // OnFailed()


	/// <summary>
	/// Runs Execute on the request, and the finally block disposes it whether Execute returns or
	/// throws.
	/// </summary>
	private void OnCreate( [Borrowed] LoadRequest request )
	{
		pending--;

		try { request.Execute(); }
		finally { request.Dispose(); }
	} // OnCreate()


	/// <summary>
	/// Prepare builds the loader on the low-priority queue. The same request is then started on the
	/// create queue, where Execute uses that loader.
	/// </summary>
	private void OnPreload( LoadRequest request )
	{
		request.Prepare();

		createQueue.Start( request, null, null, null );
	} // OnPreload()


	public static readonly LogChannel Log = LogFactory.GetChannel( "Tinman.Engine.Rendering.ResourceLoader" );

	private RenderContext context;

	private int pending;

	private JobQueue<LoadRequest> createQueue;

	[Borrowed]
	private IContext jobContext;

	private JobQueue<LoadRequest> preloadQueue;
}
