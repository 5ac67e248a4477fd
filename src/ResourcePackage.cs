/// <summary>
/// Defines the single module object that the framework drives through its overrides. The
/// constructor loads three bundled resources, InitializeModules reads a long list of static members
/// from graphics, terrain, icon, model, scene and widget types, and CollectDependencies names two
/// other modules. Start fills six static mask tables on LevelAllocator, and Shutdown sets those
/// same six fields back to null and resets palette caches, the GraphicsObject instance counter and
/// the config browser cache. WriteDiagnostics prints the chains of model formats and scene data
/// formats ahead of the base class output.
/// </summary>
[ApiId("7F62BAD7-7F02-4BAE-AF21-2319B2FE3F53")]
internal sealed class ResourcePackage : TinmanModule
{
	/// <summary>
	/// Returns the version object held by EngineInfo.Instance instead of one of its own, so this
	/// module always reports whatever that object holds.
	/// </summary>
	public override ModuleVersion ModuleInfo => EngineInfo.Instance;

	/// <summary>
	/// Private, so Instance is the only object of this type; it runs while the static field below
	/// is initialized, handing the base its own id string and loading the three resources in the
	/// order shown.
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
	/// Counts each call in activeCount, then reads static members of many types and calls Touch on
	/// each. By C# rules, reading a static member makes the runtime finish that type's static
	/// initialization first, so every type named here has been initialized by the time this method
	/// returns; a type left out of the list is not reached by this method.
	/// </summary>
	public override void InitializeModules()
	{
		activeCount++;
		EngineApi.Log.Touch();
		GlApiBinding.Api.Touch();
		GraphicsApiLibrary.Api.Touch();
		OpenGlesApi.Api.Touch();
		PlatformApi.Api.Touch();
		NativeApi.Api.Touch();
		
		// All sixteen profiler sections, Section01 to Section16, are separate static members, so
		// each needs its own line.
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
		CameraPathPlayer.Format.Touch();
		TerrainNode.TypeInfo.Touch();
		TerrainMesh.TypeInfo.Touch();
		TerrainLayer2.TypeInfo.Touch();
		TerrainView.Log.Touch();
		
		// All twenty-three TerrainView options, Option01 to Option23, are touched one by one.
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
		DefaultRasterizer.Log.Touch();
		GuiComponent.ComponentKey.Touch();
		ItemListAdapter.TypeInfo.Touch();
		FileSystemDataModel.klog.Touch();
		FileSystemDataView.klog.Touch();
		
		// Every icon id gets its own line; a new IconId member is only covered here if a line for
		// it is added.
		IconId.Alert.Touch();
		IconId.Arrow1E.Touch();
		IconId.Arrow1N.Touch();
		IconId.Arrow1Ne.Touch();
		IconId.Arrow1Nw.Touch();
		IconId.Arrow1S.Touch();
		IconId.Arrow1Se.Touch();
		IconId.Arrow1Sw.Touch();
		IconId.Arrow1W.Touch();
		IconId.Arrow2EW.Touch();
		IconId.Arrow2NeSw.Touch();
		IconId.Arrow2NS.Touch();
		IconId.Arrow2SeNw.Touch();
		IconId.Arrow4.Touch();
		IconId.Arrow4Diag.Touch();
		IconId.ArrowRefresh1E.Touch();
		IconId.ArrowRefresh1N.Touch();
		IconId.ArrowRefresh1S.Touch();
		IconId.ArrowRefresh1W.Touch();
		IconId.ArrowReturn1E.Touch();
		IconId.ArrowReturn1N.Touch();
		IconId.ArrowReturn1S.Touch();
		IconId.ArrowReturn1W.Touch();
		IconId.ArrowReturnThick1E.Touch();
		IconId.ArrowReturnThick1N.Touch();
		IconId.ArrowReturnThick1S.Touch();
		IconId.ArrowReturnThick1W.Touch();
		IconId.ArrowStop1E.Touch();
		IconId.ArrowStop1N.Touch();
		IconId.ArrowStop1S.Touch();
		IconId.ArrowStop1W.Touch();
		IconId.ArrowThick1E.Touch();
		IconId.ArrowThick1N.Touch();
		IconId.ArrowThick1Ne.Touch();
		IconId.ArrowThick1Nw.Touch();
		IconId.ArrowThick1S.Touch();
		IconId.ArrowThick1Se.Touch();
		IconId.ArrowThick1Sw.Touch();
		IconId.ArrowThick1W.Touch();
		IconId.ArrowThick2EW.Touch();
		IconId.ArrowThick2NeSw.Touch();
		IconId.ArrowThick2NS.Touch();
		IconId.ArrowThick2SeNw.Touch();
		IconId.ArrowThickStop1E.Touch();
		IconId.ArrowThickStop1N.Touch();
		IconId.ArrowThickStop1S.Touch();
		IconId.ArrowThickStop1W.Touch();
		IconId.Battery0.Touch();
		IconId.Battery1.Touch();
		IconId.Battery2.Touch();
		IconId.Battery3.Touch();
		IconId.Bookmark.Touch();
		IconId.Bullet.Touch();
		IconId.Calculator.Touch();
		IconId.Calendar.Touch();
		IconId.Cancel.Touch();
		IconId.Caret1E.Touch();
		IconId.Caret1N.Touch();
		IconId.Caret1Ne.Touch();
		IconId.Caret1Nw.Touch();
		IconId.Caret1S.Touch();
		IconId.Caret1Se.Touch();
		IconId.Caret1Sw.Touch();
		IconId.Caret1W.Touch();
		IconId.Caret2EW.Touch();
		IconId.Caret2NS.Touch();
		IconId.Cart.Touch();
		IconId.Check.Touch();
		IconId.CircleArrowE.Touch();
		IconId.CircleArrowN.Touch();
		IconId.CircleArrowS.Touch();
		IconId.CircleArrowW.Touch();
		IconId.CircleCheck.Touch();
		IconId.CircleClose.Touch();
		IconId.CircleMinus.Touch();
		IconId.CirclePlus.Touch();
		IconId.CircleSmallClose.Touch();
		IconId.CircleSmallMinus.Touch();
		IconId.CircleSmallPlus.Touch();
		IconId.CircleTriangleE.Touch();
		IconId.CircleTriangleN.Touch();
		IconId.CircleTriangleS.Touch();
		IconId.CircleTriangleW.Touch();
		IconId.CircleZoomIn.Touch();
		IconId.CircleZoomOut.Touch();
		IconId.Clipboard.Touch();
		IconId.Clock.Touch();
		IconId.Close.Touch();
		IconId.CloseThick.Touch();
		IconId.Comment.Touch();
		IconId.Contact.Touch();
		IconId.Copy.Touch();
		IconId.Disk.Touch();
		IconId.Document.Touch();
		IconId.DocumentB.Touch();
		IconId.Eject.Touch();
		IconId.ExtLink.Touch();
		IconId.Flag.Touch();
		IconId.FolderCollapsed.Touch();
		IconId.FolderOpen.Touch();
		IconId.Gear.Touch();
		IconId.GripDiagonalSe.Touch();
		IconId.GripDottedHorizontal.Touch();
		IconId.GripDottedVertical.Touch();
		IconId.GripSmallDiagonalSe.Touch();
		IconId.GripSolidHorizontal.Touch();
		IconId.GripSolidVertical.Touch();
		IconId.Heart.Touch();
		IconId.Help.Touch();
		IconId.Home.Touch();
		IconId.Image.Touch();
		IconId.Info.Touch();
		IconId.Key.Touch();
		IconId.LightBulb.Touch();
		IconId.Link.Touch();
		IconId.Locked.Touch();
		IconId.MailClosed.Touch();
		IconId.MailOpen.Touch();
		IconId.Minus.Touch();
		IconId.MinusThick.Touch();
		IconId.NewWin.Touch();
		IconId.Note.Touch();
		IconId.Notice.Touch();
		IconId.Pause.Touch();
		IconId.Pencil.Touch();
		IconId.Person.Touch();
		IconId.PinS.Touch();
		IconId.PinW.Touch();
		IconId.Play.Touch();
		IconId.Plus.Touch();
		IconId.PlusThick.Touch();
		IconId.Power.Touch();
		IconId.Print.Touch();
		IconId.RadioOff.Touch();
		IconId.RadioOn.Touch();
		IconId.Refresh.Touch();
		IconId.Scissors.Touch();
		IconId.Script.Touch();
		IconId.Search.Touch();
		IconId.SeekEnd.Touch();
		IconId.SeekNext.Touch();
		IconId.SeekPrev.Touch();
		IconId.SeekStart.Touch();
		IconId.Shuffle.Touch();
		IconId.Signal.Touch();
		IconId.SignalDiag.Touch();
		IconId.SquareSmallClose.Touch();
		IconId.SquareSmallMinus.Touch();
		IconId.SquareSmallPlus.Touch();
		IconId.Star.Touch();
		IconId.Stop.Touch();
		IconId.Suitcase.Touch();
		IconId.Tag.Touch();
		IconId.TransferEW.Touch();
		IconId.TransferThickEW.Touch();
		IconId.Trash.Touch();
		IconId.Triangle1E.Touch();
		IconId.Triangle1N.Touch();
		IconId.Triangle1Ne.Touch();
		IconId.Triangle1Nw.Touch();
		IconId.Triangle1S.Touch();
		IconId.Triangle1Se.Touch();
		IconId.Triangle1Sw.Touch();
		IconId.Triangle1W.Touch();
		IconId.Triangle2EW.Touch();
		IconId.Triangle2NS.Touch();
		IconId.Unlocked.Touch();
		IconId.Video.Touch();
		IconId.VolumeOff.Touch();
		IconId.VolumeOn.Touch();
		IconId.Wrench.Touch();
		IconId.ZoomIn.Touch();
		IconId.ZoomOut.Touch();
		
		Material.Schema.Touch();
		ModelNode.TypeInfo.Touch();
		ModelCollider.TypeInfo.Touch();
		
		// The six model formats Format1 to Format6; Format1 is also where WriteDiagnostics starts
		// its walk through the model formats.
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
		GpuResourceCache.Log.Touch();
		ResourceLoader.Log.Touch();
		// The four scene data formats; Automatic is also the head of the chain that
		// WriteDiagnostics walks for scene formats.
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
	/// Adds the two modules this one depends on, DiagnosticsModule first and then
	/// TerrainCacheConfig, in that order.
	/// </summary>
	protected override void CollectDependencies(IMutableList<TinmanModule> dependencies)
	{
		dependencies.Add(DiagnosticsModule.Instance);
		dependencies.Add(TerrainCacheConfig.Instance);
	}
	
	/// <summary>
	/// Writes one indented block per format family, model formats first and scene data formats
	/// second, and then appends the base class diagnostics.
	/// </summary>
	protected override void WriteDiagnostics(CodeWriter writer)
	{
		writer.Append("ModelFormat").Indent(1).NewLine(1);
		// Follows a chain of formats: it starts at Format1 and moves to each format's Empty until
		// that is null, writing one line per format as quoted suffix, colon and text. For example,
		// a format with Suffix abc and Text Example prints 'abc' : Example.
		for(IStringLike format = FormatBase.Format1; format is not null; format = format.Empty) writer.NewLine(1).Append("'").Append(format.Suffix).Append("' : ").Append(format.Text);
		// Closes the block opened by Indent(1) and ends the line before the next heading is
		// written.
		writer.Append(1).EndBlock().NewLine(1);
		
		writer.Append("SceneDataFormat").Indent(1).NewLine(1);
		for(IStringLike format = SceneDataFormat.Automatic; format is not null; format = format.Empty) writer.NewLine(1).Append("'").Append(format.Suffix).Append("' : ").Append(format.Text);
		// No NewLine follows this EndBlock, so the base output begins directly after it.
		writer.Append(1).EndBlock();
		
		base.WriteDiagnostics(writer);
	}

	/// <summary>
	/// Each of the six LevelAllocator mask tables is filled from LicenceDomain.Instance using its
	/// own index, 154 through 159 in order; Shutdown sets the same six fields back to null.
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
	/// Undoes start-up state: palette caches are reset, the GraphicsObject instance counter goes
	/// back to zero and the config browser cache is cleared, before the mask tables are dropped.
	/// </summary>
	protected override void Shutdown()
	{
		Palette.ResetCaches();

		GraphicsObject.InstanceCount = 0;
		ConfigValueBrowser.ClearCache();

		// Drops the tables that Start filled; any code that reads them after this point gets null
		// until Start runs again.
		LevelAllocator.MaskTableA = null;
		LevelAllocator.MaskTableB = null;
		LevelAllocator.MaskTableC = null;
		LevelAllocator.MaskTableD = null;
		LevelAllocator.MaskTableE = null;
		LevelAllocator.MaskTableF = null;
	}
}
