using Xunit;

public class GuiTests
{
    private sealed class HeldInputs : IDispatchVisitor
    {
        public bool MatchesRegister(KeyCode register) => register == KeyCode.Control;

        public bool MatchesSlot(SearchDirection slot) => slot == SearchDirection.Right;
    }

    [Fact]
    public void PressedFlagsCombineHeldModifiersAndButtons()
    {
        IDispatchVisitor inputs = new HeldInputs();
        Assert.Equal(CodeFlags.Control | CodeFlags.RightButton, inputs.GetPressedFlags());
        Assert.True(inputs.HasPressedFlag(CodeFlags.RightButton));
        Assert.False(inputs.HasPressedFlag(CodeFlags.Shift | CodeFlags.LeftButton));
    }

    [Fact]
    public void ControlCharactersAreControlAndOther()
    {
        Assert.True(CharCategories.Is('\n', CharClassFlags.Control));
        Assert.True(CharCategories.Is('\n', CharClassFlags.Other));
        Assert.False(CharCategories.Is('\u200B', CharClassFlags.Control));
        Assert.True(CharCategories.Is('\u0301', CharClassFlags.Mark));
        Assert.False(CharCategories.Is('a', CharClassFlags.All & ~CharClassFlags.Letter));
    }

    /// <summary>A font image: one record row (values as darkness), its glyph below, then the trailer bytes.</summary>
    private static ColorBuffer FontImage(int advance, int[] trailer)
    {
        ColorBuffer image = ColorBuffer.Create(16, 4);
        image.FillRect(0, 0, 16, 4, PackedColor.FromBytes(255, 255, 255));
        void Put(int x, int y, int v) => image.SetPixel(x, y, PackedColor.FromBytes(255 - v, 255 - v, 255 - v));
        int[] record = { 1, 1, advance, 0, 0, 0, 'A' };
        for (int i = 0; i < record.Length; i++)
            Put(i, 0, record[i]);
        Put(0, 1, 255);
        for (int i = 0; i < trailer.Length; i++)
            Put((1 + i) % 16, 2 + (1 + i) / 16, trailer[i] & 0xFF);
        return image;
    }

    private static readonly int[] Trailer = { 1, 1, 2, 10, 8, 2, 0, 0xFF, 0xFF, 0xFF, 0xFF, 3, 0, 'A', 0, 'A', 0, 0, 0, 3, 255 };

    [Fact]
    public void PixelFont_LoadsGlyphsMetricsAndKerning()
    {
        PixelFont font = PixelFont.Load(FontImage(2, Trailer));
        Assert.Equal(8, font.Ascent2);
        Assert.NotNull(font.GetGlyph('A'));
        Assert.Null(font.GetGlyph('B'));
        // Tracking -1 means no tracking: the advance is the kerning pair alone (then from the cache).
        Assert.Equal(3, font.GetAdvance('A', 'A'));
        Assert.Equal(3, font.GetAdvance('A', 'A'));
        Assert.Equal(0, font.GetAdvance('A', 'B'));
    }

    [Fact]
    public void PixelFont_RejectsInkWiderThanTheAdvanceAndABadTrailer()
    {
        Assert.Throws<ArchiveIoException>(() => PixelFont.Load(FontImage(0, Trailer)));
        int[] bad = (int[])Trailer.Clone();
        bad[2] = 3;
        // A bad trailer is caught inside Load and reported as impossible.
        Assert.Throws<BadStateException>(() => PixelFont.Load(FontImage(2, bad)));
    }

    [Fact]
    public void TreeItem_FindsByValueAndPath_AndRemovalDetaches()
    {
        TreeItem root = new TreeItem("root"), a = new TreeItem("a", null, 1), b = new TreeItem("b", null, 2), c = new TreeItem("c", null, 3);
        root.Children.Add(a);
        root.Children.Add(b);
        b.Children.Add(c);
        Assert.Same(c, root.FindByValue(3));
        Assert.Null(root.FindByValue(4));
        TreePath path = new TreePath(new TreePath(null, null, 1), null, 0);
        Assert.Same(c, root.FindByPath(path));
        Assert.Null(root.FindByPath(new TreePath(null, null, 2)));
        Assert.Equal(2, path.ToSegments().Length);
        b.Children.RemoveAt(0);
        Assert.Null(c.parent);
        Assert.Null(root.FindByValue(3));
    }

    [Fact]
    public void StyleKey_LooksUpVariantNameAndAncestors()
    {
        StyleKey<int> key = new StyleKey<int>("Test.Width", 7);
        Panel parent = new Panel(), child = new Panel();
        parent.AddChild(child);
        Assert.Equal(7, key.Get(child));
        key.SetFor(parent, 3, new StyleSelector("button"));
        Assert.Equal(3, key.GetFor(child, 0, new StyleSelector("button", "hover")));
        Assert.Equal(0, key.GetFor(child, 0, new StyleSelector("label")));
        key.Clear(parent, new StyleSelector("button"));
        Assert.Equal(0, key.GetFor(child, 0, new StyleSelector("button")));
    }

    [Fact]
    public void Panel_SizesItsGridFromTheChildrenInEachCell()
    {
        Panel grid = new Panel(), a = new Panel(), b = new Panel(), c = new Panel();
        StyleProperties.Instance.Set(a, new Size2(30, 10));
        StyleProperties.Instance.Set(b, new Size2(20, 15));
        StyleProperties.Instance.Set(c, new Size2(70, 5));
        grid.AddChild(a, Constraint.Create(0, 0));
        grid.AddChild(b, Constraint.Create(1, 0));
        // A span only adds what its cells still lack: 70 - (30 + 20) goes to the last cell.
        grid.AddChild(c, Constraint.Create(0, 1, 2, 1));
        Assert.Equal((70, 20), (grid.Position.X, grid.Position.Y));
    }

    [Fact]
    public void PixelFontBuilder_TrimsGlyphsAndLaysOutRecordsAndTrailerThatPixelFontLoads()
    {
        ColorBuffer glyph = ColorBuffer.Create(8, 8);
        glyph.FillRect(0, 0, 8, 8, PackedColor.FromBytes(255, 255, 255));
        glyph.FillRect(2, 1, 3, 5, PackedColor.FromBytes(0, 0, 0));
        PixelFontBuilder builder = new PixelFontBuilder();
        Assert.True(builder.TryAddGlyph('A', glyph));
        ColorBuffer blank = ColorBuffer.Create(8, 8);
        blank.FillRect(0, 0, 8, 8, PackedColor.FromBytes(255, 255, 255));
        Assert.False(builder.TryAddGlyph('B', blank));
        ColorBuffer image = builder.Build();
        // The record row holds the trimmed width, height, advance and the character; the glyph sits below it.
        Assert.Equal((3, 5, 3, 'A'), (PixelFontBuilder.GetPixelAlpha(image, 0, 0), PixelFontBuilder.GetPixelAlpha(image, 1, 0), PixelFontBuilder.GetPixelAlpha(image, 2, 0), (char)PixelFontBuilder.GetPixelAlpha(image, 6, 0)));
        Assert.Equal(255, PixelFontBuilder.GetPixelAlpha(image, 1, 3));
        // The trailer opens one pixel into the row after the glyphs.
        Assert.Equal((1, 1, 2), (PixelFontBuilder.GetPixelAlpha(image, 1, 6), PixelFontBuilder.GetPixelAlpha(image, 2, 6), PixelFontBuilder.GetPixelAlpha(image, 3, 6)));
        // PixelFont reads back what the builder wrote.
        Assert.Equal(3, PixelFont.Load(image).GetGlyph('A').Advance);
    }

    [Fact]
    public void EventSource_BuildsAPanelThatSignalsItsListenersOnRelease()
    {
        var signals = new System.Collections.Generic.List<FieldDescriptor>();
        Panel content = new Panel();
        EventSource source = EventSource.Create().Add(content).WithLabel("Options").WithPayload(7).Subscribe(signals.Add).Build();
        Assert.Equal("Options", source.Label);
        Assert.Same(source, content.Parent);
        // Released without having emitted: the listeners get one final signal 0 with the payload.
        source.Dispose();
        FieldDescriptor last = Assert.Single(signals);
        Assert.Equal((TransitionKind)0, last.Kind);
        Assert.Equal(7, last.Hint);
    }

    [Fact]
    public void Constraint_MergeTakesOnlyWhatTheBaseLeftUnset()
    {
        Constraint style = Constraint.Create(1, 2).WithMargin(3);
        Constraint overlay = Constraint.Create(5, 5).WithMargin(9).WithPadding(4).WithAlignment(TextFlags.Right);
        Constraint merged = style.Merge(overlay);
        Assert.Equal(Rect.Create(1, 2, 1, 1), merged.Bounds);
        Assert.Equal(3, merged.OuterMargin.Left);
        Assert.Equal(4, merged.InnerPadding.Top);
        Assert.Equal(TextFlags.Right, merged.Alignment);
        // Create fills alignment without marking it, so the overlay's alignment wins; a set one stays.
        Assert.Equal(TextFlags.Left, Constraint.Create(0, 0).WithAlignment(TextFlags.Left).Merge(overlay).Alignment);
    }

    [Fact]
    public void Palette_CachesByColoursReducedTo16Bits()
    {
        long text = PackedColor.FromBytes(200, 100, 50), near = PackedColor.FromBytes(201, 100, 50);
        long fore = PackedColor.FromBytes(10, 20, 30), back = PackedColor.FromBytes(240, 240, 240), high = PackedColor.FromBytes(0, 128, 255);
        Palette palette = Palette.Create(text, fore, back, high);
        Assert.Equal((text, fore), (palette.Text, palette.Foreground));
        // A colour that reduces to the same RGB565 value shares the cached palette, old colour included.
        Assert.Same(palette, Palette.Create(near, fore, back, high));
        Assert.NotSame(palette, Palette.Create(text, fore, back, PackedColor.FromBytes(255, 0, 0)));
    }

    [Fact]
    public void GuiComponent_DispatchHandlesClicksMatchingItsInputFilterExactly()
    {
        Panel panel = new Panel();
        panel.InputFilter = new KeyBinding(KeyCode.F1);
        Assert.True(panel.Dispatch(ShaderOperand.CreateRegister(KeyCode.F1, Size2.Zero, CodeFlags.None)));
        Assert.False(panel.Dispatch(ShaderOperand.CreateRegister(KeyCode.F1, Size2.Zero, CodeFlags.Control)));
        Assert.False(panel.Dispatch(ShaderOperand.CreateRegisterAlt(KeyCode.F1, Size2.Zero, CodeFlags.None)));
        Assert.Equal("Ctrl+Shift+F1", new KeyBinding(KeyCode.F1, CodeFlags.Control | CodeFlags.Shift).ToString());
    }

    [Fact]
    public void InputQueue_EntersWithRegionRelativeEventsAndReleasesHeldButtonsOnExit()
    {
        InputQueue queue = new InputQueue { Bounds = Rect.Create(10, 10, 20, 20) };
        queue.QueueFiltered(ShaderOperand.CreateSlotAlt(SearchDirection.Left, new Size2(15, 16), CodeFlags.None));
        queue.QueueFiltered(ShaderOperand.CreateSlotWide(SearchDirection.Left, new Size2(50, 50), CodeFlags.None));
        ProcessingStage[] expected = { ProcessingStage.Entered, ProcessingStage.Pressed, ProcessingStage.Released, ProcessingStage.PointerLeave, ProcessingStage.None };
        foreach (ProcessingStage stage in expected)
        {
            ShaderOperand e = queue.Dequeue();
            Assert.Equal(stage, e.Stage);
            if (stage != ProcessingStage.None)
                Assert.Equal(new Size2(5, 6), e.Position);
        }
    }

    [Fact]
    public void InputQueue_QueuesTypedTextOnceInRegionCoordinates()
    {
        InputQueue queue = new InputQueue { Bounds = Rect.Create(10, 10, 20, 20) };
        queue.QueueFiltered(ShaderOperand.CreateSymbol('a', new Size2(15, 16)));
        Assert.Equal(ProcessingStage.Entered, queue.Dequeue().Stage);
        Assert.Equal(new Size2(5, 6), queue.Dequeue().Position);
        Assert.Equal(ProcessingStage.None, queue.Dequeue().Stage);
    }

    [Fact]
    public void FileSystemDataModel_ListsDirectoriesFirstAndExpandsOnlyDirectories()
    {
        System.IO.DirectoryInfo dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.Combine(dir.FullName, "sub"));
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir.FullName, "sub", "x.txt"), "x");
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir.FullName, "b.txt"), "b");
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir.FullName, "a.dat"), "a");
            FileSystemDataModel model = new FileSystemDataModel(FilePath.Parse(dir.FullName), "*.txt");
            Assert.Equal(new[] { "sub", "b.txt" }, new[] { model.ItemAt(0).Name, model.ItemAt(1).Name });
            Assert.Equal(1, ((FileSystemDataModel)model.GetChildAt(0)).Count8);
            Assert.Null(model.GetChildAt(1));
            // The size column shows the length of a file and stays empty for a folder.
            FileSystemDataView view = new FileSystemDataView();
            LabelView size = (LabelView)view.GetMap(2);
            view.Fill(model, 1, 2, size);
            Assert.Equal("1 B", size.Text);
            view.Fill(model, 0, 2, size);
            Assert.Equal("", size.Text);
            Assert.Equal(0, new FileSystemDataModel(FilePath.Parse(System.IO.Path.Combine(dir.FullName, "none"))).Count8);
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void WidgetSettings_SaveToSettingsJsonAndLoadOnlyAnExistingFile()
    {
        System.IO.DirectoryInfo dir = System.IO.Directory.CreateTempSubdirectory();
        try
        {
            SplashScreen widget = new SplashScreen();
            widget.SettingsPath = FilePath.Parse(dir.FullName);
            Assert.True(widget.Matches());
            Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dir.FullName, "Settings.json")));
            Assert.True(widget.Contains());
            Assert.False(widget.Contains("Other.json"));
        }
        finally
        {
            dir.Delete(true);
        }
    }

    [Fact]
    public void Viewport_SlicesInsetTheParentAndSumWithoutNesting()
    {
        ISliceSource inset = ViewportBase.Default.Slice(10, 5, 20, 15);
        Rect area = inset.GetBounds(100, 50);
        Assert.Equal((10, 5, 70, 30), (area.Left, area.Top, area.Width, area.Height));
        Assert.Same(ViewportBase.Default, inset.Slice(-10, -5, -20, -15));
        Assert.Same(ViewportBase.Default, ViewportBase.Default.Slice(0, 0, 0, 0));
    }

    [Fact]
    public void TreeView_MovesItsCursorByKeyAndResolvesPathsFromIndexLists()
    {
        TreeItem root = new TreeItem("root"), a = new TreeItem("a", null, 1), b = new TreeItem("b", null, 2);
        root.Children.Add(a);
        root.Children.Add(b);
        b.Children.Add(new TreeItem("c", null, 3));
        TreeView view = new TreeView(new TreeItemAdapter(root), new TreeCellFactory());
        Assert.True(view.EnsureCursor());
        Assert.False(view.EnsureCursor());
        Assert.True(view.Dispatch(ShaderOperand.CreateRegisterAlt(KeyCode.Down, Size2.Zero, CodeFlags.None)));
        Assert.Equal(1, view.Cursor2.Index);
        ArrayBuilder indices = new ArrayBuilder();
        indices.AddItem().SetValue(1);
        indices.AddItem().SetValue(0);
        TreePath path = TreePath.Resolve(indices, view.Root);
        Assert.Equal((0, 1), (path.Index, path.Parent.Index));
        Assert.True(path.Equals(TreePath.Resolve(path.ToIndexList(), view.Root)));
        indices.AddItem().SetValue(0);
        Assert.Null(TreePath.Resolve(indices, view.Root));
    }

    [Fact]
    public void InputField_TypingReplacesTheSelectionAndEscapeFirstClearsIt()
    {
        InputField field = new InputField();
        field.Text = "hello";
        field.MoveCaretTo(1);
        field.MoveCaretTo(3, true);
        Assert.Equal("el", field.SelectedText);
        Assert.True(field.Dispatch(ShaderOperand.CreateSymbol('X', Size2.Zero)));
        Assert.Equal(("hXlo", 2), (field.Text, field.CaretPosition));
        field.MoveCaretTo(0, true);
        Assert.Equal("hX", field.SelectedText);
        Assert.True(field.Dispatch(ShaderOperand.CreateRegister(KeyCode.Escape, Size2.Zero, CodeFlags.None)));
        Assert.Equal("", field.SelectedText);
    }

    [Fact]
    public void InputField_PastedTextEndsTheSelectionWithTheCaretAfterIt()
    {
        InputField field = new InputField();
        field.Text = "hello";
        field.MoveCaretTo(1);
        field.MoveCaretTo(3, true);
        field.SelectedText = "AB";
        Assert.Equal(("hABlo", 3, ""), (field.Text, field.CaretPosition, field.SelectedText));
    }

    [Fact]
    public void Palette_DrawTextInksOnlyTheDarkPixelsOfTheGlyph()
    {
        // Record width 2: a 2 by 1 glyph, column 0 black ink, column 1 the image's opaque white.
        ColorBuffer image = FontImage(2, Trailer);
        image.SetPixel(0, 0, PackedColor.FromBytes(253, 253, 253));
        var context = new RenderContext((IResourceSet)null) { WidgetCanvas = ColorBuffer.Create(4, 12) };
        long ink = PackedColor.FromBytes(200, 0, 0);
        Palette.DrawText(context, new FontHandle(PixelFont.Load(image), image), "A", 0, 0, ink, ink);
        Assert.Equal(ink, context.WidgetCanvas.GetPixel(0, 0));
        Assert.NotEqual(ink, context.WidgetCanvas.GetPixel(1, 0));
    }

    private sealed class Probe : LayoutBox
    {
        private readonly int baseline, advance;
        public int DrawnAtY;
        public Probe(int baseline, int advance) { this.baseline = baseline; this.advance = advance; }
        public override int Baseline => baseline;
        public override int Advance => advance;
        public override int Height => 2;
        public override Margin Bounds => Margin.Empty;
        protected override void Render(RenderContext context) => DrawnAtY = context.Origin.Y;
    }

    [Fact]
    public void AlignedSequence_LinesUpBaselinesWithTheHighestTopAtZero()
    {
        Probe tall = new Probe(3, 5), low = new Probe(1, 2);
        var line = new AlignedSequence(0);
        line.Add(tall);
        line.Add(low);
        line.Paint(new RenderContext((IResourceSet)null), Size2.Zero);
        Assert.Equal((0, 2, 3), (tall.DrawnAtY, low.DrawnAtY, line.Baseline));
    }

    private sealed class ShownDocument : Panel, DocumentView { }

    private sealed class MadeBy : IComparableKey, IPageKeyConverter
    {
        private readonly System.Func<IGridCell> create;
        public MadeBy(System.Func<IGridCell> create) => this.create = create;
        public IGridCell Create(RenderContext context) => create();
        public bool Equals(IComparableKey other) => ReferenceEquals(this, other);
        public IComparableKey Convert(DocumentView view, ImageNode node) => this;
    }

    [Fact]
    public void PageLayoutCache_ReleasesAPageFetchedTwiceForOneNode()
    {
        var view = new ShownDocument();
        ColorBuffer image = FontImage(2, Trailer);
        StyleProperties.Font.Set(view, new MadeBy(() => new FontHandle(PixelFont.Load(image), image)));
        var pages = new MadeBy(() => new Drawable(ColorBuffer.Create(1, 1), null, 0, Rect.FromSize(0, 0, 1, 1), new Size2(1, 1), Size2.Zero, LineFlags.None));
        GpuResourceCache cache = ((StandInDevice)new StandInGraphics(8, 8, Multisample.Off).GetGraphicsContext()).Cache;
        var layout = new PageLayoutCache(view, cache, pages);
        var node = new DitherOperation(1, 2, 2);
        Drawable page = layout.GetPage(node);
        Assert.Same(page, layout.GetPage(node));
        layout.Dispose();
        Assert.Equal(DisposeState.Disposed, page.State);
    }

    [Fact]
    public void Panel_MeasuresAgainAfterAChildIsAddedOrRemoved()
    {
        Panel grid = new Panel(), a = new Panel(), b = new Panel();
        StyleProperties.Instance.Set(a, new Size2(30, 10));
        StyleProperties.Instance.Set(b, new Size2(6, 50));
        grid.AddChild(a, Constraint.Create(0, 0));
        Assert.Equal((30, 10), (grid.Position.X, grid.Position.Y));
        grid.AddChild(b, Constraint.Create(1, 0));
        Assert.Equal((36, 50), (grid.Position.X, grid.Position.Y));
        grid.RemoveChild(b);
        Assert.Equal((30, 10), (grid.Position.X, grid.Position.Y));
    }

    [Fact]
    public void Panel_AChildMovedToAnotherPanelStaysUndisposed()
    {
        Panel first = new Panel(), second = new Panel(), child = new Panel();
        first.AddChild(child);
        second.AddChild(child);
        Assert.Equal((0, 1), (first.Children2.Length, second.Children2.Length));
        Assert.Equal(DisposeState.Active, child.State);
    }

    [Fact]
    public void Panel_StyleCarriesTheOutline()
    {
        Panel panel = new Panel();
        panel.Outline = BindMode.Vertical;
        Assert.Equal((BindMode.Vertical, BindMode.None), (panel.Style.Outline, panel.Style.Border));
        Panel copy = new Panel();
        copy.Style = panel.Style;
        Assert.Equal(BindMode.Vertical, copy.Outline);
    }

    [Fact]
    public void StyleSelector_ANamelessSelectorHashesAsAny()
    {
        StyleSelector any = StyleSelector.Any.WithVariant("");
        Assert.True(any.Equals(StyleSelector.Any));
        Assert.Equal(StyleSelector.Any.GetHashCode(), any.GetHashCode());
        var styles = new System.Collections.Generic.Dictionary<StyleSelector, int> { [StyleSelector.Any] = 1 };
        Assert.True(styles.ContainsKey(any));
    }

    [Fact]
    public void WindowInfo_HasTheSizeOfTheNativeWindowInfo()
    {
        // WINDOWINFO: cbSize, two RECTs, five DWORD/UINT fields, then two 16-bit fields.
        Assert.Equal(60, System.Runtime.InteropServices.Marshal.SizeOf<NativeMethods.WindowInfo>());
    }

    [Fact]
    public void ChoiceBox_SelectsAnIndexClampedToItsChoices()
    {
        ChoiceBox box = new ChoiceBox("Low", "Medium", "High") { SelectedIndex = 1 };
        Assert.Equal(1, box.SelectedIndex);
        box.SelectedIndex = 7;
        Assert.Equal(2, box.SelectedIndex);
    }

    [Fact]
    public void CheckBox_AsAToggleFlipsOnEachClick()
    {
        CheckBox box = new CheckBox("Grid") { IsToggle = true };
        ShaderOperand click = ShaderOperand.CreateSlot(SearchDirection.Primary, Size2.Zero, CodeFlags.None);
        Assert.True(box.Dispatch(click));
        Assert.True(box.IsChecked);
        box.Dispatch(click);
        Assert.False(box.IsChecked);
    }

    /// <summary>Widgets that draw text or icons stop at the pixel font and icon images, which are not in the sources; the checkbox box needs neither.</summary>
    [Fact]
    public void CheckboxPainter_DrawsItsBoxOntoTheCanvasOfTheDeviceStandIn()
    {
        StandInDevice device = (StandInDevice)new StandInGraphics(40, 30, Multisample.Off).GetGraphicsContext();
        RenderContext context = device.Context;
        Palette palette = Palette.Create(PackedColor.FromBytes(0, 0, 0), PackedColor.FromBytes(200, 200, 200), PackedColor.FromBytes(40, 40, 40), PackedColor.FromBytes(0, 120, 255));
        context.Translate(2, 2);
        new CheckboxPainter(palette, 24, 16).DrawBox(context, 0, 0, false);
        Assert.Same(device.Screen, context.WidgetCanvas);
        // The box is inset 4: it spans 6..21 across and 6..13 down.
        Assert.NotEqual(0L, device.Screen.GetPixel(12, 10));
        Assert.Equal(0L, device.Screen.GetPixel(5, 10));
        Assert.Equal(0L, device.Screen.GetPixel(12, 15));
        Assert.Equal(device.Screen.GetPixel(12, 10), device.ReadColors().GetPixel(12, 10));
    }

    private sealed class WideView : ICounterSet
    {
        public int Current { get; set; }
        public int Maximum { get; set; }
        public int Width => 100;
        public int Height => 30;
        public int ViewWidth => 100;
        public int ViewHeight => 30;
        public int ContentWidth => 1000;
        public int ContentHeight => 30;
        public int ScrollStep => 10;
        public void Open() { }
    }

    [Fact]
    public void ScrollBar_HorizontalTrackClickPagesByTheViewWidthLessAStep()
    {
        WideView view = new WideView();
        Panel panel = new Panel();
        ScrollBar bar = new ScrollBar(view, BindMode.Horizontal);
        panel.AddChild(bar);
        bar.SetAnchor(0, 200, 200);
        bar.SetBoundsAndPosition(0, 20, 20);
        // The track spans 22..177 and the thumb sits at its start: a click at 150 pages right by 100 - 10.
        Assert.True(bar.Dispatch(ShaderOperand.CreateSlotAlt(SearchDirection.Click, new Size2(150, 10), CodeFlags.None)));
        Assert.Equal(90, view.Current);
        Assert.Equal(0, view.Maximum);
    }
}
