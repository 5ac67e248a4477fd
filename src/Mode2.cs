/// <summary>The kind of native surface a binding targets.</summary>
internal enum Mode2
{
    None,
    Window
}
