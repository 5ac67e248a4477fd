/// <summary>
/// Holds one IDataSource through Attach and Detach, with an IsActive flag.
/// </summary>
internal interface IPathHolder
{
	bool IsActive { get; }

	IDataSource Source { get; }

	void Attach(IDataSource source);

	void Detach();
}
