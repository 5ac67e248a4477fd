using System.Collections.Generic;

/// <summary>Finds the items a reference with the given key points to, seen from a context.</summary>
internal delegate IEnumerable<T1> ReferenceSelector<in T0, out T1>(ContextBase context, T0 key);
