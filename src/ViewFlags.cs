[System.Flags]
internal enum ViewFlags
{
    None = 0,
}
