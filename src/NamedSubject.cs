/// <summary>
/// Holds a short name, a JobPriority fixed at construction and a domain that starts as the task
/// pool's default group. Name joins the domain name, a dot and the short name, computing this on
/// first use and caching it. Assigning a different Domain clears the cache, and assigning null
/// restores the default group.
/// </summary>
internal abstract class NamedSubject : ILinkable
{
  private readonly JobPriority scope;
  private string fullName;
  private IContext domain;
  private readonly string name;

  /// <summary>
  /// Execution context.
  /// </summary>
  public JobPriority Priority
  {
    get
    {
      return this.scope;
    }
  }

  /// <summary>
  /// The domain in which context was created.
  /// </summary>
  public IContext Domain
  {
    get
    {
      return this.domain;
    }
    set
    {
      if( this.domain == value )
      {
        return;
      }

      if( value == null )
      {
        this.domain = TaskPool.GetInstance().DefaultGroup;
      }
      else
      {
        this.domain = value;
      }

      this.fullName = null;
    }
  }

  public string Name
  {
    get
    {
      if( this.fullName == null )
      {
        this.fullName = TextBuilder.ConcatThree( this.domain.Name, ".", this.name );
      }

      return this.fullName;
    }
  }

  protected NamedSubject( string name, JobPriority scope )
  {
    this.name = name;
    this.scope = scope;
    this.domain = TaskPool.GetInstance().DefaultGroup;
  }
}
