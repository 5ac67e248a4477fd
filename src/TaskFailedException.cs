internal sealed class TaskFailedException : TinmanException
{
  // TaskProcessException
  [Factory]
  public static TaskFailedException Create( string component, ErrorInfo cause )
  {
    // Every instance carries the same fixed message; only component and cause vary.
    return new TaskFailedException( component, "Task has failed.", cause );
  }

  private TaskFailedException( string component, string message, ErrorInfo cause ) : base( component, message, cause )
  {
  }
}
