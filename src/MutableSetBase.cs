abstract class MutableSetBase<T> : CollectionView<T>, IMutableList<T>, IMatchTest<T> {
 
 public abstract bool Add(T p0);
 public abstract void Clear();
 public abstract bool Remove(T p0);
 
 public bool AddRange(System.Collections.Generic.IEnumerable<T> a){
  bool result = false;
  foreach (var item in a)
   result |= Add(item);
  return result;
 }
 
 /// <summary>
 /// With n at -1 every item from i to the end is added; the result is true if any Add succeeded.
 /// </summary>
 public virtual bool AddRange(T[] a, int i = 0, int n = -1){
  bool result = false;
  if (n == -1) n = a.Length - i;
  while (n-- > 0)
   result |= Add(a[i++]);
  return result;
 }
 
 public bool RemoveRange(System.Collections.Generic.IEnumerable<T> p0){
  // An empty set skips walking p0 entirely.
  if (Count == 0) return false;
  bool r = false;
  foreach (var item in p0)
   r |= Remove(item);
  return r;
 }
 
 /// <summary>
 /// Matches are gathered first, then removed, so the set is not changed while it is being
 /// enumerated.
 /// </summary>
 public virtual bool RemoveWhere(Filter<T> p0){
  if (Count == 0)
   return false;
  IIndexedList<T> r = new ArrayList<T>(12);
  foreach (var item in this)
   if (p0(item))
    r.Add(item);
  return RemoveRange(r);
 }
 
 protected MutableSetBase(){}
 protected MutableSetBase(Equality<T> a) : base(a){}
 protected MutableSetBase(Comparison2<T> a) : base(a){}
}
