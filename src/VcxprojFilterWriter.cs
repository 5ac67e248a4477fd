/*
 * Keeps Visual Studio C++ project files in step with the generated code. UpdateProjectFiles sorts
 * each generated item's header and definitions file into header and source sets and maps each file
 * to a filter folder. Then, for every .vcxproj directly in the target directory,
 * UpdateVcxprojItems replaces its ClCompile and ClInclude entries, and WriteFiltersDocument
 * rebuilds the matching .filters file from scratch. Both writes go through SaveIfChanged, which
 * leaves a file alone when the new bytes equal the old.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

internal sealed class VcxprojFilterWriter : ProjectUpdateBase
{

    public void UpdateVcxprojFilters(Project project, BuildTarget target, bool splitInternals, bool generationPass)
    {
        // Targets whose language handler is not "C++" are skipped.
        if (target.LanguageHandler.aibb != "C++")
            return;
        UpdateProjectFiles(project, target, splitInternals, generationPass);
    }

    private VcxprojFilterWriter()
    {
    }

    /// <summary>
    /// Serialises the document in memory and compares the bytes with the file's through
    /// DefaultEquality. A missing file counts as empty, so a new file is written; any other read
    /// error propagates.
    /// </summary>
    private static void SaveIfChanged(string path, XmlDocument document)
    {
        byte[] existing;
        try
        {
            existing = File.ReadAllBytes(path);
        }
        catch (FileNotFoundException)
        {
            existing = new byte[0];
        }
        byte[] array;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            document.Save(memoryStream);
            memoryStream.Flush();
            array = memoryStream.ToArray();
            if (DefaultEquality<byte>.ArrayEquals(existing, array))
                return;
        }
        File.WriteAllBytes(path, array);
    }

    /// <summary>
    /// Detaches each node from its parent; a null list does nothing, and a node with no parent is
    /// skipped.
    /// </summary>
    private static void RemoveNodes(XmlNodeList nodes)
    {
        if (nodes == null)
            return;
        foreach (XmlNode oldChild in nodes)
        {
            XmlNode parentNode;
            if ((parentNode = oldChild.ParentNode) != null)
                parentNode.RemoveChild(oldChild);
        }
    }

    /// <summary>
    /// Collects headers and sources relative to the target directory, and maps
    /// each file to a filter folder taken from the declaring type's path below the project target.
    /// </summary>
    private static void UpdateProjectFiles(Project project, BuildTarget target, bool splitInternals, bool generationPass)
    {
        string targetDir = target.ResolvePath(project, generationPass).ToString();
        ElementFilter filter;
        if ((filter = target.CreateCodeGenerator(project, generationPass) as ElementFilter) == null)
            return;
        // Sorted sets keep project entries in order and drop duplicates; set collects folder names
        // for the Filter elements, and dictionary maps each relative file path to its folder.
        ISet<string> headers = new SortedSet<string>();
        ISet<string> sources = new SortedSet<string>();
        DeclarationBase[] items = project.Items;
        ISet<string> set = new SortedSet<string>();
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (DeclarationBase item in items)
        {
            if (ElementFilter.IsGenerated(item))
            {
                // The folder is the containing type's name with the first start parts removed,
                // joined by backslashes: with a target depth of 2 and name parts A, B, Geo,
                // Shapes, the folder is Geo\Shapes. A type at the target's own depth gives an
                // empty folder.
                int start = project.Target.aidf.Depth;
                string folder;
                // With splitInternals set, non-public items go under "_Internals" and their primary file is
                // left out of the project.
                if (!splitInternals || item.IsPublic)
                {
                    Context path = item.ContainingType.Names.aidf;
                    path = path.SubName(start, path.Depth - start);
                    folder = path.JoinWith("\\");
                }
                else
                    folder = "_Internals";
                // The folder is recorded even when the item's primary file is left out.
                set.Add(folder);
                if (!splitInternals || item.IsPublic)
                {
                    // Keys drop targetDir plus one separator character, so every generated path
                    // must lie inside targetDir: with targetDir C:\out and header
                    // C:\out\Geo\Point.h, the key is Geo\Point.h.
                    string key = filter.HeaderPath(item, false).ToString().Substring(targetDir.Length + 1);
                    dictionary[key] = folder;
                    headers.Add(key);
                }
                // In the split mode every remaining definitions file goes under _Internals, public
                // or not.
                if (ElementFilter.HasDefinitionsFile(item))
                {
                    if (splitInternals)
                    {
                        // With splitInternals set, a secondary file of an item with children is skipped
                        // entirely, with no folder and no project entry.
                        if (item.HasChildren)
                            continue;
                        folder = "_Internals";
                    }
                    string key = filter.DefinitionsPath(item, false).ToString().Substring(targetDir.Length + 1);
                    dictionary[key] = folder;
                    // Definitions files of items with children are listed as headers, all others
                    // as sources.
                    if (item.HasChildren)
                        headers.Add(key);
                    else
                        sources.Add(key);
                }
            }
        }
        // Only project files directly in targetDir are touched. Each gets fresh copies of the
        // sets, since UpdateVcxprojItems adds kept entries to the sets it receives; the keep
        // predicate accepts files the filter does not allow by name.
        foreach (string file in Directory.GetFiles(targetDir, "*.vcxproj"))
        {
            UpdateVcxprojItems(file, new SortedSet<string>(sources), new SortedSet<string>(headers), path => !filter.IsNameAllowed(path));
            WriteFiltersDocument(file + ".filters", set, dictionary);
        }
    }

    /// <summary>
    /// compileItems receives ClCompile paths and includeItems ClInclude paths. When keep is given, existing entries that keep
    /// accepts, or whose path starts with "..", are kept by adding them to those sets before all
    /// old entries are removed.
    /// </summary>
    internal static void UpdateVcxprojItems(string projectFile, ISet<string> compileItems, ISet<string> includeItems, ItemFilterDelegate keep = null)
    {
        if (!File.Exists(projectFile))
            return;
        XmlDocument xmlDocument = new XmlDocument();
        // With no resolver, loading fetches no external DTDs or entities.
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(projectFile);
        XmlElement documentElement;
        if ((documentElement = xmlDocument.DocumentElement) == null)
            return;
        // The MSBuild default namespace must be bound to a prefix for these XPath queries to
        // match.
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
        nsmgr.AddNamespace("msb", "http://schemas.microsoft.com/developer/msbuild/2003");
        XmlElement xmlElement;
        // Existing entries are read before any removal, since the removal loses them.
        if (keep != null)
        {
            XmlNodeList xmlNodeList;
            if ((xmlNodeList = xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClCompile/@Include", nsmgr)) != null)
            {
                foreach (XmlAttribute xmlAttribute in xmlNodeList)
                {
                    string str = xmlAttribute.Value;
                    if (keep(str) || str.StartsWith(".."))
                        compileItems.Add(str);
                }
            }
            if ((xmlNodeList = xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClInclude/@Include", nsmgr)) != null)
            {
                foreach (XmlAttribute xmlAttribute in xmlNodeList)
                {
                    string str = xmlAttribute.Value;
                    if (keep(str) || str.StartsWith(".."))
                        includeItems.Add(str);
                }
            }
        }
        // All ClCompile and ClInclude elements go first, then every empty ItemGroup; this order
        // lets groups emptied by the first two removals be dropped too.
        RemoveNodes(xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClCompile", nsmgr));
        RemoveNodes(xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClInclude", nsmgr));
        RemoveNodes(xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup[count(*)=0]", nsmgr));
        // For each non-empty set, a new ItemGroup is appended at the end of the Project element,
        // listing items in the set's enumeration order; a null or empty set adds no group.
        if (compileItems != null && compileItems.Count > 0)
        {
            // Elements are created in the MSBuild namespace so they join the document's default
            // namespace instead of serialising with an empty one.
            xmlElement = xmlDocument.CreateElement("ItemGroup", "http://schemas.microsoft.com/developer/msbuild/2003");
            documentElement.AppendChild(xmlElement);
            foreach (string str in compileItems)
            {
                XmlElement element = xmlDocument.CreateElement("ClCompile", "http://schemas.microsoft.com/developer/msbuild/2003");
                XmlAttribute attribute = xmlDocument.CreateAttribute("Include");
                attribute.Value = str;
                element.Attributes.Append(attribute);
                xmlElement.AppendChild(element);
            }
        }
        if (includeItems != null && includeItems.Count > 0)
        {
            xmlElement = xmlDocument.CreateElement("ItemGroup", "http://schemas.microsoft.com/developer/msbuild/2003");
            documentElement.AppendChild(xmlElement);
            foreach (string str in includeItems)
            {
                XmlElement element = xmlDocument.CreateElement("ClInclude", "http://schemas.microsoft.com/developer/msbuild/2003");
                XmlAttribute attribute = xmlDocument.CreateAttribute("Include");
                attribute.Value = str;
                element.Attributes.Append(attribute);
                xmlElement.AppendChild(element);
            }
        }
        SaveIfChanged(projectFile, xmlDocument);
    }

    internal static void WriteFiltersDocument(
      string path,
      IEnumerable<string> folders,
      IEnumerable<KeyValuePair<string, string>> fileFolders)
    {
        // Builds the filters file from scratch rather than editing the existing one; Filter
        // entries and file entries all go into a single ItemGroup.
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null));
        XmlElement xmlElement = xmlDocument.CreateElement("Project");
        xmlElement.SetAttribute("ToolsVersion", "4.0");
        xmlElement.SetAttribute("xmlns", "http://schemas.microsoft.com/developer/msbuild/2003");
        xmlDocument.AppendChild(xmlElement);
        // xmlElement is reassigned to the new ItemGroup, so everything below is added to it rather
        // than to Project.
        xmlElement.AppendChild(xmlElement = xmlDocument.CreateElement("ItemGroup"));
        foreach (string str in folders)
        {
            // Blank folder names, such as the empty one from a type at the target's own depth, get
            // no Filter entry.
            if (!string.IsNullOrWhiteSpace(str))
            {
                XmlElement element = xmlDocument.CreateElement("Filter");
                element.SetAttribute("Include", str);
                // The identifier is the MD5 hash of the folder name's UTF-8 bytes turned into a
                // Guid, so a folder keeps the same identifier on every run, and an unchanged
                // layout saves to identical bytes.
                byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
                XmlElement xmlElement1 = xmlDocument.CreateElement("UniqueIdentifier");
                xmlElement1.InnerText = "{" + new Guid(hash).ToString() + "}";
                element.AppendChild(xmlElement1);
                xmlElement.AppendChild(element);
            }
        }
        foreach (KeyValuePair<string, string> keyValuePair in fileFolders)
        {
            XmlElement element;
            // Only a .cpp suffix makes a ClCompile entry; any other suffix gives ClInclude.
            if (keyValuePair.Key.EndsWith(".cpp"))
                element = xmlDocument.CreateElement("ClCompile");
            else
                element = xmlDocument.CreateElement("ClInclude");
            element.SetAttribute("Include", keyValuePair.Key);
            // A blank folder leaves the file without a Filter child.
            if (!string.IsNullOrWhiteSpace(keyValuePair.Value))
            {
                XmlElement xmlElement1 = xmlDocument.CreateElement("Filter");
                xmlElement1.InnerText = keyValuePair.Value;
                element.AppendChild(xmlElement1);
            }
            xmlElement.AppendChild(element);
        }
        SaveIfChanged(path, xmlDocument);
    }

    /// <summary>
    /// The constructor is private, so this is the instance callers use.
    /// </summary>
    public static readonly VcxprojFilterWriter Instance = new VcxprojFilterWriter();

    /// <summary>
    /// Predicate UpdateVcxprojItems uses to decide which existing project entries to keep.
    /// </summary>
    internal delegate bool ItemFilterDelegate(string path);
}
