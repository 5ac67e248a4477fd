internal abstract class ConfigNode
{
}
