/// <summary>
/// Exposes the first Q slots of a shared array as a read-only indexed list, enumerated from slot
/// zero.
/// </summary>
sealed class ArraySet<T> : ReadOnlyIndexedListBase<T>, IReadOnlyArray<T> {
 int Q;
 T[] A;
 
 public override int Count => Q;
 public T[] Array => A;
 
 public override T GetAt(int i) => A[i];
 public override System.Collections.Generic.IEnumerator<T> GetEnumerator() => new CircularArrayEnumerator<T>(A, 0, Q);
 
 /// <summary>
 /// A linear scan that returns the first matching index, or -1.
 /// </summary>
 public override int IndexOf(T i){
  for (int n = 0; n < Q; n++){
   if (ItemEquals( A[n], i)) return n;
  }
  return -1;
 }
 
 internal ArraySet(T[] a, int q, Equality<T> i) : base(i){
  A = a; Q = q;
 }
}
