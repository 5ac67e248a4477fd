/// <summary>
/// Decides, while a model is copied, whether the child <paramref name="item"/> of
/// <paramref name="owner"/>, held by <paramref name="source"/>, is cloned into the copy.
/// </summary>
internal delegate bool PersistenceContext(ContextBase item, ContextBase owner, Child source);
