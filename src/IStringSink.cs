/// <summary>Receives text, piece by piece or line by line.</summary>
internal interface IStringSink
{
    void Write(string text);

    void WriteLine(string text);
}
