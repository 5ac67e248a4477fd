/// <summary>The material identifiers whose weights the red, green, blue and alpha channels of a colour show.</summary>
internal struct ChannelLayout
{
    public int Red;
    public int Green;
    public int Blue;
    public int Alpha;
}
