/*
 * Adds up the Revision values of a set of ConfigBase items, skipping null entries. Overloads
 * accept an enumerable, an enumerator, a read-only list, a whole array or an array range. The
 * enumerable and whole-array forms delegate to the enumerator and range forms. A null enumerable,
 * enumerator or array yields 0.
 */
using System.Collections.Generic;

/// <summary>
/// Support methods for observable objects.
/// </summary>
// ObservableObjectEx
internal static partial class ConfigEnumerable<T0> where T0 : class, ConfigBase
{
  // GetListRevision
  public static int Sum( IEnumerable<T0> items )
  {
    if( items == null )
    {
      return 0;
    }
    return Sum( items.GetEnumerator() );
  }

  // GetListRevision
  public static int Sum( [Borrowed] IEnumerator<T0> items )
  {
    if( items == null )
    {
      return 0;
    }

    int revision = 0;

    // The caller keeps ownership of the enumerator; this loop only advances it through
    // EnumeratorHelper.
    while( EnumeratorHelper.MoveNext<T0>( items ) )
    {
      T0 item = items.Current;
      if( item != null )
      {
        revision += item.Revision;
      }
    }

    return revision;
  }

  // GetListRevision
  public static int Sum( IReadOnlyList<T0> items )
  {
    // This overload has no null check, so items must not be null.
    int revision = 0;

    for( int i = 0; i < items.Length; i++ )
    {
      T0 item = items.GetAt( i );
      if( item != null )
      {
        revision += item.Revision;
      }
    }
    return revision;
  }

  // GetListRevision
  public static int Sum( T0[] items )
  {
    if( items == null )
    {
      return 0;
    }
    return Sum( items, 0, items.Length );
  }

  // GetListRevision
  public static int Sum( [ArrayParam] T0[] items, int offset, int count )
  {
    int revision = 0;

    // Reads items[offset] through items[offset + count - 1]; for offset 2 and count 3 that is
    // indices 2, 3 and 4, so the range must lie within the array.
    for( int i = 0; i < count; i++ )
    {
      T0 item = items[i + offset];
      if( item != null )
      {
        revision += item.Revision;
      }
    }

    return revision;
  }
}
