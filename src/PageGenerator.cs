using System.Collections.Generic;
using System.IO;

/// <summary>
/// Writes one documentation page per item: the subclass names the page of an item, its title,
/// and writes its text; problems found on the way are collected in <see cref="Errors"/>.
/// </summary>
internal abstract class PageGenerator<T> where T : class
{
    private readonly ErrorCollector errors = new ErrorCollector();

    /// <summary>The warnings and errors reported while pages were written.</summary>
    public ErrorCollector Errors => errors;

    /// <summary>The path of the page of <paramref name="item"/>, relative to the output folder and without extension.</summary>
    protected abstract string GetPagePath(T item);

    /// <summary>Writes the page of <paramref name="item"/> to <paramref name="output"/>; returns the id of the page.</summary>
    protected abstract string WritePage(T item, [Borrowed] Base85Encoding output, FilePath path);

    protected abstract string GetTitle(T item);

    /// <summary>
    /// Writes the page of each item to a file under <paramref name="folder"/>; returns the title
    /// of each page written, by page id.
    /// </summary>
    public IDictionary<string, string> WritePages(IEnumerable<T> items, FilePath folder, string extension = ".adoc")
    {
        var titles = new Dictionary<string, string>();
        foreach (T item in items)
        {
            FilePath path = folder.Combine(FilePath.ParseText(GetPagePath(item) + extension));
            var text = new MemoryTextStream(1024L);
            string id;
            try
            {
                id = WritePage(item, text, path);
                text.Flush();
                string file = path.ToString();
                string directory = Path.GetDirectoryName(file);
                if (!string.IsNullOrEmpty(directory))
                    Directory.CreateDirectory(directory);
                File.WriteAllText(file, text.ToString());
            }
            finally
            {
                text.Dispose();
            }
            titles[id] = GetTitle(item);
        }
        return titles;
    }
}
