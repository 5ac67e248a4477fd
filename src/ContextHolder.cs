/// <summary>
///   Base class of objects that belong to a project file.
/// </summary>
internal class ContextHolder : ObjectBase
{
  /// <summary>
  ///   Returns the <see cref="ProjectFile"/> of this node.
  /// </summary>
  /// <value>[not-null] The <see cref="ProjectFile"/> of this node.</value>
  [Export]
  public ProjectFile Context => (this.ProjectFileOrNull ?? throw ContextErrors.MissingContext(this));

  /// <summary>
  ///   Initializes a new instance of the <see cref="ContextHolder"/> class.
  /// </summary>
  public ContextHolder()
  {
  }
}
