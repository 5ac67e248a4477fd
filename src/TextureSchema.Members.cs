internal sealed partial class TextureSchema
{
    /// <summary>The class of constant-color textures.</summary>
    internal ClassType Color => SymbolOfConstant;

    /// <summary>The class of textures held as an encoded texel stream.</summary>
    internal ClassType Texels => SymbolOfTxb;

    /// <summary>The class of textures whose channels are swizzled.</summary>
    internal ClassType ChannelRemap => SymbolOfSwizzle;
}
