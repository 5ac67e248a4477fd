using CodeX;

namespace Hello
{
  /// <summary>
  ///   Says hello.
  /// </summary>
  public class Greeter
  {
    /// <summary>
    ///   Adds two numbers.
    /// </summary>
    /// <param name="a">The first number.</param>
    /// <param name="b">The second number.</param>
    /// <returns>The sum.</returns>
    public int Add(int a, int b)
    {
      return a + b;
    }
  }
}
