internal abstract partial class BlockMapBase
{
    public bool Readable => IsAlive;

    public bool Writable => IsOpen;

    public FilePath ajng => LockMode;
}
