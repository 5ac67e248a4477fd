/*
 * Abstract work item: derived classes implement Execute and may override the empty Prepare and
 * Begin hooks.
 */
using System;

internal abstract class Callback : DisposableBase, IWorkItem, Disposable, IDisposableResource, IDisposable
{
  // TaskHandler
  public abstract void Execute( RunContext context );

  [Hook]
  // TaskLauch
  public virtual void Prepare()
  {
  }

  [Hook]
  public virtual void Begin()
  {
  }

  protected Callback() : base( false )
  {
  }
}
