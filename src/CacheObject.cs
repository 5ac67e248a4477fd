internal interface CacheObject
{
}
