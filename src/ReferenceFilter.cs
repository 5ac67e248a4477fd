/// <summary>
/// Decides whether a reference from <paramref name="source"/> to <paramref name="target"/> counts.
/// </summary>
internal delegate bool ReferenceFilter<T0, T1>(T0 source, T1 target);
