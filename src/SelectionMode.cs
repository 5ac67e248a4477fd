/// <summary>
/// Selection mode; Single is 0.
/// </summary>
internal enum SelectionMode
{
	Single, Multiple,
	/// <summary>The side slots of WidgetGui: Controls on the right (slot 0), Editor on the left (slot 1).</summary>
	Controls = 0, Editor = 1
}
