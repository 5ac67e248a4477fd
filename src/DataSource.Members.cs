internal abstract partial class DataSource
{
    bool IFlagged.IsFlagged => IsFileBacked;

    FilePath ErrorContext.ajng => Location;

    ConfigValue IFactory.ToConfig() => ToConfigValue();
}
