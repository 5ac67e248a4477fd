internal class ConfigMessageFactory
{
}
