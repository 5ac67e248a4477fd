internal interface ResolvedTexture
{
}
