internal abstract partial class ReadSkipFilter
{
    ConfigValue IFactory.ToConfig() => ToConfigValue();
}
