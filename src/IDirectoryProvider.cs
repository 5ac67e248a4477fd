/// <summary>An object that registers itself with the module directory.</summary>
internal interface IDirectoryProvider
{
    /// <summary>Hook run before the modules start; providers without setup work do nothing.</summary>
    void Commence()
    {
    }
}
