internal partial interface IPanel : Disposable, IDisposableResource, System.IDisposable, StateBase, IHitTest, IDispatcher, IRenderEvents, IMarker, IContentHolder, IPropertyBag
{
	Rect Content2 { get; }

	string Title { get; }

	bool IsOpen { get; }

	bool IsReady { get; }

	GuiComponent Owner { get; }

	bool IsVisible { get; set; }

	/// <summary>
	/// The view is borrowed here, unlike in Detach.
	/// </summary>
	void Attach([Borrowed] ToggleView view);

	void Detach(ToggleView view);

	string Describe(string format = null);

	/// <summary>
	/// source is borrowed and name defaults to null; OpenMode adds Modal and Stretch to Read and
	/// Write.
	/// </summary>
	void Open([Borrowed] EventSource source, OpenMode mode, string name = null);

	void Close();

	void Show(FilePath path, KeyBinding binding = default, INamedItem2 item = null);

	Panel2 Insert(SelectionMode mode, [Borrowed] Panel2 panel, int row = 0, int column = 0, KeyBinding binding = default);

	void Remove(Panel2 panel);

	/// <summary>
	/// SelectionMode also names the side slots, Controls 0 and Editor 1; index defaults to 0.
	/// </summary>
	bool Select(SelectionMode mode, int index = 0);
}
