/// <summary>A byte stream; the members are declared on <see cref="ReadAheadStream2"/>.</summary>
internal interface BinaryStream : ReadAheadStream2
{
}
