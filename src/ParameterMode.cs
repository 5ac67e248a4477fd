/// <summary>
/// How a parameter is passed; Value (0) is the default kind, This marks the receiver of an
/// extension method.
/// </summary>
internal enum ParameterMode
{
    Value = 0,
    ByValue = 0,
    Ref = 1,
    Out = 2,
    This = 3,
}
