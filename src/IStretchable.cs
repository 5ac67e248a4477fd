/// <summary>A vertex element target that writes the components to an attached stream.</summary>
internal interface IStretchable : IDrawable
{
    /// <summary>Attaches the target to a stream.</summary>
    void SetLine(BinaryStream stream);

    void Stretch(int x, int y = 0, int z = 0, int w = 0);

    void StretchF(float x, float y = 0f, float z = 0f, float w = 0f);
}
