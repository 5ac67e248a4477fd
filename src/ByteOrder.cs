internal enum ByteOrder
{
    LittleEndian = 0,
    LSB = LittleEndian,
    BigEndian = 1
}
