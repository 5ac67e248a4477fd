internal abstract partial class BlockMapBase
{
    public bool ajnc => IsAlive;

    public bool ajnd => IsOpen;

    public FilePath ajng => LockMode;
}
