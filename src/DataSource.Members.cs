internal abstract partial class DataSource
{
    bool IFlagged.IsFlagged => IsFileBacked;
}
