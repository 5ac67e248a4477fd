internal class ConfigList
{
}
