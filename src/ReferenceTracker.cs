/*
 * Keeps a process-wide count of references between ContextBase objects, stored twice: by source in
 * references and by target in referrers. AddReference increases the count in both maps and
 * RemoveReference decreases it, dropping an entry at zero, so both maps stay mirrored. The
 * FindReferencedBy overloads list, lazily, the partners with a positive count in either direction.
 * Unlink drops an item in both roles, and Clear empties everything.
 */
using System.Collections.Generic;

internal sealed class ReferenceTracker {
  private readonly Dictionary<ContextBase, Dictionary<ContextBase, int>> references;
  private readonly Dictionary<ContextBase, Dictionary<ContextBase, int>> referrers;

  public void AddReference(ContextBase source, ContextBase target) {
    // Adding A to B twice gives references[A][B] = 2 and referrers[B][A] = 2; a null end is
    // ignored.
    if (source == null || target == null) return;
    if (!references.TryGetValue(source, out var counts))
      counts = references[source] = new Dictionary<ContextBase, int>(Comparer);
    if (!counts.TryGetValue(target, out var count)) count = 0;
    counts[target] = count + 1;
    if (!referrers.TryGetValue(target, out counts))
      counts = referrers[target] = new Dictionary<ContextBase, int>(Comparer);
    if (!counts.TryGetValue(source, out count)) count = 0;
    counts[source] = count + 1;
  }

  /// <summary>
  /// Lists the targets that source refers to; the filter receives (source, item).
  /// </summary>
  public IEnumerable<T0> FindReferencedBy<T0>(ContextBase source, ReferenceFilter<ContextBase, T0> filter)
    where T0 : class, ContextBase {
    if (!references.TryGetValue(source, out var counts)) yield break;

    foreach (var pair in counts) {
      if (pair.Value >= 1 && pair.Key is T0 item) {
        if (filter == null || filter(source, item)) yield return item;
      }
    }
  }

  /// <summary>
  /// Lists the sources that refer to target; the filter receives (item, target).
  /// </summary>
  public IEnumerable<T0> FindReferencedBy<T0>(ContextBase target, ReferenceFilter<T0, ContextBase> filter)
    where T0 : class, ContextBase {
    if (!referrers.TryGetValue(target, out var counts)) yield break;

    foreach (var pair in counts) {
      if (pair.Value >= 1 && pair.Key is T0 item) {
        if (filter == null || filter(item, target)) yield return item;
      }
    }
  }

  /// <summary>
  /// Removing a pair that is not tracked does nothing; emptied inner maps are kept.
  /// </summary>
  public void RemoveReference(ContextBase source, ContextBase target) {
    if (source == null || target == null) return;
    if (references.TryGetValue(source, out var counts) &&
        counts.TryGetValue(target, out var count)) {
      if (count == 1) counts.Remove(target);
      else counts[target] = count - 1;
    }

    if (referrers.TryGetValue(target, out counts) && counts.TryGetValue(source, out count)) {
      if (count == 1) counts.Remove(source);
      else counts[source] = count - 1;
    }
  }

  /// <summary>
  /// Drops the item's own outgoing and incoming maps, plus its entries inside every other object's
  /// maps.
  /// </summary>
  public void Unlink(ContextBase item) {
    if (references.Remove(item)) {
      foreach (var counts in referrers.Values) counts.Remove(item);
    }

    if (referrers.Remove(item)) {
      foreach (var counts in references.Values) counts.Remove(item);
    }
  }

  private ReferenceTracker() {
    references = new Dictionary<ContextBase, Dictionary<ContextBase, int>>(Comparer);
    referrers = new Dictionary<ContextBase, Dictionary<ContextBase, int>>(Comparer);
  }

  internal void Clear() {
    references.Clear();
    referrers.Clear();
  }

  private static readonly IEqualityComparer<ContextBase> Comparer = new ReferenceComparer<ContextBase>();
  internal static readonly ReferenceTracker Instance = new ReferenceTracker();
}
