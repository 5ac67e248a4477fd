/// <summary>
/// Yields s array items from index i onward, wrapping past the end back to slot zero.
/// </summary>
sealed class CircularArrayEnumerator<T> : EnumeratorBase<T> {
 T[] A;
 int I; //Current index
 int S; //Items remaining
 public override T Current => A[I];
 
 protected override void Release(){
  A = null;
 }
 
 protected override bool MoveNext(){
  if (S == 0)
   return false;
  I = (I+1) % A.Length;
  S--;
  return true;
 }
 
 internal CircularArrayEnumerator(T[] a, int i, int s){
  // Starts one before i so that the first MoveNext lands on i.
  A = a; I = i-1; S = s;
 }
}
