internal class Context
{
}
