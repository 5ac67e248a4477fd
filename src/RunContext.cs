// ThreadTag
internal sealed partial class RunContext
{
  /// <summary>
  /// The job whose thread got this context; IsOwnerRunning is true once that job's state is above
  /// 0.
  /// </summary>
  public readonly Job Owner;
  public readonly object State;

  public bool IsOwnerRunning
  {
    get
    {
      return this.Owner.IsRunning;
    }
  }

  // ThreadTag
  internal RunContext( Job owner, object state )
  {
    this.Owner = owner;
    this.State = state;
  }
}
