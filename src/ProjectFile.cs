using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

/// <summary>
/// Holds one dictionary word list: its kind and its file path. SlotCount must stay equal to the
/// number of cases GetSlot answers, here 0 for Kind and 1 for Path; any other index yields null.
/// </summary>
sealed class WordListEntry : ContextHolder
{
    public readonly ReferenceNode.EnumReference <WordListFlavour>                     Kind;
    public readonly ReferenceNode.ClassReference <FilePath>.SetClassReference          Path;

    public override int SlotCount
    {
        get { return 2; }
    }

    public WordListEntry ()
    {
        Kind = new ReferenceNode.EnumReference <WordListFlavour> (this);
        Path = new ReferenceNode.ClassReference <FilePath>.SetClassReference (this, null);
    }

    public override Child GetSlot (int index)
    {
        switch (index)
        {
            case 0:  return Kind;
            case 1:  return Path;
            default: return null;
        }
    }
}

/// <summary>
/// Root of a project definition loaded from XML. The seven slots and their order in GetSlot must
/// match SlotCount.
/// </summary>
sealed partial class ProjectFile : ContextHolder, IProjectSource, ContextBase, IEquatable <ContextBase>, IPersistenceListener, IFactory
{
    public readonly ReferenceNode.ClassReference <FilePath>.AlwaysSetClassReference    BasePath;
    public readonly ItemList <WordListEntry>.ChildListSlot                             WordLists;
    public readonly ItemList <FilterRule>.ChildListSlot                                ExcludeFilters;
    public readonly ItemList <ListNode2>.ChildListSlot                                 ProjectRefs;
    public readonly ItemList <OperatorFilterNode>.ChildListSlot                        IgnoreRules;
    public readonly ReferenceNode.ClassReference <FilePath>.AlwaysSetClassReference    DocumentPath;
    public readonly ItemList <Workspace>                                               Projects;

    delegate bool TryParseHandler <T> (string text, out T value);

    /// <summary>
    /// Builds a new graph on every access, with one node per workspace and an edge to each
    /// dependency key. ResolveProjects consumes the graph it takes, so a fresh copy keeps later
    /// reads unaffected.
    /// </summary>
    public DependencyGraph <ProjectId> ProjectIds
    {
        get
        {
            var graph = new DependencyGraph <ProjectId> (new Equality <ProjectId> (DefaultEquality <ProjectId>.Default));

            foreach (Workspace workspace in Projects)
            {
                graph.AddNode (workspace.ProjectId.Target);

                foreach (ProjectId key in workspace.ProjectKeys)
                    graph.AddEdge (workspace.ProjectId.Target, key);
            }

            return graph;
        }
    }

    public override int SlotCount
    {
        get { return 7; }
    }

    public ProjectFile ()
    {
        BasePath       = new ReferenceNode.ClassReference <FilePath>.AlwaysSetClassReference (this);
        WordLists      = new ItemList <WordListEntry>.ChildListSlot (this);
        ExcludeFilters = new ItemList <FilterRule>.ChildListSlot (this);
        ProjectRefs    = new ItemList <ListNode2>.ChildListSlot (this);
        IgnoreRules    = new ItemList <OperatorFilterNode>.ChildListSlot (this);
        DocumentPath   = new ReferenceNode.ClassReference <FilePath>.AlwaysSetClassReference (this);
        Projects       = new ItemList <Workspace>.ChildListSlot (this);
    }

    /// <summary>
    /// Orders the projects so that dependencies come before dependents. Each round takes every node
    /// with no pending dependencies, sorted by the comparison. For example, if A depends on B,
    /// round one yields B and round two yields A, giving [B, A]. Workspaces whose ID matches an
    /// external reference are left out of the result.
    /// </summary>
    public Workspace[] ResolveProjects ()
    {
        var result     = new List <Workspace> ();
        var graph      = ProjectIds;
        var comparison = new Comparison2 <ProjectId> (DefaultComparers <ProjectId>.Default);

        while (true)
        {
            var ready = graph.TakeIndependent (comparison);
            if (ready.Length == 0)
                break;

            foreach (var id in ready)
            {
                // One ID with no workspace aborts the whole call, and nothing is returned.
                if (id.Workspace == null)
                    throw ContextErrors.Error ("Unresolvable project ID: " + id);

                if (!ProjectRefs.Any (reference => reference.Items.Target.Equals (id)))
                    result.AddRange (Projects.Where (workspace => workspace.ProjectId.Target.Equals (id)));
            }
        }

        // When no independent node is left but nodes remain, those nodes form a cycle. The message
        // lists them as "<A> <B>".
        if (graph.Pending.Count > 0)
            throw ContextErrors.Error ("Projects have cyclic dependencies: " + graph.GetRemaining (comparison).Aggregate ("", (text, id) => string.Format ("{0} <{1}>", text, id)).Trim ());

        return result.ToArray ();
    }

    /// <summary>
    /// Clears the process-wide ReferenceTracker before the base invalidation, so this reaches
    /// beyond this file.
    /// </summary>
    public override void Invalidate ()
    {
        ReferenceTracker.Instance.Clear ();
        base.Invalidate ();
    }

    public override Child GetSlot (int index)
    {
        switch (index)
        {
            case 0:  return BasePath;
            case 1:  return WordLists;
            case 2:  return ExcludeFilters;
            case 3:  return ProjectRefs;
            case 4:  return IgnoreRules;
            case 5:  return DocumentPath;
            case 6:  return Projects;
            default: return null;
        }
    }

    /// <summary>
    /// A null path resolves to the base directory itself. The order is: an absolute path is
    /// returned as it is; otherwise it is resolved against an absolute base; otherwise against a
    /// base taken relative to the document's directory. For example, with document /p/x.xml, base
    /// "src" and path "a", the result is /p/src/a.
    /// </summary>
    [HotPath]
    public FilePath ResolvePath (FilePath path = null)
    {
        if (path == null)
            path = FilePath.Empty;

        if (path.IsAbsolute)
            return path.Normalized;

        var basePath = BasePath.RawValue ?? FilePath.Empty;

        if (basePath.IsAbsolute)
            return path.ResolveAgainst (basePath).Normalized;

        // A relative base needs a document path to anchor it; without one this throws.
        if (DocumentPath.IsDefault)
            throw ContextErrors.Error (this);

        var directory = DocumentPath.Target.Normalized.GetDirectory ();

        if (directory == null)
            throw ContextErrors.Error (this);

        return path.ResolveAgainst (basePath.ResolveAgainst (directory)).Normalized;
    }

    /// <summary>
    /// Returns the path relative to the resolved base where possible, otherwise absolute. It
    /// returns null for null input and for a path equal to the base itself.
    /// </summary>
    public FilePath NormalizePath (FilePath path)
    {
        if (path == null)
            return null;

        path = ResolvePath (path);
        // MakeRelative can return null, and then the absolute path is kept.
        path = PathExtensions.MakeRelative (path, ResolvePath (), false, true) ?? path;

        if (FilePath.Empty.Equals (path))
            return null;

        return path;
    }

    /// <summary>
    /// Loads, in parallel, every external project that has no workspace yet. It checks each loaded
    /// ID against its reference, then adds the workspaces and invalidates. AsOrdered keeps the
    /// results in reference order.
    /// </summary>
    public void VerifyProjectIds ()
    {
        var loaded = ProjectRefs
            .Where (reference => reference.Items.Target.Workspace == null)
            .Select (ResolveExternalPath)
            .AsParallel ()
            .AsOrdered ()
            .Select (path => Workspace.Load (path, true))
            .ToArray ();

        for (int i = 0; i < loaded.Length; i++)
        {
            if (!loaded [i].ProjectId.Target.Equals (ProjectRefs [i].Items.Target))
                throw ContextErrors.Error (string.Format ("Mismatching project IDs:\n{0}\n{1}", ProjectRefs [i].Items, loaded [i].ProjectId));
        }

        foreach (var workspace in loaded)
            Projects.Add (workspace);

        Invalidate ();
    }

    /// <summary>
    /// Reloads only local workspaces, meaning those not named by an external reference. AsOrdered
    /// keeps reloaded[i] paired with local[i] for MergeFrom.
    /// </summary>
    public void RefreshProjects ()
    {
        var local    = Projects.Where (IsLocal).ToArray ();
        var reloaded = local.AsParallel ().AsOrdered ().Select (ReloadWorkspace).ToArray ();

        for (int i = 0; i < local.Length; i++)
            local [i].MergeFrom (reloaded [i]);

        Invalidate ();
    }

    /// <summary>
    /// A null path reloads the current document. The XML is parsed before any state is cleared, so
    /// a parse failure leaves the current contents in place.
    /// </summary>
    public void LoadFile (FilePath path = null)
    {
        if (path == null)
            path = DocumentPath.RawValue;

        var document = new XmlDocument ();
        // With no resolver, no external DTDs or entities are fetched while loading.
        document.XmlResolver = null;
        document.Load (path.ToString ());

        DocumentPath.Target = null;
        BasePath.Target     = null;
        WordLists.Clear ();
        Projects.Clear ();
        Invalidate ();

        // Must be set before Read, because NormalizePath inside Read resolves a relative base
        // against this document's directory.
        DocumentPath.Target = path.Normalized;
        Read (document.DocumentElement, this);
    }

    /// <summary>
    /// True if any rule matches. An empty rule list ignores nothing.
    /// </summary>
    internal bool IsIgnored (Diagnostic diagnostic)
    {
        foreach (OperatorFilterNode rule in IgnoreRules)
        {
            if (rule.Matches (diagnostic))
                return true;
        }

        return false;
    }

    FilePath ResolveExternalPath (ListNode2 reference)
    {
        return ResolvePath (reference.Pattern.Target);
    }

    bool IsLocal (Workspace workspace)
    {
        return !ProjectRefs.Any (reference => reference.Items.Target.Equals (workspace.ProjectId.Target));
    }

    Workspace ReloadWorkspace (Workspace workspace)
    {
        return Workspace.Load (Context.ResolvePath (workspace.FilePath.Target), false);
    }

    #region Auxillary

    static XmlElement GetRequiredNode (XmlElement element, string name)
    {
        XmlElement node;

        if ((node = GetNode (element, name)) == null)
            throw NewException ("Missing <" + name + "/> element in <" + element.Name + "/>.");

        return node;
    }

    static XmlElement GetNode (XmlElement element, string name)
    {
        return element.SelectSingleNode (name) as XmlElement;
    }

    /// <summary>
    /// Never returns null; no matches give an empty sequence.
    /// </summary>
    static IEnumerable<XmlElement> GetNodes (XmlElement element, string path)
    {
        var list = element.SelectNodes (path);
        var i    = list == null ? null : list.Cast <XmlElement> ();

        if (i == null)
            i = Enumerable.Empty <XmlElement> ();

        return i;
    }

    static Exception NewException (string message)
    {
        return new XmlException (message);
    }

    #endregion
    #region Root

    /// <summary>
    /// The base path is read first because every later NormalizePath call depends on it. The format
    /// defaults to 1, and any other value is rejected.
    /// </summary>
    static void Read (XmlElement element, ProjectFile file)
    {
        file.BasePath.Target = ReadPath (element, "base", null);

        int format;

        if ((format = ReadInt (element, "format", 1)) != 1)
            throw NewException ("Invalid Code-X project file format: " + format.ToString ());

        ReadGlobal (element, file);

        // External references are read before projects.
        foreach (var child in GetNodes (element, "external"))
            ReadExternal (child, file);

        foreach (var child in GetNodes (element, "project"))
            ReadProject (child, file);
    }

    static void ReadGlobal (XmlElement element, ProjectFile file)
    {
        if ((element = GetNode (element, "global")) == null)
            return;

        ReadDictionary  (element, file);
        ReadFilters     (element, "exclude", file.ExcludeFilters);
        ReadIgnoreRules (element, file.IgnoreRules);
    }

    static void ReadDictionary (XmlElement element, ProjectFile file)
    {
        if ((element = GetNode (element, "dictionary")) == null)
            return;

        foreach (var child in GetNodes (element, "word-list"))
        {
            var entry = new WordListEntry ();

            entry.Kind.StoredValue = ReadEnum <WordListFlavour> (child, "kind");
            // Word list paths are stored relative to the base path when possible.
            entry.Path.Target      = file.NormalizePath (ReadPath (child, "path"));

            file.WordLists.Add (entry);
        }
    }

    /// <summary>
    /// Attributes that are left out default to an empty message with Equal and an empty node with
    /// Prefix.
    /// </summary>
    static void ReadIgnoreRules (XmlElement element, ItemList <OperatorFilterNode> rules)
    {
        foreach (var child in GetNodes (element, "ignore"))
        {
            OperatorFilterNode rule;
            rules.Add (rule = new OperatorFilterNode ());

            rule.LeftValue.Target          = ReadString (child, "message", "");
            rule.LeftOperator.StoredValue  = ReadEnum <OperatorFilterNode.Operator> (child, "message-op", OperatorFilterNode.Operator.Equal);
            rule.RightValue.Target         = ReadString (child, "node", "");
            rule.RightOperator.StoredValue = ReadEnum <OperatorFilterNode.Operator> (child, "node-op", OperatorFilterNode.Operator.Prefix);
        }
    }

    #endregion
    #region Filters

    static void ReadFilters (XmlElement element, string name, ItemList <FilterRule> list)
    {
        if ((element = GetNode (element, name)) == null)
            return;

        foreach (var child in GetNodes (element, "filter"))
        {
            FilterRule filter;
            list.Add (filter = new FilterRule ());

            filter.Pattern.Target      = ReadPath   (child, "prefix", null);
            filter.Name.Target         = ReadString (child, "suffix", null);
            filter.Counter.StoredValue = ReadInt    (child, "priority", 0);
        }
    }

    static void ReadFilters (XmlElement element, string name, ItemList <ScopeEntry> list)
    {
        if ((element = GetNode (element, name)) == null)
            return;

        foreach (var child in GetNodes (element, "filter"))
        {
            ScopeEntry entry;
            list.Add (entry = new ScopeEntry ());

            entry.Key.Target          = ReadString (child, "prefix");
            entry.Counter.StoredValue = ReadInt    (child, "priority", 0);
        }
    }

    static void ReadInput (XmlElement element, FilterRuleNode input)
    {
        input.Result.StoredValue = ReadEnum <FilterResult> (element, "default");
        ReadFilters (element, "exclude", input.Excludes);
        ReadFilters (element, "include", input.Includes);
    }

    static void ReadInput (XmlElement element, ScopeMap input)
    {
        input.Result.StoredValue = ReadEnum <FilterResult> (element, "default");
        ReadFilters (element, "exclude", input.Excludes);
        ReadFilters (element, "include", input.Includes);
    }

    #endregion
    #region External

    static void ReadExternal (XmlElement element, ProjectFile file)
    {
        ListNode2 reference;
        file.ProjectRefs.Add (reference = new ListNode2 ());

        reference.Items.Target   = ReadProjectId (element);
        reference.Pattern.Target = ReadPath (element, "path");
    }

    #endregion
    #region Project

    /// <summary>
    /// The project's own base must be set before the header and psi paths, because those are
    /// normalized by the project and not by the file. The input element is required.
    /// </summary>
    static void ReadProject (XmlElement element, ProjectFile file)
    {
        Workspace project;
        file.Projects.Add (project = new Workspace ());

        project.BasePath.Target    = file.NormalizePath (ReadPath (element, "base", null));
        project.SourcePath.Target  = project.NormalizePath (ReadPath (element, "header", null));
        project.ProjectId.Target   = ReadProjectId (element);
        project.Owner.Target       = ReadString (element, "name");
        project.FilePath.Target    = project.NormalizePath (ReadPath (element, "psi"));
        project.Description.Target = ReadString (element, "tag");

        foreach (var child in GetNodes (element, "dependency"))
            ReadDependency (child, project);

        foreach (var child in GetNodes (element, "target"))
            ReadTarget (child, project);

        ReadInput (GetRequiredNode (element, "input"), project.MainProject.Target);

        foreach (var child in GetNodes (element, "module"))
            ReadModule (child, project);
    }

    static void ReadDependency (XmlElement element, Workspace project)
    {
        ProjectId dep;
        project.ProjectKeys.Add (dep = new ProjectId ());

        // Dependency versions default to 0.1, while project-id versions default to 1.0.
        dep.Guid.StoredValue                 = ReadGuid (element, "guid");
        dep.Version.Target.Major.StoredValue = ReadInt  (element, "major", 0);
        dep.Version.Target.Minor.StoredValue = ReadInt  (element, "minor", 1);
    }

    static void ReadTarget (XmlElement element, Workspace project)
    {
        var key = new LanguageKey ();
        BuildTarget target;

        // Language codes must match exactly, including case; anything else throws.
        var language = ReadString (element, "language");
        switch (language)
        {
            case "CPP":
                key.Language.StoredValue = Language.Cpp;
                break;
            case "CS":
                key.Language.StoredValue = Language.Cs;
                break;
            case "JAVA":
                key.Language.StoredValue = Language.Java;
                break;
            default:
                throw NewException ("Invalid value for <" + element.Name + " language = ? />: " + language);
        }

        key.Variant.Target = ReadString (element, "language-tag", null);

        project.Targets.Add (target = new BuildTarget ());

        target.Key.Target    = key;
        target.Suffix.Target = ReadString (element, "path-suffix", "");
        target.Prefix.Target = ReadString (element, "full-source", "");
        ReadOptions (element, target.Properties);
    }

    static void ReadModule (XmlElement element, Workspace project)
    {
        Project module;
        project.Projects.Add (module = new Project ());

        module.ProjectName.Target   = ReadString (element, "name");
        module.RootNamespace.Target = ReadString (element, "tag");
        module.Target.Target        = ReadString (element, "type-prefix", "");
        module.ProjectPath.Target   = ReadPath   (element, "output");

        ReadOptions (element, module.Properties);

        ReadInput (GetRequiredNode (element, "input"), module.Scope.Target);
    }

    static void ReadOptions (XmlElement element, ItemList <GlobalProperty> options)
    {
        if ((element = GetNode (element, "options")) == null)
            return;

        foreach (var child in GetNodes (element, "option"))
        {
            GlobalProperty option;
            options.Add (option = new GlobalProperty ());

            option.Name.Target  = ReadString (child, "name" );
            option.Value.Target = ReadString (child, "value");
        }
    }

    #endregion
    #region Misc

    /// <summary>
    /// The project-id child element is required. Name is optional, guid is required, and the
    /// version defaults to 1.0.
    /// </summary>
    static ProjectId ReadProjectId (XmlElement element)
    {
        element = GetRequiredNode (element, "project-id");

        return new ProjectId
        {
            Variant = { Target = ReadString (element, "name", null) },
            Guid    = { StoredValue = ReadGuid (element, "guid") },
            Version =
            {
                Target =
                {
                    Major = { StoredValue = ReadInt (element, "major", 1) },
                    Minor = { StoredValue = ReadInt (element, "minor", 0) }
                }
            }
        };
    }

    /// <summary>
    /// GetAttribute returns "" for an absent attribute, so a missing value and an empty value are
    /// treated alike: the default is used if one is given, otherwise this throws.
    /// </summary>
    static T ReadValue <T> (XmlElement element, string name, TryParseHandler <T> parser, T? _default = null) where T : struct
    {
        var value = element.GetAttribute (name);

        if (value == "")
        {
            if (_default.HasValue)
                return _default.Value;

            throw NewException ("Missing value for <" + element.Name + " " + name + " = ? />.");
        }

        T result;

        if (!parser (value, out result))
            throw NewException ("Invalid value for <" + element.Name + " " + name + " = ? />: " + value);

        return result;
    }

    static T ReadEnum <T> (XmlElement element, string name, T? _default = null) where T : struct
    {
        // Enum.TryParse here is case-sensitive and also accepts numeric strings.
        return ReadValue <T> (element, name, (string text, out T value) => Enum.TryParse (text, out value), _default);
    }

    static Guid ReadGuid (XmlElement element, string name, Guid? _default = null)
    {
        // Format "D" requires hyphenated 8-4-4-4-12 hex digits and no braces.
        return ReadValue <Guid> (element, name, (string text, out Guid value) => Guid.TryParseExact (text, "D", out value), _default);
    }

    static int ReadInt (XmlElement element, string name, int? _default = null)
    {
        // Parsed with the current culture.
        return ReadValue <int> (element, name, (string text, out int value) => int.TryParse (text, out value), _default);
    }

    static FilePath ReadPath (XmlElement element, string name)
    {
        FilePath path;

        // Used for required paths, so a missing attribute is an error.
        if ((path = ReadPath (element, name, null)) == null)
            throw NewException ("Invalid value for <" + element.Name + " " + name + " = ? />.");

        return path;
    }

    static FilePath ReadPath (XmlElement element, string name, FilePath _default)
    {
        var value = element.GetAttribute (name);

        if (value == "")
            return _default;

        FilePath path;

        if ((path = FilePath.Parse (value)) == null)
            throw NewException ("Invalid value for <" + element.Name + " " + name + " = ? />: " + value);

        return path;
    }

    static string ReadString (XmlElement element, string name)
    {
        string value;

        if ((value = ReadString (element, name, null)) == null)
            throw NewException ("Missing value for <" + element.Name + " " + name + " = ? />.");

        return value;
    }

    static string ReadString (XmlElement element, string name, string _default)
    {
        var value = element.GetAttribute (name);

        return value == "" ? _default : value;
    }

    #endregion
}
