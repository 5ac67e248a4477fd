/// <summary>
/// Loads into a borrowed ISceneNode and saves one; IDocumentSession inherits both members.
/// </summary>
internal interface IDocumentStore : Disposable, IDisposableResource, System.IDisposable
{
	void Load([Borrowed] ISceneNode node);

	void Save(ISceneNode node);
}
