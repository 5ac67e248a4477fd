using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Rewrites the source list of one add_library or add_executable call in the nearest CMakeLists
/// file so it matches the generated files on disk.
/// </summary>
internal sealed class CMakeSourceUpdater : ProjectUpdateBase
{
    public void UpdateCMakeSources(Project a, BuildTarget b, bool x, bool y)
    {
        if (b.LanguageHandler.aibb != "C++")
            return;
        FilePath cmakeFile;
        // The full variant reads CMakeLists.Full.txt instead, and a missing file leaves nothing to
        // do.
        if ((cmakeFile = PathExtensions.FindAncestor(a.OwnerWorkspace.Load(null).NormalForm, y ? "CMakeLists.Full.txt" : "CMakeLists.txt")) == null)
            return;
        string file = PathExtensions.ReadAllText(cmakeFile, null, false);
        string targetName = a.ProjectPath.aidf.AppendToName(b.Suffix.aidf).ToString();
        int startIndex = 0;
        string t;
        // Only the first call whose target name matches is rewritten; the loop breaks after it
        // whether or not the text changed.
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
            int num1 = startIndex;
            SkipToken(file, ref startIndex);
            // The target name is the first whitespace-delimited token after "(", so a name glued
            // to "(" or quoted will not match.
            if (!(targetName != file.Substring(num1, startIndex - num1)))
            {
                if (t == "add_library")
                {
                    SkipWhitespace(file, ref startIndex);
                    // A matching add_library must name SHARED or STATIC next; any other form
                    // throws rather than guessing where the sources begin.
                    if (MatchToken(file, ref startIndex, new string[2]
                    {
                        "SHARED",
                        "STATIC"
                    }) == null)
                        throw SyntaxError(startIndex);
                }
                // The replaced span runs from just after the target name (or the library kind) up
                // to and including the closing ")", which is why ")" is added back below.
                int num2 = startIndex;
                string str;
                do
                {
                    SkipWhitespace(file, ref startIndex);
                    num1 = startIndex;
                    SkipToken(file, ref startIndex);
                    str = file.Substring(num1, startIndex - num1);
                    // An empty token means end of file was reached before ")", so the call is
                    // unterminated.
                    if (str == string.Empty)
                        throw SyntaxError(startIndex);
                }
                while (str != ")");

                int num3 = startIndex;
                // A null source list concatenates as empty, giving an empty call body.
                string file1 = file.Substring(0, num2) + BuildSourceList(a, b, y) + ")" + file.Substring(num3);
                // Writing only on change keeps the file timestamp unchanged when the list is
                // already current.
                if (file1 == file)
                    break;

                PathExtensions.WriteAllText(cmakeFile, file1, SingleByteEncoding.Windows1252, false);
                break;
            }
        }
    }

    private CMakeSourceUpdater()
    {
    }

    private static FilePath GetRelativeSourcePath(Project a, BuildTarget b, ElementFilter x, DeclarationBase y, bool primary, bool full)
    {
        FilePath targetDir = b.ResolvePath(a, full);
        FilePath fileName = primary ? x.HeaderPath(y, false) : x.DefinitionsPath(y, false);
        return targetDir.AppendPath(PathExtensions.MakeRelative(fileName, targetDir, false, true)).NormalForm;
    }

    [HotPath]
    private static string FindNextKeyword(string a, ref int b, params string[] x)
    {
        int y = int.MaxValue;
        string found = null;
        foreach (string str in x)
        {
            int num;
            if ((num = a.IndexOf(str, b)) >= 0 && num < y)
            {
                y = num;
                found = str;
            }
        }
        if (y == int.MaxValue || found == null)
            return null;
        b = y + found.Length;
        return found;
    }

    /// <summary>
    /// Lists generated files first (primary, then secondary where present), then any other .h, .hpp
    /// or .cpp under the target directory that the filter does not reject, without duplicates.
    /// </summary>
    private static string BuildSourceList(Project a, BuildTarget b, bool x)
    {
        ElementFilter filter;
        if ((filter = b.CreateCodeGenerator(a, x) as ElementFilter) == null)
            return null;
        List<string> list = new List<string>();
        DeclarationBase[] items = a.Items;

        FilePath root = a.OwnerWorkspace.Load(null).NormalForm.GetParentFolder();
        foreach (DeclarationBase item in items)
        {
            if (ElementFilter.IsGenerated(item))
            {
                FilePath path = GetRelativeSourcePath(a, b, filter, item, true, x);
                // Every generated file must already exist, so generation has to run before this
                // update.
                if (!PathExtensions.IsFile(path))
                    throw new Exception("File not found: " + path?.ToString());

                // Paths are made relative to the workspace root's parent and use forward slashes
                // as CMake expects.
                list.Add(PathExtensions.MakeRelative(path, root, false, true).ToString().Replace('\\', '/'));
                if (ElementFilter.HasDefinitionsFile(item))
                {
                    path = GetRelativeSourcePath(a, b, filter, item, false, x);
                    if (!PathExtensions.IsFile(path))
                        throw new Exception("File not found: " + path?.ToString());

                    list.Add(PathExtensions.MakeRelative(path, root, false, true).ToString().Replace('\\', '/'));
                }
            }
        }
        foreach (string file in Directory.GetFiles(b.ResolvePath(a, x).ToString(), "*.*", SearchOption.AllDirectories).Where(IsSourceOrHeader).Where(path => !filter.IsNameAllowed(path)).ToArray())
        {
            string str = PathExtensions.MakeRelative(FilePath.ParseText(file), root, false, true).ToString().Replace('\\', '/');
            if (!list.Contains(str))
                list.Add(str);
        }
        list.Sort(CompareSourceFirst);
        // Each path ends with a newline and eight spaces, so the closing ")" follows on its own
        // indented line.
        return list.Aggregate("\n        ", AppendPathLine);
    }

    /// <summary>
    /// Never returns null: when no candidate matches it throws, so the null checks of its callers
    /// are never reached.
    /// </summary>
    private static string MatchToken(string a, ref int b, params string[] x)
    {
        foreach (string str in x)
        {
            if (b + str.Length <= a.Length)
            {
                int num = b;
                foreach (char ch in str)
                {
                    if (a[num] == ch)
                        ++num;
                    else
                    {
                        num = -1;
                        break;
                    }
                }
                if (num >= 0)
                {
                    b = num;
                    return str;
                }
            }
        }
        throw SyntaxError(b);
    }

    private static void SkipToken(string a, ref int b)
    {
        while (b < a.Length && !char.IsWhiteSpace(a[b]))
            ++b;
    }

    private static void SkipWhitespace(string a, ref int b)
    {
        while (b < a.Length && char.IsWhiteSpace(a[b]))
            ++b;
    }

    private static Exception SyntaxError(int a) => new Exception("Syntax error at offset: " + a.ToString());

    private static bool IsSourceOrHeader(string a) => a.EndsWith(".h") || a.EndsWith(".hpp") || a.EndsWith(".cpp");

    /// <summary>
    /// Sorts .cpp files before headers, then ordinally within each group; for example "b.cpp" comes
    /// before "a.h".
    /// </summary>
    private static int CompareSourceFirst(string a, string b)
    {
        int num;
        return ((num = a.EndsWith(".cpp").CompareTo(b.EndsWith(".cpp"))) != 0) ? -num : a.CompareTo(b);
    }

    private static string AppendPathLine(string a, string b) => a + b + "\n        ";

    internal static readonly CMakeSourceUpdater Instance = new CMakeSourceUpdater();
}
