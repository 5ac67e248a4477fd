/*
 * Immutable three-value tuple whose fields are set once through Create. Equals compares each field
 * with ArrayMath<T>.AreEqual, so equality follows that helper. ToString writes the values as
 * {a,b,c}.
 */
using System;

// Triple
[SecondMarker]
[Flag]
[ApiId( "E05EE871-E217-4BF0-8DE7-88C0CBFFE89B" )]
internal partial struct BlockLoadJob<T0, T1, T2> : System.IEquatable< BlockLoadJob<T0, T1, T2> >
{
  public readonly T0 First;
  public readonly T1 Second;
  public readonly T2 Third;

  public static BlockLoadJob<T0, T1, T2> Create( T0 first = default, T1 second = default, T2 third = default )
  {
    return new BlockLoadJob<T0, T1, T2>( first, second, third );
  }

  public bool Equals( BlockLoadJob<T0, T1, T2> other )
  {
    return ArrayMath<T0>.AreEqual( First, other.First ) &&
           ArrayMath<T1>.AreEqual( Second, other.Second ) &&
           ArrayMath<T2>.AreEqual( Third, other.Third );
  }

  private BlockLoadJob( T0 first, T1 second, T2 third )
  {
    this.First = first;
    this.Second = second;
    this.Third = third;
  }

  public override string ToString()
  {
    T0 a = this.First;
    T1 b = this.Second;
    T2 x = this.Third;
    // The doubled braces escape to literal braces, so values 1, 2 and 3 print as {1,2,3}.
    return string.Format( "{{{0},{1},{2}}}", (object) a, (object) b, (object) x );
  }
}
