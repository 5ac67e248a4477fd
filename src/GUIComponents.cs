
#region PageLayoutCache

/// <summary>
/// Holds the font, colours and rendered pages that a document view needs to
/// lay out its content.
/// </summary>
internal sealed class PageLayoutCache : DisposableBase
{
	internal IDictionaryBase<string, LayoutEntry> TextLayouts;
	internal GpuResourceCache ResourceLoader;
	private IPageKeyConverter m_converter;
	internal Palette Colors;
	private DocumentView m_view;
	[Borrowed]
	internal FontHandle FontMetrics;
	[Borrowed]
	private IDictionaryBase<ImageNode, Drawable> m_pages;
	internal readonly Size2 CellSize;
	internal readonly int LineHeight;
	internal readonly int SpaceWidth;

	internal PageLayoutCache(DocumentView view, GpuResourceCache loader, IPageKeyConverter converter) : base(false)
	{
		m_view = view;
		ResourceLoader = loader;
		m_converter = converter;
		m_pages = new CountSet<ImageNode, Drawable>(12);
		TextLayouts = new ConfigHashMap<string, LayoutEntry>(StringUtil.GetHash, StringUtil.AreEqual, 12);
		Colors = Palette.ForWidget((GuiComponent)view);
		FontMetrics = ResourceCacheExtensions.GetOrFallback(loader, StyleProperties.Font.Get((GuiComponent)view));
		SpaceWidth = TextMeasure.CharWidth((ICharClassifier)FontMetrics, ' ');
		// The font's line height plus a fixed 2 becomes the row height used by this cache.
		LineHeight = TextMeasure.LineHeight(FontMetrics) + 2;
		int cxMax = TextMeasure.MaxCharWidth((ICharClassifier)FontMetrics);
		// The cell is one wider than the wider of the widest glyph and the space. With
		// MaxCharWidth 9 and space 4 this gives 10, and the second component is 10 - 9 = 1. With a
		// space of 12 it gives 13 and 4.
		int cxCell = MathUtil.Max(cxMax, SpaceWidth) + 1;
		CellSize = new Size2(cxCell, MathUtil.Max(0, cxCell - cxMax));
	}

	/// <summary>
	/// Returns null when no converter was supplied. Otherwise the converter turns the view and node
	/// into a key, and whatever the loader acquires for that key is coerced to a Drawable.
	/// </summary>
	public Drawable GetPage(ImageNode node)
	{
		if (m_converter == null)
		{
			return null;
		}
		IComparableKey key = m_converter.Convert(m_view, node);
		// The page is recorded against its node, replacing and disposing of any earlier entry for
		// the same node, so that ReleaseResources can dispose of every page still held.
		Drawable page = DisposableHelper<Drawable>.Coerce((Disposable)ResourceLoader.Acquire(key));
		DisposableHelper<Drawable>.DisposeOne(m_pages.SetValue(node, page));
		return page;
	}

	/// <summary>
	/// Disposes of the font and every page still held, then drops all references before the base
	/// release. On a repeated call the null checks skip both disposals.
	/// </summary>
	protected override void ReleaseResources()
	{
		if (FontMetrics != null)
		{
			FontMetrics.Dispose();
			FontMetrics = null;
		}
		if (m_pages != null)
		{
			DictionaryDisposer<ImageNode, Drawable>.DisposeValues(m_pages);
			m_pages = null;
		}
		m_view = null;
		TextLayouts = null;
		ResourceLoader = null;
		m_converter = null;
		Colors = null;
		base.ReleaseResources();
	}
}

#endregion

#region Box sequences

/// <summary>
/// Lays items out in list order at offsets (0, pos), where pos grows by each item's Advance plus
/// the gap before the next item.
/// </summary>
internal sealed class HorizontalSequence : BoxSequence
{
	[Constructor]
	public HorizontalSequence()
	{
	}

	/// <summary>
	/// Only the last item's bottom margin is passed outward, so the space after the sequence is set
	/// by its final item. An empty sequence reports no margin.
	/// </summary>
	public override Margin Bounds
	{
		get
		{
			int cItems;
			if ((cItems = Items.Length) == 0)
			{
				return Margin.Empty;
			}
			return new Margin(0, 0, Items.GetAt(cItems - 1).Bounds.Bottom, 0);
		}
	}

	protected override Edge ArrangeItems(Size2[] offsets)
	{
		IReadOnlyList<LayoutBox> items = Items;
		if (items.Length == 0)
		{
			return Edge.Empty;
		}
		int pos = 0;
		int width = 0;
		int gap = 0;
		for (int i = 0; i < items.Length; i++)
		{
			LayoutBox item = items.GetAt(i);
			// The first item gets no leading gap.
			if (i > 0)
			{
				// Neighbouring margins collapse to the larger one rather than adding up. An
				// advance of 10 and a bottom margin of 4, followed by a top margin of 6, put the
				// second item at 10 + 6 = 16.
				pos += MathUtil.Max(gap, item.Bounds.Top);
			}
			offsets[i] = new Size2(0, pos);
			width = MathUtil.Max(width, item.Height);
			pos += item.Advance;
			gap = item.Bounds.Bottom;
		}
		// The extent is the largest item Height crossways and the summed advances and gaps
		// lengthways. The first item's baseline becomes the sequence's baseline.
		return new Edge(width, pos, items.GetAt(0).Baseline);
	}

	protected override BoxSequence CreateSibling(bool keepMargin)
	{
		// keepMargin is ignored because this sequence has no margin of its own.
		return new HorizontalSequence();
	}
}

/// <summary>
/// Places items one after another along the first offset coordinate and shifts each one so that all
/// baselines line up. The bottom margin is fixed at construction.
/// </summary>
internal sealed class AlignedSequence : BoxSequence
{
	private readonly int m_bottomMargin;

	internal AlignedSequence(int bottomMargin)
	{
		m_bottomMargin = bottomMargin;
	}

	public override Margin Bounds
	{
		get { return new Margin(0, 0, m_bottomMargin, 0); }
	}

	protected override Edge ArrangeItems(Size2[] offsets)
	{
		IReadOnlyList<LayoutBox> items = Items;
		if (items.Length == 0)
		{
			return Edge.Empty;
		}
		int pos = 0;
		int top = 0;
		int bottom = 0;
		int gap = 0;
		for (int i = 0; i < items.Length; i++)
		{
			LayoutBox item = items.GetAt(i);
			if (i > 0)
			{
				// The gap is the larger of the previous item's Right margin and this item's Left
				// margin.
				pos += MathUtil.Max(gap, item.Bounds.Left);
			}
			// Each item first sits with its baseline at 0, so top and bottom track how far items
			// reach above and below that line.
			offsets[i] = new Size2(pos, -item.Baseline);
			pos += item.Height;
			gap = item.Bounds.Right;
			top = MathUtil.Min(top, -item.Baseline);
			bottom = MathUtil.Max(bottom, item.Advance - item.Baseline);
		}
		// Shifts every offset down by the highest reach. For baselines 8 and 5, top is -8, so the
		// items land at 0 and 3.
		for (int i = 0; i < offsets.Length; i++)
		{
			offsets[i] = offsets[i].Offset(0, -top);
		}
		// Continuing that example with advances 12 and 10, bottom is max(4, 5) = 5. The height is
		// 5 + 8 + 1 = 14 and the shared baseline is 8.
		return new Edge(pos, bottom - top + 1, -top);
	}

	protected override BoxSequence CreateSibling(bool keepMargin)
	{
		// The sibling inherits the bottom margin only when keepMargin is true, and otherwise gets
		// 0.
		return new AlignedSequence(keepMargin ? m_bottomMargin : 0);
	}
}

#endregion

#region Layout boxes

/// <summary>
/// A box of fixed Height and Advance that fills itself with one colour. Its only margin is the
/// bottom one.
/// </summary>
internal sealed class FillBox : LayoutBox
{
	private readonly long m_color;
	private readonly int m_advance;
	private readonly int m_bottom;
	private readonly int m_height;

	internal FillBox(int height, int advance, int bottom, long color)
	{
		m_height = height;
		m_advance = advance;
		m_bottom = bottom;
		m_color = color;
	}

	public override int Advance
	{
		get { return m_advance; }
	}

	public override Margin Bounds
	{
		get { return new Margin(0, 0, m_bottom, 0); }
	}

	public override int Height
	{
		get { return m_height; }
	}

	protected override void Render(RenderContext context)
	{
		context.DrawRectangle(0, 0, Height, Advance, 0L, m_color);
	}
}

/// <summary>
/// Draws the parser's lines in a fixed-width character grid, with each glyph centred in its cell.
/// </summary>
internal sealed class MultiLineTextBox : LayoutBox
{
	private readonly long m_color;
	private readonly FontHandle m_font;
	private readonly int m_advance;
	private readonly int m_bottom;
	private readonly DocCommentParser m_text;
	private readonly int m_height;
	private readonly int m_left;
	private readonly int m_top;

	internal MultiLineTextBox(int bottom, DocCommentParser text, FontHandle font, long color)
	{
		m_text = text;
		m_font = font;
		// When the widest glyph is larger than Ascent minus Descent, the excess is added to the
		// given bottom margin. Otherwise the given value is kept unchanged.
		m_bottom = bottom + MathUtil.Max(0, TextMeasure.MaxCharWidth((ICharClassifier)font) - (font.Ascent - font.Descent));
		m_color = color;
		int leading = TextMeasure.Leading(font);
		// Padding of one less than the widest glyph is applied on both sides, which is why the
		// Height below adds it twice.
		m_left = MathUtil.Max(0, TextMeasure.MaxCharWidth((ICharClassifier)font) - 1);
		m_top = leading;
		// Height is the longest line in cells plus both paddings. For example, 20 cells of 8 with
		// padding 7 gives 160 + 14 = 174.
		m_height = font.CellWidth * text.MaxLineLength + 2 * m_left;
		// Advance covers LineSpacing for every line plus one leading, matching the rows that
		// Render steps through.
		m_advance = font.LineSpacing * text.LineCount + leading;
	}

	public override int Advance
	{
		get { return m_advance; }
	}

	public override Margin Bounds
	{
		get { return new Margin(0, 0, m_bottom, 0); }
	}

	public override int Height
	{
		get { return m_height; }
	}

	protected override void Render(RenderContext context)
	{
		int cxCell = m_font.CellWidth;
		int y = m_top;
		for (int iLine = 0; iLine < m_text.LineCount; iLine++)
		{
			int x = m_left;
			string strLine = m_text.GetLine(iLine);
			for (int ich = 0; ich < strLine.Length; ich++)
			{
				char ch = strLine[ich];
				// Centres the glyph in its cell, rounding up a half. A cell of 10 and a glyph of 7
				// give (10 - 7 + 1) >> 1 = 2.
				context.DrawChar(m_font, ch, x + (cxCell - TextMeasure.CharWidth((ICharClassifier)m_font, ch) + 1 >> 1), y, m_color, TextFlags.Top | TextFlags.Left);
				x += cxCell;
			}
			y += m_font.LineSpacing;
		}
	}
}

/// <summary>
/// A single run of proportionally spaced text whose baseline is the font's ascent below one
/// leading.
/// </summary>
internal sealed class TextRunBox : LayoutBox
{
	private readonly int m_baseline;
	private readonly long m_background;
	private readonly long m_color;
	private readonly FontHandle m_font;
	private readonly int m_advance;
	private readonly Margin m_bounds;
	private readonly string m_text;
	private readonly int m_height;
	private readonly int m_top;

	internal TextRunBox(string text, BlockKind kind, FontHandle font, long color, long background)
	{
		m_text = text;
		m_font = font;
		m_color = color;
		m_background = background;
		// The margin before the run is one space width when SpaceBefore is set, else 0. The margin
		// after is one space width when SpaceAfter is set, else 1, plus one more when a background
		// colour is given.
		m_bounds = new Margin(0, (kind & BlockKind.SpaceBefore) != 0 ? TextMeasure.CharWidth((ICharClassifier)font, ' ') : 0, 0, ((kind & BlockKind.SpaceAfter) != 0 ? TextMeasure.CharWidth((ICharClassifier)font, ' ') : 1) + (background != 0L ? 1 : 0));
		m_top = TextMeasure.Leading(font);
		m_baseline = font.Ascent + m_top;
		m_advance = TextMeasure.LineHeight(font);
		// Height holds the measured width of the whole text, the same role Height plays in the
		// other boxes.
		m_height = TextMeasure.MeasureString((ICharClassifier)font, text, 0, -1).Width;
	}

	public override int Baseline
	{
		get { return m_baseline; }
	}

	public override int Advance
	{
		get { return m_advance; }
	}

	public override Margin Bounds
	{
		get { return m_bounds; }
	}

	public override int Height
	{
		get { return m_height; }
	}

	protected override void Render(RenderContext context)
	{
		// A background of 0 means none, so the overload without a background is used.
		if (m_background != 0L)
		{
			context.DrawText(m_font, m_text, 0, m_top, m_color, TextFlags.Top | TextFlags.Left, m_background);
			return;
		}
		context.DrawText(m_font, m_text, 0, m_top, m_color, TextFlags.Top | TextFlags.Left);
	}
}

/// <summary>
/// Draws text in fixed cells of the font's CellWidth instead of measuring it proportionally. Unlike
/// TextRunBox it has no background.
/// </summary>
internal sealed class SpacedCharacterBox : LayoutBox
{
	private readonly int m_baseline;
	private readonly long m_color;
	private readonly FontHandle m_font;
	private readonly int m_advance;
	private readonly Margin m_bounds;
	private readonly string m_text;
	private readonly int m_height;
	private readonly int m_top;

	internal SpacedCharacterBox(string text, BlockKind kind, FontHandle font, long color)
	{
		m_text = text;
		m_font = font;
		m_color = color;
		m_bounds = new Margin(0, (kind & BlockKind.SpaceBefore) != 0 ? TextMeasure.CharWidth((ICharClassifier)font, ' ') : 0, 0, (kind & BlockKind.SpaceAfter) != 0 ? TextMeasure.CharWidth((ICharClassifier)font, ' ') : 1);
		m_top = TextMeasure.Leading(font);
		m_baseline = font.Ascent + m_top;
		m_advance = TextMeasure.LineHeight(font);
		// The width is the character count times the cell width, so 5 characters in 8-wide cells
		// take 40.
		m_height = text.Length * font.CellWidth;
	}

	public override int Baseline
	{
		get { return m_baseline; }
	}

	public override int Advance
	{
		get { return m_advance; }
	}

	public override Margin Bounds
	{
		get { return m_bounds; }
	}

	public override int Height
	{
		get { return m_height; }
	}

	protected override void Render(RenderContext context)
	{
		int cxCell = m_font.CellWidth;
		int x = 0;
		string strText = m_text;
		for (int ich = 0; ich < strText.Length; ich++)
		{
			char ch = strText[ich];
			// Each glyph is centred in its cell by the same rounding as in MultiLineTextBox.
			context.DrawChar(m_font, ch, x + (cxCell - TextMeasure.CharWidth((ICharClassifier)m_font, ch) + 1 >> 1), m_top, m_color, TextFlags.Top | TextFlags.Left);
			x += cxCell;
		}
	}
}

/// <summary>
/// Text with a rule drawn across its measured width just below the baseline, always drawn with the
/// given background.
/// </summary>
internal sealed class LabeledTextBox : LayoutBox
{
	private readonly int m_baseline;
	private readonly long m_background;
	private readonly long m_color;
	private readonly FontHandle m_font;
	private readonly int m_advance;
	private readonly Margin m_bounds;
	private readonly string m_text;
	private readonly int m_height;
	private readonly int m_top;

	internal LabeledTextBox(string text, BlockKind kind, FontHandle font, long color, long background)
	{
		m_text = text;
		m_font = font;
		m_color = color;
		m_background = background;
		m_bounds = new Margin(0, (kind & BlockKind.SpaceBefore) != 0 ? TextMeasure.CharWidth((ICharClassifier)font, ' ') : 0, 0, (kind & BlockKind.SpaceAfter) != 0 ? TextMeasure.CharWidth((ICharClassifier)font, ' ') : 1);
		m_top = TextMeasure.Leading(font);
		m_baseline = font.Ascent + m_top;
		m_advance = TextMeasure.LineHeight(font);
		m_height = TextMeasure.MeasureString((ICharClassifier)font, text, 0, -1).Width;
	}

	public override int Baseline
	{
		get { return m_baseline; }
	}

	public override int Advance
	{
		get { return m_advance; }
	}

	public override Margin Bounds
	{
		get { return m_bounds; }
	}

	public override int Height
	{
		get { return m_height; }
	}

	protected override void Render(RenderContext context)
	{
		// The line is drawn before the text, so the glyphs paint over it where the two meet.
		context.DrawHorizontalLine(0, m_baseline + 1, Height, m_color);
		context.DrawText(m_font, m_text, 0, m_top, m_color, TextFlags.Top | TextFlags.Left, m_background);
	}
}

#endregion

#region FileSystemDataModel

/// <summary>
/// Provides a data-model for the Engine abstract file-system (which usually
/// maps to the host OS file-system).
/// </summary>
internal sealed class FileSystemDataModel : ItemAdapterBase<FilePath>
{
	#region Constants and static members

	public static readonly LogChannel klog = LogFactory.GetChannel("Tinman.Engine.GUI.Components.FileSystemDataModel");

	/// <summary>
	/// Orders entries by StringUtil.Compare on their names. The same comparison sorts both the
	/// directory list and the file list.
	/// </summary>
	private static int CompareNames(FilePath fi0, FilePath fi1)
	{
		return StringUtil.Compare(fi0.Name, fi1.Name);
	}

	#endregion

	#region Initialization - disposal

	/// <summary>
	/// Snapshots the directory's contents once at construction. Later changes on disk are not seen
	/// by this instance.
	/// </summary>
	public FileSystemDataModel(FilePath path, string filePattern = null, string directoryPattern = null)
	{
		m_path = path;
		m_filePattern = filePattern;
		m_directoryPattern = directoryPattern;
		IIndexedList<FilePath> lstfiSearch;
		try
		{
			FilePath[] rgfiDirectories = PathExtensions.ListDirectories(path, directoryPattern, true);
			FilePath[] rgfiFiles = PathExtensions.ListFiles(path, filePattern, true);
			// Each list is sorted on its own and the directories are appended first, so all
			// directories come before all files, each group in name order.
			ArrayUtil2<FilePath>.Sort(rgfiDirectories, new Comparison2<FilePath>(CompareNames));
			ArrayUtil2<FilePath>.Sort(rgfiFiles, new Comparison2<FilePath>(CompareNames));

			lstfiSearch = new ArrayList<FilePath>(rgfiDirectories.Length + rgfiFiles.Length);
			foreach (FilePath fi in rgfiDirectories) lstfiSearch.Add(fi);
			foreach (FilePath fi in rgfiFiles) lstfiSearch.Add(fi);
		}
		catch (ArchiveIoException fnfe)
		{
			// An I/O failure is logged only at debug level and leaves an empty list, so Count8
			// reports 0.
			if (Logger.IsDebugEnabled(klog)) Logger.Debug(klog, fnfe);
			lstfiSearch = new ArrayList<FilePath>(12);
			// Directory not found, that's cool
		}
		m_files = lstfiSearch;
	}

	#endregion

	#region Field accessors

	public FilePath Owner
	{
		get { return m_path; }
	}

	public override int Count8
	{
		get { return m_files.Length; }
	}

	#endregion

	#region ItemAdapterBase overrides

	/// <summary>
	/// Reports whether the entry at ix is a directory. An I/O failure while checking yields false.
	/// </summary>
	public override bool MoveNext(int ix)
	{
		try
		{
			return PathExtensions.IsDirectory(m_files.GetAt(ix));
		}
		catch (ArchiveIoException fnfe)
		{
			if (Logger.IsDebugEnabled(klog)) Logger.Debug(klog, fnfe);
			return false;
		}
	}

	/// <summary>
	/// Builds a fresh model for a directory entry on every call and returns null for files. The
	/// file and directory patterns are passed down so nested levels filter the same way.
	/// </summary>
	public override IEnumerableSource GetChildAt(int ix)
	{
		if (!MoveNext(ix)) return null;
		return new FileSystemDataModel(m_files.GetAt(ix), m_filePattern, m_directoryPattern);
	}

	public override FilePath ItemAt(int ix)
	{
		return m_files.GetAt(ix);
	}

	protected override void ReleaseResources()
	{
		m_directoryPattern = null;
		m_filePattern = null;
		m_path = null;
		m_files = null;
		base.ReleaseResources();
	}

	#endregion

	private string m_directoryPattern;
	private string m_filePattern;
	private FilePath m_path;
	private IReadOnlyList<FilePath> m_files;
}

#endregion

#region FileSystemDataView

/// <summary>
/// Provides a view of a (danger, Will Robertson!) data-model representing
/// the Engine abstract file-system.
/// </summary>
internal sealed class FileSystemDataView
	: CellFactoryBase<FileSystemDataModel, FilePath>
{
	#region Constants and static fields

	public static readonly LogChannel klog = LogFactory.GetChannel("Tinman.Engine.GUI.Components.FileSystemDataView");

	#endregion

	/// <summary>
	/// The base is given 3: section 0 is the icon, section 1 is the name and section 2 is the size,
	/// which is the range CreateCell and FillCell accept.
	/// </summary>
	public FileSystemDataView() : base(3)
	{
	}

	#region Overrides for CellFactoryBase

	protected override GuiComponent CreateCell (int iSection)
	{
		// Section numbers outside 0 to 2 produce no cell.
		if (iSection < 0 || iSection > 2) return null;

		if (iSection == 0)
		{
			ImageView imageView = new ImageView (null, false);
			imageView.IsSelectable = true;
			imageView.DockFlags = TextFlags.Left;
			// The icon cell asks for an 11 by 9 image.
			StyleProperties.ImageSize.Set(imageView, new Size2 (11, 9));
			return imageView;
		}
		LabelView pView = new LabelView (null, null);
		if (iSection == 1)
		{
			pView.Foreground = BindMode.Stretch;
			pView.Border = BindMode.Stretch;
			pView.DockFlags = TextFlags.Left | TextFlags.VCenter;
		}
		else
		{
			pView.DockFlags = TextFlags.Right | TextFlags.VCenter;
		}
		pView.Padding = new Margin (3);
		return pView;
	}

	protected override void FillCell (FileSystemDataModel item, FilePath value, int ix, int iSection, GuiComponent view)
	{
		try
		{
			if (iSection < 0 || iSection > 2) return;
			// Directories get the folder icon and every other entry gets the document icon.
			if (iSection == 0)
			{
				((ImageView)view).ImageSource = PathExtensions.IsDirectory(value) ? IconId.Folder : IconId.Document;
				return;
			}
			FilePath pathShown = value;
			// The name is taken relative to the model's owning directory when there is one.
			if (item.Owner != null)
			{
				pathShown = pathShown.RelativeTo (item.Owner, pathShown, true);
			}
			LabelView label = (LabelView)view;
			if (iSection == 1)
			{
				label.Text = pathShown.Name;
			}
			else
			{
				try
				{
					// Entries that are not files show an empty size column. Only file entries are
					// opened for their length, and a failure to open shows "?".
					if (!PathExtensions.IsFile(value))
					{
						label.Text = "";
						return;
					}
					// The handle is disposed in the finally block even when GetLength throws. That
					// exception then reaches the inner catch, which shows "?".
					FileHandle stmInput = PathExtensions.CreateFile(value, FileFlags.Read);
					try
					{
						label.Text = CharCategories.FormatByteSize(stmInput.GetLength());
					}
					finally
					{
						stmInput.Dispose();
					}
				}
				catch (ArchiveIoException)
				{
					label.Text = "?";
				}
			}
		}
		catch (ArchiveIoException fnfe)
		{
			if (Logger.IsDebugEnabled(klog)) Logger.Debug(klog, fnfe);
		}
	}

	#endregion
}

#endregion

#region Pane tree extension methods
/// <summary>
/// Provides relational extension methods to operate on pane trees.
/// </summary>
internal static class PaneTreeExtensions
{
	#region State extractors

	/// <summary>
	/// Applies the expansion state stored in the passed-in config element to a
	/// tree and all its sub-trees.
	/// </summary>
	/// <param name="tv">The tree to walk down and configure.</param>
	/// <param name="cfg">The configuration element holding the state.</param>
	public static void ExtractConfiguration(this ITreeRowCursor tv, ArrayReader cfg)
	{
		// Pairs row ix with stored element ix, so the stored order must match the row order
		// written by the ArrayBuilder overload.
		for (int ix = 0; ix < tv.Length; ++ix)
		{
			ArrayReader cfgChild = cfg.ElementAt (ix);
			// A missing or non-boolean "expanded" flag reads as false, and that row is passed to
			// Rewind.
			if (cfgChild.Member("expanded").AsBoolean(false))
			{
				// Seek is called on the row before Advance fetches its child cursor. A null child
				// skips the recursion but the row stays sought.
				tv.Seek (ix);
				ITreeRowCursor tsChild = tv.Advance (ix);
				if (tsChild != null)
				{
					tsChild.ExtractConfiguration (cfgChild.Member("panes"));
				}
				continue;
			}
			tv.Rewind (ix);
		}
	}

	/// <summary>
	/// Stores a tree and all its expanded sub-trees to the passed-in 
	/// object model.
	/// </summary>
	/// <param name="tv">The tree to walk down and extract.</param>
	/// <param name="mdl">The builder to serialize the tree to.</param>
	public static void ExtractConfiguration(this ITreeRowCursor tv, ArrayBuilder mdl)
	{
		// Writes one element per row in row order, with an "expanded" flag taken from TryPeek. The
		// nested "panes" element is written only for expanded rows, which is the shape the
		// ArrayReader overload reads back.
		for (int ix = 0; ix < tv.Length; ++ix)
		{
			ArrayBuilder mdlChild = mdl.Add();
			bool expanded = tv.TryPeek(ix);
			mdlChild.Add("expanded", expanded, (string)null);
			if (expanded)
			{
				tv.Advance(ix).ExtractConfiguration(mdlChild.Add("panes", (string)null));
			}
		}
	}

	#endregion

	#region Lookups

	/// <summary>
	/// Given a path of tree state, identifies the corresponding tree node and
	/// returns it, expanding the nodes along the way.
	/// </summary>
	/// <returns>The tree corresponding to the path, if it exists, otherwise
	/// null.</returns>
	/// <param name="ts">The tree to walk for the lookup.</param>
	/// <param name="path">The path corresponding to the tree location.</param>
	/// <param name="expandSubTree">If set to <c>true</c> expand any sub-tree 
	/// that does not currently contain the found tree; otherwise the 
	/// sub-tree will be left as configured. Default: <c>true</c>.</param>
	public static ITreeRowCursor WalkObjectModelPath(this ITreeRowCursor ts, TreePath path, bool expandSubTree = true)
	{
		// A null path finds nothing. The path must also start at this tree's own data source,
		// compared by reference.
		if (path == null) return null;
		TreePath[] locs = path.ToSegments();
		if ((object)locs[0].Source != (object)ts.DataSource) return null;
		ITreeRowCursor tsCurrent = ts;
		// Only the segments before the last are walked. The last segment's index is never read, so
		// the result is the cursor that holds that final row rather than a child of it.
		for (int iLoc = 0; iLoc < locs.Length - 1; ++iLoc) {
			int ix = locs [iLoc].Index;
			// An index past the data source's count ends the lookup with null.
			if (ix >= tsCurrent.DataSource.Count)
			{
				return null;
			}
			ITreeRowCursor tsFound;
			bool bWasExpanded = tsCurrent.TryPeek (ix);
			tsCurrent.Seek (ix);
			tsFound = tsCurrent.Advance (ix);
			if (tsFound == null)
			{
				return null;
			}
			// A row that was not expanded beforehand is rewound after its child is fetched when
			// expandSubTree is false. The walk still continues into that child.
			if (!bWasExpanded && !expandSubTree)
			{
				tsCurrent.Rewind (ix);
			}
			tsCurrent = tsFound;
		}
		return tsCurrent;
	}

	/// <summary>
	/// Returns the path of the given direct child tree, or null if it is not
	/// a child of this tree.
	/// </summary>
	public static TreePath LocateChild(this ITreeRowCursor ts, ITreeRowCursor tsChild)
	{
		// Asks every row for its child cursor and compares each one by reference. The path of the
		// first match is returned.
		for (int ix = 0; ix < ts.Length; ++ix)
		{
			if ((object)ts.Advance(ix) == (object)tsChild)
			{
				return ts.GetPath(ix);
			}
		}
		return null;
	}

	#endregion

	#region Focusing

	/// <summary>
	/// Focuses on the last visible descendant of the given node, or on the
	/// node itself when it has no expanded children.
	/// </summary>
	public static void FocusLastDescendant(this ITreeRowCursor ts, int ix = -1)
	{
		// A negative ix means the current focus row, Position2. If that is also out of range,
		// focus is left alone.
		if (ix < 0)
		{
			ix = ts.Position2;
		}
		if (ix < 0 || ix >= ts.Length)
		{
			return;
		}
		// An expanded row with a non-empty child hands the search to the child's last row. This
		// repeats down the tree, so focus lands on the deepest last visible row.
		if (ts.TryPeek(ix))
		{
			ITreeRowCursor tsChild = ts.Advance(ix);
			if (tsChild != null && tsChild.Length > 0)
			{
				tsChild.FocusLastDescendant(tsChild.Length - 1);
				return;
			}
		}
		ts.Position2 = ix;
	}

	/// <summary>
	/// Moves the focus to the next visible node after the given one.
	/// </summary>
	public static void FocusNext(this ITreeRowCursor ts, int ix = -1, bool descend = true)
	{
		if (ix < 0)
		{
			ix = ts.Position2;
		}
		if (ix < 0 || ix >= ts.Length)
		{
			return;
		}
		ITreeRowCursor tsParent;
		// When descend is true, an expanded non-empty row moves focus to its child's first row.
		if (descend && ts.TryPeek(ix))
		{
			ITreeRowCursor tsChild = ts.Advance(ix);
			if (tsChild != null && tsChild.Length > 0)
			{
				tsChild.Position2 = 0;
				return;
			}
		}
		// Otherwise the next sibling is focused if there is one.
		if (ix < ts.Length - 1)
		{
			ts.Position2 = ix + 1;
			return;
		}
		// At the last row, the result of Clone is used as the parent, and Compare(ts) gives this
		// tree's row index in that parent. A null result means there is nowhere further to go, so
		// focus is unchanged.
		if ((tsParent = ts.Clone()) == null)
		{
			return;
		}
		// The recursion passes descend as false so it moves past this subtree instead of stepping
		// back into it.
		tsParent.FocusNext(tsParent.Compare(ts), false);
	}

	/// <summary>
	/// Changes the parent's focus cursor to this tree node.
	/// </summary>
	/// <param name="ts">The tree whose parent focuses on it.</param>
	public static void PromoteToParent(this ITreeRowCursor ts)
	{
		ITreeRowCursor tsParent;
		if ((tsParent = ts.Clone()) != null)
		{
			// The parent's focus row becomes this tree's row index within it, as given by
			// Compare(ts).
			tsParent.Position2 = tsParent.Compare(ts);
		}
	}

	/// <summary>
	/// Moves the focus to the visible node before the given one, or to the
	/// parent when it is the first child.
	/// </summary>
	public static void FocusPrevious(this ITreeRowCursor ts, int ix = -1)
	{
		if (ix < 0)
		{
			ix = ts.Position2;
		}
		if (ix < 0 || ix >= ts.Length)
		{
			return;
		}
		// A row with an earlier sibling moves focus to that sibling's last visible descendant.
		if (ix > 0)
		{
			ts.FocusLastDescendant(ix - 1);
			return;
		}
		// The first row hands focus up to its own row in the parent.
		ts.PromoteToParent();
	}

	#endregion
}

#endregion

#region ImageView

internal sealed class ImageView : GuiComponent
{
	#region Constants and field members

	public static readonly StyleSelector Domain = new StyleSelector ("ImageView");

	[Borrowed]
	private Drawable m_image;
	private int m_scaleMode;
	private double m_aspectRatio;
	private IComparableKey m_imageSource;
	/// <summary>
	/// When SetLayout has computed a scaled size it is stored here negated, so negative values mark
	/// that size for ComputePosition. In other cases this holds the image's own size, or zero.
	/// </summary>
	private Size2 m_lastSize;
	private bool m_selectable;
	/// <summary>
	/// A tint of 0 means none, and Draw then falls back to the foreground colour for selectable
	/// images.
	/// </summary>
	private long m_tint;
	private BorderSpec m_border;
	private ShadowSpec m_shadow;

	#endregion

	public ImageView(IComparableKey imageSource = null, bool selectable = false)
	{
		m_imageSource = imageSource;
		m_selectable = selectable;
		m_border = BorderSpec.Default;
		m_shadow = ShadowSpec.None;
		m_lastSize = Size2.Zero;
	}

	#region Field accessors

	/// <summary>
	/// Loads the image lazily from the render context's resources. A slice is wrapped by taking
	/// slice 0, a Drawable is used directly, and any other resource is disposed. In that last case
	/// m_image stays null and the next read acquires the key again.
	/// </summary>
	[Computed]
	public Drawable Image
	{
		get
		{
			if (m_image == null && m_imageSource != null)
			{
				IGridCell cell = renderContext.Resources.Acquire(m_imageSource);
				if (cell is IGridSlice)
				{
					m_image = Drawable.FromSlice((IGridSlice)cell, 0);
				}
				else if (cell is Drawable)
				{
					m_image = (Drawable)cell;
				}
				else if (cell != null)
				{
					cell.Dispose();
				}
			}
			return m_image;
		}
	}

	public Size2 ContentOffset
	{
		get
		{
			// The border counts twice and the shadow offset once. A Width of 40 with horizontal
			// insets of 6, a border of 2 and a shadow of 1 gives 40 - 6 - 5 = 29.
			int cxInset = 2 * m_border.Width + m_shadow.Offset;
			return new Size2(Width - baseSize.Horizontal - cxInset, Height - baseSize.Vertical - cxInset);
		}
	}

	public IComparableKey ImageSource
	{
		set
		{
			// Setting an equal key keeps the cached image and raises nothing.
			if (EqualityHelper<IComparableKey>.AreEqual(m_imageSource, value)) return;
			m_imageSource = value;
			if (m_image != null)
			{
				m_image.Dispose();
				m_image = null;
			}
			// The cached image is dropped and a layout change is raised, so the next layout pass
			// measures the new image.
			RaiseChanged(CaseKind.Layout);
		}
	}

	public bool IsSelectable
	{
		set
		{
			m_selectable = value;
		}
	}

	public override StyleSelector Theme
	{
		get { return Domain; }
	}

	#endregion

	#region Rendering

	/// <summary>
	/// Drops the cached image so the next read of Image acquires it again.
	/// </summary>
	public override void Invalidate()
	{
		if (m_image != null)
		{
			m_image.Dispose();
			m_image = null;
		}
		base.Invalidate();
	}

	protected override int ComputeZOrder()
	{
		// The border width is added to the base result.
		return base.ComputeZOrder() + m_border.Width;
	}

	protected override Size2 ComputePosition()
	{
		Size2 size = base.ComputePosition();
		Size2 dimContent;
		Drawable image;
		// With a scale mode set and a scaled size from SetLayout, the absolute value of that size
		// is used.
		if (m_scaleMode > 0 && (m_lastSize.Width < 0 || m_lastSize.Height < 0))
		{
			dimContent = new Size2(MathUtil.Abs(m_lastSize.Width), MathUtil.Abs(m_lastSize.Height));
		}
		else if (m_scaleMode == 0 && (image = Image) != null)
		{
			dimContent = m_lastSize = image.Size;
		}
		else
		{
			dimContent = m_lastSize = Size2.Zero;
		}
		// The content size is padded by the base insets, twice the border and the shadow offset. A
		// 16 by 16 image with insets of 4, a border of 1 and a shadow of 2 gives 16 + 4 + 2 + 2 =
		// 24 each way.
		size = size.Expand(baseSize.Horizontal + dimContent.Width + 2 * m_border.Width + m_shadow.Offset, baseSize.Vertical + dimContent.Height + 2 * m_border.Width + m_shadow.Offset);
		return size;
	}

	protected override void ReleaseResources()
	{
		if (m_image != null)
		{
			m_image.Dispose();
			m_image = null;
		}
		m_imageSource = null;
		base.ReleaseResources();
	}

	protected override void Draw(RenderContext context)
	{
		context.Translate(baseSize.Top, baseSize.Left);
		int cxBorder = m_border.Width;
		int cx = Width - baseSize.Horizontal;
		int cy = Height - baseSize.Vertical;
		if (cxBorder > 0)
		{
			context.DrawBorder(0, 0, cx, cy, m_border.Style, renderState.Overlay, renderState.Highlight, BorderFlags.All);
			// The background fill starts one unit inside the border's outer edge on each side.
			context.DrawRectangle(cxBorder - 1, cxBorder - 1, cx - cxBorder * 2 + 2, cy - cxBorder * 2 + 2, renderState.Overlay, renderState.Background);
		}
		// Clipping to the area inside the border keeps an oversized image from drawing over the
		// border.
		if (context.PushClip(cxBorder, cxBorder, cx - 2 * cxBorder, cy - 2 * cxBorder))
		{
			Drawable image = Image;
			if (image != null)
			{
				int x, y, cxImage, cyImage;
				switch (m_scaleMode)
				{
				case 1:
					// Mode 1 scales by the larger ratio so the image covers the whole area,
					// centred, with the clip cutting off the overflow. A 100 by 50 area and a 50
					// by 50 image give a scale of 2, a 100 by 100 image and y = -25.
					double scale = MathUtil.Max((double)cx / (double)image.Width, (double)cy / (double)image.Height);
					cxImage = (int)MathUtil.Round(image.Width * scale, 0);
					cyImage = (int)MathUtil.Round(image.Height * scale, 0);
					x = cx - cxImage >> 1;
					y = cy - cyImage >> 1;
					break;
				// Mode 2 stretches the image to the exact content area.
				case 2:
					x = 0;
					y = 0;
					cxImage = cx;
					cyImage = cy;
					break;
				// Any other mode draws the image at its own size, centred.
				default:
					cxImage = image.Width;
					cyImage = image.Height;
					x = cx - cxImage >> 1;
					y = cy - cyImage >> 1;
					break;
				}
				// The shadow copy is drawn first at the shadow offset so the image covers it.
				if (m_shadow.Offset > 0)
				{
					context.DrawImage(image, x + m_shadow.Offset, y + m_shadow.Offset, cxImage, cyImage, TextFlags.Top | TextFlags.Left, m_shadow.BlurColor);
				}
				// Selectable images are drawn with the tint, or with the foreground colour when
				// there is no tint. Other images pass -1.
				context.DrawImage(image, x, y, cxImage, cyImage, TextFlags.Top | TextFlags.Left, m_selectable ? (m_tint == 0L ? renderState.Foreground : m_tint) : -1L);
			}
		}
		context.PopClip();
		// Undoes the translation made at the start of Draw.
		context.Translate(-baseSize.Top, -baseSize.Left);
	}

	protected override void BuildRenderTargets()
	{
		base.BuildRenderTargets();
		// The base insets are adjusted for DockFlags, and the border and shadow are re-read from
		// style. ComputePosition, ContentOffset and Draw all rely on these values.
		baseSize = baseSize.AdjustFor(DockFlags);
		m_border = StyleProperties.Border.Get(this);
		m_shadow = StyleProperties.Shadow.Get(this);
	}

	protected override bool SetLayout(Rect bounds, Size2 available)
	{
		bool bChanged = base.SetLayout(bounds, available);
		// In a scale mode with a positive aspect ratio, the height follows the laid-out content
		// width. A width of 120 with a ratio of 1.5 stores (-120, -80).
		if (m_scaleMode > 0)
		{
			int cx = ContentOffset.Width;
			if (m_aspectRatio > 0d && cx > 0)
			{
				int cy = (int)MathUtil.Round(cx / m_aspectRatio, 0);
				Size2 dimScaled = new Size2(-cx, -cy);
				// A layout change is raised only when the scaled size actually changes. This stops
				// each layout pass from triggering another one.
				if (!m_lastSize.Equals(dimScaled))
				{
					m_lastSize = dimScaled;
					RaiseChanged(CaseKind.Layout);
				}
			}
		}
		return bChanged;
	}

	#endregion
}
#endregion
