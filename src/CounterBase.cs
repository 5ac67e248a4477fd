/*
 * Keeps a private count raised by Increment. TotalCount reports it plus ExtraCount, which
 * subclasses may override and which defaults to zero.
 */
using System.ComponentModel;

// ObservableObject
internal abstract class CounterBase : ConfigBase
{
  private int count;

  [Browsable( false )]
  public int TotalCount
  {
    get
    {
      return this.count + this.ExtraCount;
    }
  }

  [Hook]
  protected virtual int ExtraCount
  {
    get
    {
      return 0;
    }
  }

  protected void Increment()
  {
    this.count++;
  }
}
