sealed partial class CachedFile
{
    [Borrowed] FixedSizeBuffer ncache;
}
