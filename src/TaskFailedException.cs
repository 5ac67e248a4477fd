internal sealed class TaskFailedException : TinmanException
{
  // TaskProcessException
  [Factory]
  public static TaskFailedException Create( string a, ErrorInfo b )
  {
    // Every instance carries the same fixed message; only a and b vary.
    return new TaskFailedException( a, "Task has failed.", b );
  }

  private TaskFailedException( string a, string b, ErrorInfo x ) : base( a, b, x )
  {
  }
}
