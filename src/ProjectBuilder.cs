/*
 * Takes one workspace through its build steps. It gathers source files from disk through exclude
 * filters and parses them in parallel into a type registry. It runs rule sets that collect
 * diagnostics, generates code for each project of a build target, and turns the native code blocks
 * that generators report into workspace conditions. The public members only forward to private
 * methods. ParseSources replaces mProject.Options.aidf, the registry that ValidateRules checks, so
 * validation sees newly parsed sources only after ParseSources has run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Controller for managing projects
/// </summary>
internal sealed class ProjectBuilder
{
    public static readonly LogChannel Log = LogFactory.GetChannel("CodeX.Framework.Tools.TranslatorProject");

    private readonly Workspace mProject;
    private readonly NamingWordLists mWordLists;

    public Workspace Project => mProject;

    public void Generate(BuildTarget target, bool forIde = false) => Generate(target, forIde, mProject.Projects);

    public DiagnosticCollector Validate(bool checkThrows) => ValidateRules(checkThrows);

    public DiagnosticCollector ValidateAll() => ValidateGraph();

    public ConfigState RunSourceParsing() => ParseSources();

    public ConfigState RunAll() => CollectNativeBlocks();

    internal ProjectBuilder(NamingWordLists wordLists, Workspace project)
    {
        mWordLists = wordLists;
        mProject = project;
    }

    /// <summary>
    /// Recursive, and a null folder means FilePath.ScanRoot. A folder is tested in its
    /// WithTrailing(true) form, and an excluded one is skipped together with all its subfolders. A
    /// file is kept, as a root-relative path, only when the filter returns Include.
    /// </summary>
    private static void CollectFiles(FilePath root, FilePath folder, FilterRuleNode folderExcludeFilter, ICollection<FilePath> outputFiles)
    {
        if (folder != null)
        {
            if (folderExcludeFilter.Evaluate(folder.WithTrailing(true)) == FilterResult.Exclude)
            {
                if (Logger.LogWarning(Log)) Logger.LogWarning(Log, $"Skipping excluded directory: {folder}");
                return;
            }
        }
        else
        {
            folder = FilePath.ScanRoot;
        }

        if (Logger.LogWarning(Log)) Logger.LogWarning(Log, $"Scanning directory: {folder}");

        foreach (FilePath file in PathExtensions.ListFiles(root.AppendPath(folder), null, true))
        {
            FilePath relative = PathExtensions.MakeRelative(file, root, false, true);
            if (folderExcludeFilter.Evaluate(relative) == FilterResult.Include)
            {
                if (Logger.LogDebug(Log)) Logger.LogDebug(Log, $"Found input file: '{relative}'");
                outputFiles.Add(relative);
            }
        }

        foreach (FilePath directory in PathExtensions.ListDirectories(root.AppendPath(folder), null, true))
        {
            CollectFiles(root, PathExtensions.MakeRelative(directory, root, false, true), folderExcludeFilter, outputFiles);
        }
    }

    /// <summary>
    /// Caches are reset once. Each project then gets two passes, valid false and then valid true,
    /// and a pass whose generator is null is skipped. The IDE flag is set before ApplySettings,
    /// which runs before WriteFiles and before the project filter and source lists are updated for
    /// that pass.
    /// </summary>
    private void Generate(BuildTarget target, bool forIde, IEnumerable<Project> projects)
    {
        mProject.ResetProjectCaches();

        foreach (Project project in projects)
        {
            for (int k = 0; k < 2; k++)
            {
                bool valid = k == 1;

                FileContext context = target.CreateCodeGenerator(project, valid);
                if (context != null)
                {
                    if (forIde)
                    {
                        context.Settings.jvl(BuildFlags.jus, true);
                    }

                    context.ApplySettings();
                    context.WriteFiles(target);

                    VcxprojFilterWriter.Instance.UpdateVcxprojFilters(project, target, context.SplitsInternals, valid);
                    CMakeSourceUpdater.Instance.UpdateCMakeSources(project, target, context.SplitsInternals, valid);
                }
            }
        }
    }

    private IList<FilePath> GetSourceFiles()
    {
        List<FilePath> files = new List<FilePath>(128);
        // The main project's filter is cloned so that the workspace-wide excludes added below do
        // not end up in the stored filter.
        FilterRuleNode folderExcludeFilter = (FilterRuleNode)ObjectTreeUtil.Clone(mProject.MainProject.aidf, null);
        foreach (FilterRule option in mProject.Context.ExcludeFilters)
        {
            folderExcludeFilter.Excludes.Add(option);
        }
        CollectFiles(mProject.GetFullPath(null), null, folderExcludeFilter, files);
        return files;
    }

    private DiagnosticCollector ValidateRules(bool checkThrows)
    {
        DiagnosticCollector result = new DiagnosticCollector();
        // Stages run in order, each later one only while CountResults(Error, None) is zero:
        // structure rules on the workspace, then throws rules on the registry when checkThrows is
        // set, then the naming rules.
        ObjectTreeUtil.RunCheckers<ContextBase>(mProject, result, new Checker<ContextBase>[] { DefaultRules.Structure });
        if (result.CountResults(DiagnosticSeverity.Error, DiagnosticSeverity.None) == 0 & checkThrows)
        {
            ObjectTreeUtil.RunCheckers<CoreTypeRegistry>(mProject.Options.aidf, result, new Checker<CoreTypeRegistry>[] { ThrowsSpecifierRules.Instance });
        }

        if (result.CountResults(DiagnosticSeverity.Error, DiagnosticSeverity.None) == 0)
        {
            RuleRunner<CoreTypeRegistry> runner = new RuleRunner<CoreTypeRegistry>();
            BuildLock dictionaryRule = mWordLists.DictionaryWordSet;
            runner.AddRules(new Checker<CoreTypeRegistry>[] { dictionaryRule });
            runner.AddRules(new Checker<CoreTypeRegistry>[] { mWordLists.ReservedWordSet });
            foreach (Checker<CoreTypeRegistry> rule in NamingWordLists.Rules)
            {
                runner.AddRules(new Checker<CoreTypeRegistry>[] { rule });
            }

            // Rules run by invoking each function that EnumerateRules yields. Unknown dictionary
            // words are reported only after every rule has run, and the dictionary rule is
            // released last.
            foreach (Func<bool> func in runner.EnumerateRules(mProject.Options.aidf, result))
            {
                func();
            }

            dictionaryRule.ReportUnknownWords();
            dictionaryRule.Release();
        }

        // Diagnostics that the context marks as ignored are dropped before returning.
        return result.RemoveResults(true, new Predicate<Diagnostic>(mProject.Context.IsIgnored));
    }

    private DiagnosticCollector ValidateGraph()
    {
        DiagnosticCollector result = new DiagnosticCollector();
        ObjectTreeUtil.RunCheckers<Workspace>(mProject, result, new Checker<Workspace>[] { GraphRules.SelfDependency });
        return result.RemoveResults(true, new Predicate<Diagnostic>(mProject.Context.IsIgnored));
    }

    private ConfigState ParseSources()
    {
        FilePath root = mProject.GetFullPath(null);
        CoreTypeRegistry registry = new CoreTypeRegistry();
        // Parsing runs in parallel. A parse failure is kept as its ParseException with an empty
        // name, so one bad file does not stop the rest. A non-.cs file throws, and ToArray
        // rethrows that wrapped in an AggregateException.
        Tuple<FilePath, FilePath, QualifiedName, object>[] files = GetSourceFiles().AsParallel().AsOrdered().Select(file =>
        {
            if (!file.HasSuffix(".cs", true))
                throw new IOException("Unknown input source file: " + file);
            FilePath normal = root.AppendPath(file).NormalForm;
            FilePath subFileName = PathExtensions.MakeRelative(normal, root, false, true);
            QualifiedName name;
            object source;
            try
            {
                CodeUnit unit = CodeUnit.Parse(normal);
                name = unit.FullName;
                source = unit;
            }
            catch (ParseException ex)
            {
                source = ex;
                name = QualifiedName.Empty;
            }
            return Tuple.Create(normal, subFileName, name, source);
        }).ToArray();
        // Sorting by qualified name and then by root-relative path gives an order that does not
        // depend on how the parallel work finished.
        Array.Sort(files, (a, b) =>
        {
            int order;
            return (order = a.Item3.CompareTo(b.Item3)) == 0 ? a.Item2.CompareTo(b.Item2) : order;
        });

        ErrorCollector errors = new ErrorCollector();
        foreach (Tuple<FilePath, FilePath, QualifiedName, object> entry in files)
        {
            object source = entry.Item4;
            ParseException ex = source as ParseException;
            if (ex != null)
            {
                // A failure is reported under its path relative to the context root, or under the
                // full path when MakeRelative gives null.
                errors.SelectItem((PathExtensions.MakeRelative(entry.Item1, mProject.Context.ResolvePath(null), false, true) ?? entry.Item1).ToString(), null);
                errors.Warn(ex.Failure);
                errors.Leave();
                continue;
            }

            CodeUnit unit = source as CodeUnit;
            if (unit != null)
            {
                registry.Entries.Add(ErrorFactory2.ConvertNamespace(unit, entry.Item2));
            }
        }
        // On any parse error the new registry is dropped and mProject.Options.aidf keeps its
        // previous value.
        if (errors.HasErrors)
            return errors.Result;

        registry.LoadCoreTypes();
        // Partial declarations are removed from each header, and headers left with no declarations
        // (IsDefault) are removed, before the registry is reset, given defaults and stored.
        foreach (HeaderNode header in registry.Entries)
        {
            header.Modifiers.aidf.Items.RemoveAll(new Predicate<DeclarationBase>(declaration => declaration.IsPartial));
        }
        registry.Entries.RemoveAll(new Predicate<HeaderNode>(header => header.Modifiers.aidf.Items.IsDefault));
        registry.ResetState();
        registry.ApplyDefaults();
        mProject.Options.aidf = registry;
        return ConfigState.ktx;
    }

    private ConfigState CollectNativeBlocks()
    {
        ErrorCollector errors = new ErrorCollector();
        ReportHandler reportHandler = new ReportHandler(message => errors.Warn(message));
        foreach (BuildTarget target in mProject.Targets)
        {
            // Before each target's pass, conditions bound to that target or to no target are
            // removed, so unbound conditions are gone after the first target.
            mProject.Conditions.RemoveAll(new Predicate<SourceCondition>(condition =>
            {
                BuildTarget boundTarget = condition.TargetMap.OptionalItem;
                return boundTarget == null || ReferenceEquals(boundTarget, target);
            }));

            BlockHandler blockHandler = new BlockHandler((fileName, line, tokenID, kind, documentation) =>
            {
                // If the condition found is not active, it is reported as a duplicate and still
                // gets the new documentation. A missing condition is created with a cloned target
                // key, and an active one only has its documentation replaced.
                SourceCondition blockData = mProject.FindCondition(tokenID, kind, target);
                if (blockData != null && !blockData.IsActive)
                {
                    errors.Add(fileName, ConfigMessageFactory.FromMessage(TextBuilder.CreateEncoder("Duplicate native code block '{0}' at line #!").Append(tokenID.ToString(), null).njh(line, NumberStyle.Default), ConfigMessageKind.Error), null);
                }

                if (blockData == null)
                {
                    blockData = new SourceCondition();
                    blockData.Condition.aidf = documentation;
                    blockData.Identifier.aidi = tokenID;
                    blockData.Mode.aidi = kind;
                    blockData.TargetMap.aidf = (LanguageKey)ObjectTreeUtil.Clone(target.Key.aidf, null);
                    mProject.Conditions.Add(blockData);
                    return;
                }

                blockData.Condition.aidf = documentation;
            });

            foreach (Project project in mProject.Projects)
            {
                // Each project's generator created with valid false reports its blocks; a null
                // generator is skipped.
                target.CreateCodeGenerator(project, false)?.ReportNativeBlocks(blockHandler, reportHandler);
            }
        }
        return errors.Result;
    }
}
