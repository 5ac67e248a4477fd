/// <summary>
/// Called with a grammar item, such as the rule a grammar is bound to.
/// </summary>
internal delegate void GrammarCallback<in T>(T item);
