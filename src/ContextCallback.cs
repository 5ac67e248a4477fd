/// <summary>
/// Delegate returning the DatasetFileCache for a given FileHandle; IDictionaryStore.Subscribe takes
/// such a cache.
/// </summary>
internal delegate DatasetFileCache ContextCallback(FileHandle handle);
