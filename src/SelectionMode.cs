/// <summary>
/// Selection mode; Single is 0.
/// </summary>
internal enum SelectionMode
{
	Single, Multiple
}
