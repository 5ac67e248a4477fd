/// <summary>
/// Builds bulk add and remove on top of the single-item Add and Remove that subclasses implement;
/// each bulk call returns true if any single-item call did.
/// </summary>
abstract class MutableSetBase<T> : CollectionView<T>, IMutableList<T>, IMatchTest<T> {
 
 public abstract bool Add(T item);
 public abstract void Clear();
 public abstract bool Remove(T item);
 
 public bool AddRange(System.Collections.Generic.IEnumerable<T> items){
  bool result = false;
  // The |= operator, unlike ||, does not short-circuit, so every item is still added.
  foreach (var item in items)
   result |= Add(item);
  return result;
 }
 
 public virtual bool AddRange(T[] items, int i = 0, int n = -1){
  bool result = false;
  // An n of -1 means through the end: a length of 10 with i of 3 gives n of 7.
  if (n == -1) n = items.Length - i;
  while (n-- > 0)
   result |= Add(items[i++]);
  return result;
 }
 
 public bool RemoveRange(System.Collections.Generic.IEnumerable<T> items){
  // An empty set skips walking items entirely.
  if (Count == 0) return false;
  bool r = false;
  foreach (var item in items)
   r |= Remove(item);
  return r;
 }
 
 public virtual bool RemoveWhere(Filter<T> filter){
  if (Count == 0)
   return false;
  // Matches are gathered first so that nothing is removed while this set is still being
  // enumerated.
  IIndexedList<T> r = new ArrayList<T>(12);
  foreach (var item in this)
   if (filter(item))
    r.Add(item);
  return RemoveRange(r);
 }
 
 protected MutableSetBase(){}
 protected MutableSetBase(Equality<T> equality) : base(equality){}
 protected MutableSetBase(Comparison2<T> comparison) : base(comparison){}
}
