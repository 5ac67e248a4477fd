/// <summary>
/// Severity levels, ordered from Info = 0 upward.
/// </summary>
internal enum Severity  
{ 
	Info, Warning, Error
}
