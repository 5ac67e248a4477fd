/*
 * Rewrites the source list of one add_library or add_executable call in the nearest CMakeLists.txt
 * above the workspace path (CMakeLists.Full.txt when full is set), for C++ targets only.
 * UpdateCMakeSources scans the file with a small whitespace-based tokenizer made of
 * FindNextKeyword, MatchToken, SkipToken and SkipWhitespace. When a call's first argument equals
 * the project path name with the target suffix appended, BuildSourceList supplies the replacement
 * text. That list holds the header and definitions files of generated items, which must exist on
 * disk, plus .h, .hpp and .cpp files under the target directory that the filter does not allow by
 * name, sorted with .cpp files first. The file is written back only when its text changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class CMakeSourceUpdater : ProjectUpdateBase
{
    public void UpdateCMakeSources(Project project, BuildTarget target, bool splitInternals, bool full)
    {
        // Only C++ targets are updated; any other language returns at once.
        if (target.LanguageHandler.aibb != "C++")
            return;
        FilePath cmakeFile;
        // A null result from FindAncestor leaves everything untouched.
        if ((cmakeFile = PathExtensions.FindAncestor(project.OwnerWorkspace.Load(null).NormalForm, full ? "CMakeLists.Full.txt" : "CMakeLists.txt")) == null)
            return;
        string file = PathExtensions.ReadAllText(cmakeFile, null, false);
        // The name to match is the project path's name with the target suffix appended, compared
        // exactly, including case, against the call's first argument.
        string targetName = project.ProjectPath.aidf.AppendToName(target.Suffix.aidf).ToString();
        int startIndex = 0;
        string t;
        // Each pass moves startIndex just past the earliest remaining keyword; the loop ends when
        // neither keyword occurs again or once the first matching call is handled.
        while ((t = FindNextKeyword(file, ref startIndex, new string[2]
        {
            "add_library",
            "add_executable"
        })) != null)
        {
            SkipWhitespace(file, ref startIndex);
            if (MatchToken(file, ref startIndex, new string[1]
            {
                "("
            }) == null)
                throw SyntaxError(startIndex);
            SkipWhitespace(file, ref startIndex);
            int tokenStart = startIndex;
            SkipToken(file, ref startIndex);
            // Non-matching calls fall through, and the scan resumes after their name token.
            if (!(targetName != file.Substring(tokenStart, startIndex - tokenStart)))
            {
                if (t == "add_library")
                {
                    // Library calls must give SHARED or STATIC right after the name, and
                    // MatchToken throws when neither is there; that word stays in the file, since
                    // the replaced range starts after it.
                    SkipWhitespace(file, ref startIndex);
                    if (MatchToken(file, ref startIndex, new string[2]
                    {
                        "SHARED",
                        "STATIC"
                    }) == null)
                        throw SyntaxError(startIndex);
                }
                // listStart marks the text right after the name (or the library type); everything
                // from here through the closing parenthesis is replaced.
                int listStart = startIndex;
                string str;
                // Tokens are whitespace-delimited, so the closing parenthesis must stand alone: in
                // "b.cpp)" the token is "b.cpp)" and scanning goes on. Reaching the end of the
                // text yields an empty token, which raises a syntax error.
                do
                {
                    SkipWhitespace(file, ref startIndex);
                    tokenStart = startIndex;
                    SkipToken(file, ref startIndex);
                    str = file.Substring(tokenStart, startIndex - tokenStart);
                    if (str == string.Empty)
                        throw SyntaxError(startIndex);
                }
                while (str != ")");

                int listEnd = startIndex;
                // BuildSourceList starts with a newline and eight spaces and ends each path the
                // same way, so files a.cpp and b.h give "\n        a.cpp\n        b.h\n        )".
                // A null list concatenates as empty text.
                string updated = file.Substring(0, listStart) + BuildSourceList(project, target, full) + ")" + file.Substring(listEnd);
                // Identical text means the list is already current, so the file is not rewritten.
                if (updated == file)
                    break;

                PathExtensions.WriteAllText(cmakeFile, updated, SingleByteEncoding.Windows1252, false);
                // Only the first call whose name matches is updated.
                break;
            }
        }
    }

    private CMakeSourceUpdater()
    {
    }

    /// <summary>
    /// Picks the header path (primary true) or the definitions path of an item, makes it relative
    /// to the target directory, appends that back onto the directory and normalises the result.
    /// </summary>
    private static FilePath GetRelativeSourcePath(Project project, BuildTarget target, ElementFilter filter, DeclarationBase item, bool primary, bool full)
    {
        FilePath targetDir = target.ResolvePath(project, full);
        FilePath fileName = primary ? filter.HeaderPath(item, false) : filter.DefinitionsPath(item, false);
        return targetDir.AppendPath(PathExtensions.MakeRelative(fileName, targetDir, false, true)).NormalForm;
    }

    [HotPath]
    private static string FindNextKeyword(string text, ref int position, params string[] keywords)
    {
        // Every keyword is searched from position and the smallest index wins; on a tie the
        // keyword listed first keeps it, since the test is strictly less. With add_executable at
        // 40 and add_library at 120, the result is add_executable and position becomes 54, just
        // past it.
        int nearest = int.MaxValue;
        string found = null;
        foreach (string str in keywords)
        {
            int index;
            if ((index = text.IndexOf(str, position)) >= 0 && index < nearest)
            {
                nearest = index;
                found = str;
            }
        }
        // Null means no keyword remains after position, and position is then left unchanged.
        if (nearest == int.MaxValue || found == null)
            return null;
        position = nearest + found.Length;
        return found;
    }

    /// <summary>
    /// Returns null when the target's code generator is not an ElementFilter; otherwise every path
    /// is made relative to the parent folder of the workspace path and written with forward
    /// slashes.
    /// </summary>
    private static string BuildSourceList(Project project, BuildTarget target, bool full)
    {
        ElementFilter filter;
        if ((filter = target.CreateCodeGenerator(project, full) as ElementFilter) == null)
            return null;
        List<string> list = new List<string>();
        DeclarationBase[] items = project.Items;

        FilePath root = project.OwnerWorkspace.Load(null).NormalForm.GetParentFolder();
        foreach (DeclarationBase item in items)
        {
            if (ElementFilter.IsGenerated(item))
            {
                FilePath path = GetRelativeSourcePath(project, target, filter, item, true, full);
                // A generated item whose header is missing aborts the whole update with an
                // exception, before the CMake file is touched.
                if (!PathExtensions.IsFile(path))
                    throw new Exception("File not found: " + path?.ToString());

                list.Add(PathExtensions.MakeRelative(path, root, false, true).ToString().Replace('\\', '/'));
                // Items with a definitions file add that file too, under the same existence check.
                if (ElementFilter.HasDefinitionsFile(item))
                {
                    path = GetRelativeSourcePath(project, target, filter, item, false, full);
                    if (!PathExtensions.IsFile(path))
                        throw new Exception("File not found: " + path?.ToString());

                    list.Add(PathExtensions.MakeRelative(path, root, false, true).ToString().Replace('\\', '/'));
                }
            }
        }
        // The target directory is searched recursively; files ending in .h, .hpp or .cpp that the
        // filter does not allow by name are added, skipping any path already in the list.
        foreach (string file in Directory.GetFiles(target.ResolvePath(project, full).ToString(), "*.*", SearchOption.AllDirectories).Where(IsSourceOrHeader).Where(path => !filter.IsNameAllowed(path)).ToArray())
        {
            string str = PathExtensions.MakeRelative(FilePath.ParseText(file), root, false, true).ToString().Replace('\\', '/');
            if (!list.Contains(str))
                list.Add(str);
        }
        // Sorting puts .cpp files first; Aggregate then joins the paths, starting from a newline
        // and indent.
        list.Sort(CompareSourceFirst);
        return list.Aggregate("\n        ", AppendPathLine);
    }

    /// <summary>
    /// Tries the tokens in order and returns the first that appears at position character by
    /// character, moving position past it. The length check keeps the comparison inside the text,
    /// and when no token matches a syntax error carrying the offset is thrown.
    /// </summary>
    private static string MatchToken(string text, ref int position, params string[] tokens)
    {
        foreach (string str in tokens)
        {
            if (position + str.Length <= text.Length)
            {
                int end = position;
                foreach (char ch in str)
                {
                    if (text[end] == ch)
                        ++end;
                    else
                    {
                        end = -1;
                        break;
                    }
                }
                if (end >= 0)
                {
                    position = end;
                    return str;
                }
            }
        }
        throw SyntaxError(position);
    }

    /// <summary>
    /// Advances to the next whitespace character or the end of the text; the run is empty when
    /// position already sits on whitespace or at the end.
    /// </summary>
    private static void SkipToken(string text, ref int position)
    {
        while (position < text.Length && !char.IsWhiteSpace(text[position]))
            ++position;
    }

    private static void SkipWhitespace(string text, ref int position)
    {
        while (position < text.Length && char.IsWhiteSpace(text[position]))
            ++position;
    }

    private static Exception SyntaxError(int offset) => new Exception("Syntax error at offset: " + offset.ToString());

    private static bool IsSourceOrHeader(string path) => path.EndsWith(".h") || path.EndsWith(".hpp") || path.EndsWith(".cpp");

    /// <summary>
    /// bool.CompareTo ranks false below true, so a.cpp against a.h gives 1, negated to -1, putting
    /// a.cpp first; two files of the same kind fall back to string.CompareTo.
    /// </summary>
    private static int CompareSourceFirst(string a, string b)
    {
        int order;
        return ((order = a.EndsWith(".cpp").CompareTo(b.EndsWith(".cpp"))) != 0) ? -order : a.CompareTo(b);
    }

    /// <summary>
    /// Adds a path and the newline plus eight-space indent that precedes the next entry or the
    /// closing parenthesis.
    /// </summary>
    private static string AppendPathLine(string text, string path) => text + path + "\n        ";

    /// <summary>
    /// The constructor is private, so callers go through this shared instance.
    /// </summary>
    internal static readonly CMakeSourceUpdater Instance = new CMakeSourceUpdater();
}
