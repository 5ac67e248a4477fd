internal abstract partial class TextureCubeBase
{
    int IRasterNode.Resolution => Size;
}
