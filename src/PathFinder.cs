/// <summary>
/// Holds a folder path and an optional name filter, both fixed by the constructor.
/// PathExtensions.Find builds it, swapping a file path for its parent and searching that folder for
/// the file's own name. Each lookup lists the folder again through PathExtensions with links
/// traversed, so nothing is cached. Find methods return null when there is no match, and Require
/// methods throw ArchiveIoException instead.
/// </summary>
internal sealed class PathFinder
{
    private FilePath path;
    private string name;

    public FilePath[] GetDirectories ()
    {
        return PathExtensions.ListDirectories (path, name, true);
    }

    public FilePath RequireDirectory ()
    {
        FilePath directory = FindDirectory ();
        // A null name means any entry matched, so the message drops the quoted name.
        if (directory == null)
            throw ArchiveIoException.ForFileErrorText ("PathFinder.Directory", path,
                  name == null
                        ? "No directory in path"
                        : TextBuilder.CreateParser ("No such directory in path: '#'").Format (name, default (TextEscaper)));

        return directory;
    }

    public FilePath FindDirectory ()
    {
        FilePath[] directories = PathExtensions.ListDirectories (path, name, true);
        // The first entry in the service's listing order wins, even when several match.
        if (directories.Length != 0)
            return directories[0];

        return null;
    }

    public FilePath RequireFile ()
    {
        FilePath file = FindFile ();
        if (file == null)
            throw ArchiveIoException.ForFileErrorText ("PathFinder.File", path,
                  name == null
                        ? "No file in path"
                        : TextBuilder.CreateParser ("No such file in path: '#'").Format (name, default (TextEscaper)));

        return file;
    }

    public FilePath FindFile ()
    {
        FilePath[] files = PathExtensions.ListFiles (path, name, true);
        if (files.Length != 0)
            return files[0];

        return null;
    }

    public FilePath[] GetFiles ()
    {
        return PathExtensions.ListFiles (path, name, true);
    }

    internal PathFinder (FilePath path, string name)
    {
        this.path = path;
        this.name = name;
    }
}
