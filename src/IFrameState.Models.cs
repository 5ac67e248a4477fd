/// <summary>The parts of a material parameter under the names the model readers and writers use.</summary>
internal partial interface IFrameState
{
    /// <summary>The texture channel sampled (0 to 3); same as <see cref="Mode"/>.</summary>
    int Channel
    {
        get => Mode;
        set => Mode = value;
    }

    /// <summary>Same as <see cref="Mode"/>, as the file header stores it.</summary>
    int Mapping
    {
        get => Mode;
        set => Mode = value;
    }

    /// <summary>Same as <see cref="Texture"/>.</summary>
    IScopeNode Map
    {
        get => Texture;
        set => Texture = value;
    }

    /// <summary>Same as <see cref="Texture"/>.</summary>
    IScopeNode TextureSource => Texture;

    /// <summary>Same as <see cref="Flags"/>.</summary>
    SymbolKinds MapFlags => Flags;
}
