/// <summary>
/// Severity levels, ordered from Info = 0 upward.
/// </summary>
internal enum Severity  
{ 
	Info, Warning, Error,

	// Dataset modes: a saved dataset that was modified is described as Update, otherwise Open.
	None = Info, Open = Info, Create = Warning, Update = Error,
	ReadOnly = Open, ReadWrite = Update
}
