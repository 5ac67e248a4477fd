/// <summary>A component that shows a laid-out document; the page cache styles its text after it.</summary>
internal interface DocumentView
{
}
