/// <summary>An application built from a settings value, such as a widget application.</summary>
internal interface IWorkspace : IFactory
{
}
