/// <summary>
/// Module that registers the engine's static resources, touches its static members so they are set
/// up, and owns the licensed mask tables of LevelAllocator.
/// </summary>
[ApiId("7F62BAD7-7F02-4BAE-AF21-2319B2FE3F53")]
internal sealed class ResourcePackage : TinmanModule
{
	public override ModuleVersion ModuleInfo => EngineInfo.Instance;

	/// <summary>
	/// The constructor is private so that the static Instance field is the only package object; the
	/// three resource files are loaded once, when that field is initialized.
	/// </summary>
	private ResourcePackage() : base("DAD15245-10C3-4870-8C65-D8FCE25CF20C")
	{
		LoadResource("Resources/default-icons.pxb", false);
		LoadResource("Resources/pixel-font.pxb", false);
		LoadResource("Resources/logo.pxb", false);
	}

	/// <summary>
	/// The global package instance.
	/// </summary>
	[Singleton]
	public static readonly ResourcePackage Instance = new ResourcePackage();

	/// <summary>
	/// Each Touch call reaches one static member so that it is set up during module start rather
	/// than on first use; removing a line moves that member's setup to whenever the code first
	/// touches it.
	/// </summary>
	public override void InitializeModules()
	{
		// Counts how often the module has been started, and is raised before any member is
		// touched.
		activeCount++;
		EngineApi.Api.Touch();
		GlApiBinding.Api.Touch();
		ResourceBase2.Api.Touch();
		OpenGlesApi.Api.Touch();
		PlatformApi.Api.Touch();
		PlatformApi2.Api.Touch();
		
		FrameProfiler.Log.Touch();
		FrameProfiler.Section01.Touch();
		FrameProfiler.Section02.Touch();
		FrameProfiler.Section03.Touch();
		FrameProfiler.Section04.Touch();
		FrameProfiler.Section05.Touch();
		FrameProfiler.Section06.Touch();
		FrameProfiler.Section07.Touch();
		FrameProfiler.Section08.Touch();
		FrameProfiler.Section09.Touch();
		FrameProfiler.Section10.Touch();
		FrameProfiler.Section11.Touch();
		FrameProfiler.Section12.Touch();
		FrameProfiler.Section13.Touch();
		FrameProfiler.Section14.Touch();
		FrameProfiler.Section15.Touch();
		FrameProfiler.Section16.Touch();
		InputNames.CurrentInputs.Touch();
		TopLevelWindow.Log.Touch();
		ConfigValueBrowser.Log.Touch();
		CameraPathPlayer.TypeInfo.Touch();
		TerrainNode.TypeInfo.Touch();
		TerrainMesh.TypeInfo.Touch();
		TerrainLayer2.TypeInfo.Touch();
		TerrainView.Log.Touch();
		
		TerrainView.Option01.Touch();
		TerrainView.Option02.Touch();
		TerrainView.Option03.Touch();
		TerrainView.Option04.Touch();
		TerrainView.Option05.Touch();
		TerrainView.Option06.Touch();
		TerrainView.Option07.Touch();
		TerrainView.Option08.Touch();
		TerrainView.Option09.Touch();
		TerrainView.Option10.Touch();
		TerrainView.Option11.Touch();
		TerrainView.Option12.Touch();
		TerrainView.Option13.Touch();
		TerrainView.Option14.Touch();
		TerrainView.Option15.Touch();
		TerrainView.Option16.Touch();
		TerrainView.Option17.Touch();
		TerrainView.Option18.Touch();
		TerrainView.Option19.Touch();
		TerrainView.Option20.Touch();
		TerrainView.Option21.Touch();
		TerrainView.Option22.Touch();
		TerrainView.Option23.Touch();
		
		VisualCache.Log.Touch();
		DefaultRasterizer.TypeInfo.Touch();
		GuiComponent.ComponentKey.Touch();
		ItemListAdapter.TypeInfo.Touch();
		FileSystemDataModel.TypeInfo.Touch();
		FileSystemDataView.TypeInfo.Touch();
		
		// Icons 001 through 173 are touched one by one; a new icon needs its own line here to be
		// set up at start.
		IconId.Icon001.Touch();
		IconId.Icon002.Touch();
		IconId.Icon003.Touch();
		IconId.Icon004.Touch();
		IconId.Icon005.Touch();
		IconId.Icon006.Touch();
		IconId.Icon007.Touch();
		IconId.Icon008.Touch();
		IconId.Icon009.Touch();
		IconId.Icon010.Touch();
		IconId.Icon011.Touch();
		IconId.Icon012.Touch();
		IconId.Icon013.Touch();
		IconId.Icon014.Touch();
		IconId.Icon015.Touch();
		IconId.Icon016.Touch();
		IconId.Icon017.Touch();
		IconId.Icon018.Touch();
		IconId.Icon019.Touch();
		IconId.Icon020.Touch();
		IconId.Icon021.Touch();
		IconId.Icon022.Touch();
		IconId.Icon023.Touch();
		IconId.Icon024.Touch();
		IconId.Icon025.Touch();
		IconId.Icon026.Touch();
		IconId.Icon027.Touch();
		IconId.Icon028.Touch();
		IconId.Icon029.Touch();
		IconId.Icon030.Touch();
		IconId.Icon031.Touch();
		IconId.Icon032.Touch();
		IconId.Icon033.Touch();
		IconId.Icon034.Touch();
		IconId.Icon035.Touch();
		IconId.Icon036.Touch();
		IconId.Icon037.Touch();
		IconId.Icon038.Touch();
		IconId.Icon039.Touch();
		IconId.Icon040.Touch();
		IconId.Icon041.Touch();
		IconId.Icon042.Touch();
		IconId.Icon043.Touch();
		IconId.Icon044.Touch();
		IconId.Icon045.Touch();
		IconId.Icon046.Touch();
		IconId.Icon047.Touch();
		IconId.Icon048.Touch();
		IconId.Icon049.Touch();
		IconId.Icon050.Touch();
		IconId.Icon051.Touch();
		IconId.Icon052.Touch();
		IconId.Icon053.Touch();
		IconId.Icon054.Touch();
		IconId.Icon055.Touch();
		IconId.Icon056.Touch();
		IconId.Icon057.Touch();
		IconId.Icon058.Touch();
		IconId.Icon059.Touch();
		IconId.Icon060.Touch();
		IconId.Icon061.Touch();
		IconId.Icon062.Touch();
		IconId.Icon063.Touch();
		IconId.Icon064.Touch();
		IconId.Icon065.Touch();
		IconId.Icon066.Touch();
		IconId.Icon067.Touch();
		IconId.Icon068.Touch();
		IconId.Icon069.Touch();
		IconId.Icon070.Touch();
		IconId.Icon071.Touch();
		IconId.Icon072.Touch();
		IconId.Icon073.Touch();
		IconId.Icon074.Touch();
		IconId.Icon075.Touch();
		IconId.Icon076.Touch();
		IconId.Icon077.Touch();
		IconId.Icon078.Touch();
		IconId.Icon079.Touch();
		IconId.Icon080.Touch();
		IconId.Icon081.Touch();
		IconId.Icon082.Touch();
		IconId.Icon083.Touch();
		IconId.Icon084.Touch();
		IconId.Icon085.Touch();
		IconId.Icon086.Touch();
		IconId.Icon087.Touch();
		IconId.Icon088.Touch();
		IconId.Icon089.Touch();
		IconId.Icon090.Touch();
		IconId.Icon091.Touch();
		IconId.Icon092.Touch();
		IconId.Icon093.Touch();
		IconId.Icon094.Touch();
		IconId.Icon095.Touch();
		IconId.Icon096.Touch();
		IconId.Icon097.Touch();
		IconId.Icon098.Touch();
		IconId.Icon099.Touch();
		IconId.Icon100.Touch();
		IconId.Icon101.Touch();
		IconId.Icon102.Touch();
		IconId.Icon103.Touch();
		IconId.Icon104.Touch();
		IconId.Icon105.Touch();
		IconId.Icon106.Touch();
		IconId.Icon107.Touch();
		IconId.Icon108.Touch();
		IconId.Icon109.Touch();
		IconId.Icon110.Touch();
		IconId.Icon111.Touch();
		IconId.Icon112.Touch();
		IconId.Icon113.Touch();
		IconId.Icon114.Touch();
		IconId.Icon115.Touch();
		IconId.Icon116.Touch();
		IconId.Icon117.Touch();
		IconId.Icon118.Touch();
		IconId.Icon119.Touch();
		IconId.Icon120.Touch();
		IconId.Icon121.Touch();
		IconId.Icon122.Touch();
		IconId.Icon123.Touch();
		IconId.Icon124.Touch();
		IconId.Icon125.Touch();
		IconId.Icon126.Touch();
		IconId.Icon127.Touch();
		IconId.Icon128.Touch();
		IconId.Icon129.Touch();
		IconId.Icon130.Touch();
		IconId.Icon131.Touch();
		IconId.Icon132.Touch();
		IconId.Icon133.Touch();
		IconId.Icon134.Touch();
		IconId.Icon135.Touch();
		IconId.Icon136.Touch();
		IconId.Icon137.Touch();
		IconId.Icon138.Touch();
		IconId.Icon139.Touch();
		IconId.Icon140.Touch();
		IconId.Icon141.Touch();
		IconId.Icon142.Touch();
		IconId.Icon143.Touch();
		IconId.Icon144.Touch();
		IconId.Icon145.Touch();
		IconId.Icon146.Touch();
		IconId.Icon147.Touch();
		IconId.Icon148.Touch();
		IconId.Icon149.Touch();
		IconId.Icon150.Touch();
		IconId.Icon151.Touch();
		IconId.Icon152.Touch();
		IconId.Icon153.Touch();
		IconId.Icon154.Touch();
		IconId.Icon155.Touch();
		IconId.Icon156.Touch();
		IconId.Icon157.Touch();
		IconId.Icon158.Touch();
		IconId.Icon159.Touch();
		IconId.Icon160.Touch();
		IconId.Icon161.Touch();
		IconId.Icon162.Touch();
		IconId.Icon163.Touch();
		IconId.Icon164.Touch();
		IconId.Icon165.Touch();
		IconId.Icon166.Touch();
		IconId.Icon167.Touch();
		IconId.Icon168.Touch();
		IconId.Icon169.Touch();
		IconId.Icon170.Touch();
		IconId.Icon171.Touch();
		IconId.Icon172.Touch();
		IconId.Icon173.Touch();
		
		Material.Schema.Touch();
		ModelNode.TypeInfo.Touch();
		ModelCollider.TypeInfo.Touch();
		
		// Format1 heads the list that WriteDiagnostics walks, so the model formats here and the
		// scene formats below are the same ones it reports.
		FormatBase.Format1.Touch();
		FormatBase.Format2.Touch();
		FormatBase.Format3.Touch();
		FormatBase.Format4.Touch();
		FormatBase.Format5.Touch();
		FormatBase.Format6.Touch();
		
		ModelFormatList.TypeInfo.Touch();
		ModelExporter.ModelFactory.Touch();
		GeometryBase.GeometryTypeHandle.Touch();
		OptimizedGeometry.Logger.Touch();
		
		GeometryCodec.Schema1.Touch();
		GeometryCodec.Schema2.Touch();
		ScanOperation.Factory.Touch();
		TextureSource.Schema.Touch();

		Dimension.Root.Touch();

		GraphicsObject.TypeInfo.Touch();
		GraphicsResource.Registry.Touch();
		Multisample.Registry.Touch();
		ResourceCache2.Log.Touch();
		ResourceLoader.Log.Touch();
		SceneDataFormat.Automatic.Touch();
		SceneDataFormat.Cdb.Touch();
		SceneDataFormat.Gml.Touch();
		SceneDataFormat.Tdb.Touch();
		AutomaticFormat.Logger.Touch();
		SceneImporter.TypeInfo.Touch();
		SceneExporter.TypeInfo.Touch();
		SceneConverter.TypeInfo.Touch();
		SceneValidator.TypeInfo.Touch();
		SceneIndex.TypeInfo.Touch();
		WidgetBase.RegisteredWidgets.Touch();
		WidgetBase.Logger.Touch();
		WidgetApplication.logger.Touch();
		WidgetGui.Log.Touch();
	}
	
	/// <summary>
	/// The diagnostics module and the terrain cache configuration are listed as the modules this
	/// package depends on.
	/// </summary>
	protected override void CollectDependencies(IMutableList<TinmanModule> a)
	{
		a.Add(DiagnosticsModule.Instance);
		a.Add(TerrainCacheConfig.Instance);
	}
	
	/// <summary>
	/// Writes one block per format family, with one line per format in the form 'suffix' : text.
	/// </summary>
	protected override void WriteDiagnostics(CodeWriter a)
	{
		a.Append("ModelFormat").Indent(1).NewLine(1);
		// Follows the Empty link from Format1 and stops at null, so a format only shows up here if
		// it is reachable from that chain.
		for(IStringLike x = FormatBase.Format1; x is not null; x = x.Empty) a.NewLine(1).Append("'").Append(x.Suffix).Append("' : ").Append(x.Text);
		a.Append(1).EndBlock().NewLine(1);
		
		a.Append("SceneDataFormat").Indent(1).NewLine(1);
		for(IStringLike x = SceneDataFormat.Automatic; x is not null; x = x.Empty) a.NewLine(1).Append("'").Append(x.Suffix).Append("' : ").Append(x.Text);
		a.Append(1).EndBlock();
		
		// The base output follows the format blocks, so it appears after them.
		base.WriteDiagnostics(a);
	}

	/// <summary>
	/// Fills the six mask tables from licence entries 154 to 159, one entry per table in order A to
	/// F.
	/// </summary>
	protected override void Start()
	{
		LevelAllocator.MaskTableA = LicenceDomain.Instance.UnlockInt32s(154);
		LevelAllocator.MaskTableB = LicenceDomain.Instance.UnlockInt32s(155);
		LevelAllocator.MaskTableC = LicenceDomain.Instance.UnlockInt32s(156);
		LevelAllocator.MaskTableD = LicenceDomain.Instance.UnlockInt32s(157);
		LevelAllocator.MaskTableE = LicenceDomain.Instance.UnlockInt32s(158);
		LevelAllocator.MaskTableF = LicenceDomain.Instance.UnlockInt32s(159);
	}

	/// <summary>
	/// Clears the palette and browser caches, resets the object count to zero, and drops the mask
	/// tables, so a later unlock has to fill them again.
	/// </summary>
	protected override void Shutdown()
	{
		Palette.ResetCaches();

		GraphicsObject.InstanceCount = 0;
		ConfigValueBrowser.ClearCache();

		LevelAllocator.MaskTableA = null;
		LevelAllocator.MaskTableB = null;
		LevelAllocator.MaskTableC = null;
		LevelAllocator.MaskTableD = null;
		LevelAllocator.MaskTableE = null;
		LevelAllocator.MaskTableF = null;
	}
}
