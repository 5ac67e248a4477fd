internal class ConfigState
{
}
