internal interface ConfigBase
{
}
