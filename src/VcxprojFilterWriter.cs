using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

internal sealed class VcxprojFilterWriter : ProjectUpdateBase
{

    /// <summary>
    /// Does nothing for targets whose language is not C++.
    /// </summary>
    public void UpdateVcxprojFilters(Project a, BuildTarget b, bool x, bool y)
    {
        if (b.LanguageHandler.aibb != "C++")
            return;
        UpdateProjectFiles(a, b, x, y);
    }

    private VcxprojFilterWriter()
    {
    }

    /// <summary>
    /// A missing file counts as empty content, so it is always written. The file is left untouched
    /// when the serialized bytes are equal, which keeps timestamps stable.
    /// </summary>
    private static void SaveIfChanged(string a, XmlDocument b)
    {
        byte[] a1;
        try
        {
            a1 = File.ReadAllBytes(a);
        }
        catch (FileNotFoundException)
        {
            a1 = new byte[0];
        }
        byte[] array;
        using (MemoryStream memoryStream = new MemoryStream())
        {
            b.Save(memoryStream);
            memoryStream.Flush();
            array = memoryStream.ToArray();
            if (DefaultEquality<byte>.ArrayEquals(a1, array))
                return;
        }
        File.WriteAllBytes(a, array);
    }

    private static void RemoveNodes(XmlNodeList a)
    {
        if (a == null)
            return;
        // Nodes are removed one by one through their parents; a node already detached is skipped.
        foreach (XmlNode oldChild in a)
        {
            XmlNode parentNode;
            if ((parentNode = oldChild.ParentNode) != null)
                parentNode.RemoveChild(oldChild);
        }
    }

    /// <summary>
    /// Collects headers (items1) and sources (items2) relative to the target directory, and maps
    /// each file to a filter folder taken from the declaring type's path below the project target.
    /// </summary>
    private static void UpdateProjectFiles(Project a, BuildTarget b, bool x, bool y)
    {
        string str1 = b.ResolvePath(a, y).ToString();
        ElementFilter filter;
        if ((filter = b.CreateCodeGenerator(a, y) as ElementFilter) == null)
            return;
        ISet<string> items1 = new SortedSet<string>();
        ISet<string> items2 = new SortedSet<string>();
        DeclarationBase[] items = a.Items;
        ISet<string> set = new SortedSet<string>();
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (DeclarationBase item in items)
        {
            if (ElementFilter.IsGenerated(item))
            {
                int start = a.Target.aidf.Depth;
                string str2;
                // With x set, non-public items go under "_Internals" and their primary file is
                // left out of the project.
                if (!x || item.IsPublic)
                {
                    Context path = item.ContainingType.Names.aidf;
                    path = path.SubName(start, path.Depth - start);
                    str2 = path.JoinWith("\\");
                }
                else
                    str2 = "_Internals";
                set.Add(str2);
                if (!x || item.IsPublic)
                {
                    // The substring drops the target directory and its separator, so keys are
                    // relative to it.
                    string key = filter.HeaderPath(item, false).ToString().Substring(str1.Length + 1);
                    dictionary[key] = str2;
                    items1.Add(key);
                }
                if (ElementFilter.HasDefinitionsFile(item))
                {
                    if (x)
                    {
                        // With x set, a secondary file of an item with children is skipped
                        // entirely, with no folder and no project entry.
                        if (item.HasChildren)
                            continue;
                        str2 = "_Internals";
                    }
                    string key = filter.DefinitionsPath(item, false).ToString().Substring(str1.Length + 1);
                    dictionary[key] = str2;
                    if (item.HasChildren)
                        items1.Add(key);
                    else
                        items2.Add(key);
                }
            }
        }
        foreach (string file in Directory.GetFiles(str1, "*.vcxproj"))
        {
            // Copies are passed because UpdateVcxprojItems adds existing entries to the sets it
            // receives.
            UpdateVcxprojItems(file, new SortedSet<string>(items2), new SortedSet<string>(items1), path => !filter.IsNameAllowed(path));
            WriteFiltersDocument(file + ".filters", set, dictionary);
        }
    }

    /// <summary>
    /// b receives ClCompile paths and x ClInclude paths. When y is given, existing entries that y
    /// accepts, or whose path starts with "..", are kept by adding them to those sets before all
    /// old entries are removed.
    /// </summary>
    internal static void UpdateVcxprojItems(string a, ISet<string> b, ISet<string> x, ItemFilterDelegate y = null)
    {
        if (!File.Exists(a))
            return;
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.XmlResolver = null;
        xmlDocument.Load(a);
        XmlElement documentElement;
        if ((documentElement = xmlDocument.DocumentElement) == null)
            return;
        XmlNamespaceManager nsmgr = new XmlNamespaceManager(new NameTable());
        nsmgr.AddNamespace("msb", "http://schemas.microsoft.com/developer/msbuild/2003");
        XmlElement xmlElement;
        if (y != null)
        {
            XmlNodeList xmlNodeList;
            if ((xmlNodeList = xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClCompile/@Include", nsmgr)) != null)
            {
                foreach (XmlAttribute xmlAttribute in xmlNodeList)
                {
                    string str = xmlAttribute.Value;
                    if (y(str) || str.StartsWith(".."))
                        b.Add(str);
                }
            }
            if ((xmlNodeList = xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClInclude/@Include", nsmgr)) != null)
            {
                foreach (XmlAttribute xmlAttribute in xmlNodeList)
                {
                    string str = xmlAttribute.Value;
                    if (y(str) || str.StartsWith(".."))
                        x.Add(str);
                }
            }
        }
        RemoveNodes(xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClCompile", nsmgr));
        RemoveNodes(xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup/msb:ClInclude", nsmgr));
        // Drops the item groups left empty by the removal above, so repeated runs do not pile up
        // empty groups.
        RemoveNodes(xmlDocument.SelectNodes("/msb:Project/msb:ItemGroup[count(*)=0]", nsmgr));
        if (b != null && b.Count > 0)
        {
            // Elements need the MSBuild namespace, otherwise they serialize with an empty xmlns
            // and MSBuild would not recognize them.
            xmlElement = xmlDocument.CreateElement("ItemGroup", "http://schemas.microsoft.com/developer/msbuild/2003");
            documentElement.AppendChild(xmlElement);
            foreach (string str in b)
            {
                XmlElement element = xmlDocument.CreateElement("ClCompile", "http://schemas.microsoft.com/developer/msbuild/2003");
                XmlAttribute attribute = xmlDocument.CreateAttribute("Include");
                attribute.Value = str;
                element.Attributes.Append(attribute);
                xmlElement.AppendChild(element);
            }
        }
        if (x != null && x.Count > 0)
        {
            xmlElement = xmlDocument.CreateElement("ItemGroup", "http://schemas.microsoft.com/developer/msbuild/2003");
            documentElement.AppendChild(xmlElement);
            foreach (string str in x)
            {
                XmlElement element = xmlDocument.CreateElement("ClInclude", "http://schemas.microsoft.com/developer/msbuild/2003");
                XmlAttribute attribute = xmlDocument.CreateAttribute("Include");
                attribute.Value = str;
                element.Attributes.Append(attribute);
                xmlElement.AppendChild(element);
            }
        }
        SaveIfChanged(a, xmlDocument);
    }

    /// <summary>
    /// Rebuilds the .filters file from scratch: one Filter per non-blank folder name, then one
    /// entry per file. Files ending in .cpp become ClCompile and all others ClInclude.
    /// </summary>
    internal static void WriteFiltersDocument(
      string a,
      IEnumerable<string> b,
      IEnumerable<KeyValuePair<string, string>> x)
    {
        XmlDocument xmlDocument = new XmlDocument();
        xmlDocument.AppendChild(xmlDocument.CreateXmlDeclaration("1.0", "utf-8", null));
        XmlElement xmlElement = xmlDocument.CreateElement("Project");
        xmlElement.SetAttribute("ToolsVersion", "4.0");
        xmlElement.SetAttribute("xmlns", "http://schemas.microsoft.com/developer/msbuild/2003");
        xmlDocument.AppendChild(xmlElement);
        xmlElement.AppendChild(xmlElement = xmlDocument.CreateElement("ItemGroup"));
        foreach (string str in b)
        {
            if (!string.IsNullOrWhiteSpace(str))
            {
                XmlElement element = xmlDocument.CreateElement("Filter");
                element.SetAttribute("Include", str);
                // The GUID comes from the MD5 of the folder name, so the same folder gets the same
                // identifier on every run and the output stays byte-stable.
                byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(str));
                XmlElement xmlElement1 = xmlDocument.CreateElement("UniqueIdentifier");
                xmlElement1.InnerText = "{" + new Guid(hash).ToString() + "}";
                element.AppendChild(xmlElement1);
                xmlElement.AppendChild(element);
            }
        }
        foreach (KeyValuePair<string, string> keyValuePair in x)
        {
            XmlElement element;
            if (keyValuePair.Key.EndsWith(".cpp"))
                element = xmlDocument.CreateElement("ClCompile");
            else
                element = xmlDocument.CreateElement("ClInclude");
            element.SetAttribute("Include", keyValuePair.Key);
            if (!string.IsNullOrWhiteSpace(keyValuePair.Value))
            {
                XmlElement xmlElement1 = xmlDocument.CreateElement("Filter");
                xmlElement1.InnerText = keyValuePair.Value;
                element.AppendChild(xmlElement1);
            }
            xmlElement.AppendChild(element);
        }
        SaveIfChanged(a, xmlDocument);
    }

    public static readonly VcxprojFilterWriter Instance = new VcxprojFilterWriter();

    internal delegate bool ItemFilterDelegate(string p0);
}
