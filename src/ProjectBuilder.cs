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

    public void Generate(BuildTarget target, bool forIde = false) => Generate(target, forIde, (IEnumerable<Project>)mProject.Projects);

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
    /// Recursively gathers files under root whose root-relative path the filter includes; a null
    /// folder means the root itself, which is never tested against the exclude filter.
    /// </summary>
    private static void CollectFiles(FilePath root, FilePath folder, FilterRuleNode folderExcludeFilter, ICollection<FilePath> outputFiles)
    {
        if (folder != null)
        {
            if (folderExcludeFilter.Evaluate(folder.mtf(true)) == FilterResult.Exclude)
            {
                if (Logger.moy(Log)) Logger.moy(Log, $"Skipping excluded directory: {folder}");
                return;
            }
        }
        else
        {
            folder = FilePath.msj;
        }

        if (Logger.moy(Log)) Logger.moy(Log, $"Scanning directory: {folder}");

        // Only files directly in this folder are listed here; subfolders are handled by the
        // recursion below, so each file is added once.
        foreach (FilePath file in PathExtensions.ListFiles(root.mtf(folder), null, true))
        {
            // Paths are stored relative to root, so the filter sees the same form for files and
            // folders.
            FilePath relative = PathExtensions.MakeRelative(file, root, false, true);
            if (folderExcludeFilter.Evaluate(relative) == FilterResult.Include)
            {
                if (Logger.mpc(Log)) Logger.mpc(Log, $"Found input file: '{relative}'");
                outputFiles.Add(relative);
            }
        }

        foreach (FilePath directory in PathExtensions.ListDirectories(root.mtf(folder), null, true))
        {
            CollectFiles(root, PathExtensions.MakeRelative(directory, root, false, true), folderExcludeFilter, outputFiles);
        }
    }

    /// <summary>
    /// Each project is generated twice, first with valid false and then with valid true; both
    /// passes update the filter and CMake lists for their own flag.
    /// </summary>
    private void Generate(BuildTarget target, bool forIde, IEnumerable<Project> projects)
    {
        mProject.__n5caa7590fe6c77b43b244ca8();

        foreach (Project project in projects)
        {
            for (int k = 0; k < 2; k++)
            {
                bool valid = k == 1;

                FileContext context = target.CreateCodeGenerator(project, valid);
                // A target may return no generator for a project or pass, in which case that pass
                // is skipped.
                if (context != null)
                {
                    if (forIde)
                    {
                        context.aivr.jvl(BuildFlags.jus, true);
                    }

                    context.__nddb2ee5d167e3970d20fedf3();
                    context.__n5cc8e732b5631df299ce9016(target);

                    VcxprojFilterWriter.Instance.UpdateVcxprojFilters(project, target, context.aivq, valid);
                    CMakeSourceUpdater.Instance.UpdateCMakeSources(project, target, context.aivq, valid);
                }
            }
        }
    }

    /// <summary>
    /// Collects the source files, applying the main project's exclude filter plus every
    /// workspace-level exclude rule.
    /// </summary>
    private IList<FilePath> GetSourceFiles()
    {
        List<FilePath> files = new List<FilePath>(128);
        FilterRuleNode folderExcludeFilter = (FilterRuleNode)ObjectFactory2.hql((ContextBase)mProject.MainProject.aidf, (PersistenceContext)null);
        foreach (FilterRule option in ((ContextHolder)mProject).Context.icp)
        {
            folderExcludeFilter.Excludes.hrm(option);
        }
        CollectFiles(mProject.ibc((FilePath)null), null, folderExcludeFilter, files);
        return files;
    }

    /// <summary>
    /// Rules run in stages and each later stage runs only while no errors exist, so naming checks
    /// never see a model that already failed structural checks.
    /// </summary>
    private DiagnosticCollector ValidateRules(bool checkThrows)
    {
        DiagnosticCollector result = new DiagnosticCollector();
        ObjectFactory2.hql<ContextBase>((ContextBase)mProject, result, new Checker<ContextBase>[] { DefaultRules.jir });
        // A non-short-circuit '&' is used, but both sides are plain values, so this behaves like a
        // logical and.
        if (result.CountResults(DiagnosticSeverity.Error, DiagnosticSeverity.None) == 0 & checkThrows)
        {
            ObjectFactory2.hql<CoreTypeRegistry>((ContextBase)mProject.Options.aidf, result, new Checker<CoreTypeRegistry>[] { ThrowsSpecifierRules.Instance });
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

            foreach (Func<bool> func in runner.EnumerateRules(mProject.Options.aidf, result))
            {
                func();
            }

            // These two calls on the dictionary rule run only after every rule function has been
            // enumerated and invoked.
            dictionaryRule.jjc();
            dictionaryRule.jjd();
        }

        // Diagnostics matching the workspace's suppression predicate are removed before returning.
        return result.RemoveResults(true, new Predicate<Diagnostic>(((ContextHolder)mProject).Context.icv));
    }

    private DiagnosticCollector ValidateGraph()
    {
        DiagnosticCollector result = new DiagnosticCollector();
        ObjectFactory2.hql<Workspace>((ContextBase)mProject, result, new Checker<Workspace>[] { GraphRules.jhh });
        return result.RemoveResults(true, new Predicate<Diagnostic>(((ContextHolder)mProject).Context.icv));
    }

    /// <summary>
    /// Parses every source file in parallel and then registers the units in a fixed order, so the
    /// result does not depend on thread scheduling.
    /// </summary>
    private ConfigState ParseSources()
    {
        FilePath root = mProject.ibc((FilePath)null);
        CoreTypeRegistry registry = new CoreTypeRegistry();
        // AsOrdered keeps the output in input order; parse failures are kept as the exception
        // object instead of aborting the batch.
        Tuple<FilePath, FilePath, QualifiedName, object>[] files = GetSourceFiles().AsParallel().AsOrdered().Select(file =>
        {
            // Any file not ending in .cs stops the whole parse with an IOException.
            if (!file.mtf(".cs", true))
                throw new IOException("Unknown input source file: " + file);
            FilePath normal = root.mtf(file).ajnn;
            FilePath subFileName = PathExtensions.MakeRelative(normal, root, false, true);
            QualifiedName name;
            object source;
            try
            {
                CodeUnit unit = CodeUnit.Parse(normal);
                name = unit.ajyh;
                source = unit;
            }
            catch (ParseException ex)
            {
                source = ex;
                name = QualifiedName.Empty;
            }
            return Tuple.Create(normal, subFileName, name, source);
        }).ToArray();
        // Sorts by qualified name, then by relative path, so files with the same name still have a
        // stable order; failed files share the empty name.
        Array.Sort(files, (a, b) =>
        {
            int num;
            return (num = a.Item3.CompareTo(b.Item3)) == 0 ? a.Item2.CompareTo(b.Item2) : num;
        });

        ErrorCollector errors = new ErrorCollector();
        foreach (Tuple<FilePath, FilePath, QualifiedName, object> entry in files)
        {
            object source = entry.Item4;
            ParseException ex = source as ParseException;
            // Each failed file contributes its path, the parse message and a separator; processing
            // continues so every failure is reported.
            if (ex != null)
            {
                errors.kut((PathExtensions.MakeRelative(entry.Item1, ((ContextHolder)mProject).Context.icv((FilePath)null), false, true) ?? entry.Item1).ToString(), (ExpressionNode)null);
                errors.kut(ex.Failure);
                errors.kut();
                continue;
            }

            CodeUnit unit = source as CodeUnit;
            if (unit != null)
            {
                registry.Entries.hrm(ErrorFactory2.ConvertNamespace(unit, entry.Item2));
            }
        }
        // If any file failed, nothing is loaded into the workspace.
        if (errors.aizr)
            return errors.aizs;

        registry.LoadCoreTypes();
        foreach (HeaderNode header in registry.Entries)
        {
            // Partial declarations are removed from each header, and headers left in their default
            // state are dropped afterwards.
            header.Modifiers.aidf.irt.hrm(new Predicate<DeclarationBase>(declaration => declaration.IsPartial));
        }
        registry.Entries.hrm(new Predicate<HeaderNode>(header => header.Modifiers.aidf.irt.IsDefault));
        registry.ResetState();
        registry.__n71394a12a41de5bfdcc1a7e6();
        // The registry replaces the workspace's model only after every step above has succeeded.
        mProject.Options.aidf = registry;
        return ConfigState.ktx;
    }

    /// <summary>
    /// For each target, gathers native code blocks from all projects into workspace conditions,
    /// reporting duplicates through the shared error collector.
    /// </summary>
    private ConfigState CollectNativeBlocks()
    {
        ErrorCollector errors = new ErrorCollector();
        ReportHandler reportHandler = new ReportHandler(message => errors.kut(message));
        foreach (BuildTarget target in mProject.Targets)
        {
            // Removes conditions bound to no target or to this target, so they are rebuilt from
            // the blocks found in this pass.
            mProject.Conditions.hrm(new Predicate<SourceCondition>(condition =>
            {
                BuildTarget boundTarget = condition.TargetMap.aidd;
                return boundTarget == null || ReferenceEquals(boundTarget, target);
            }));

            BlockHandler blockHandler = new BlockHandler((fileName, line, tokenID, kind, documentation) =>
            {
                SourceCondition blockData = mProject.FindCondition(tokenID, kind, target);
                // A condition that exists but is not active is reported as a duplicate; its
                // documentation is still overwritten below.
                if (blockData != null && !blockData.IsActive)
                {
                    errors.kut(fileName, (Diagnostic2)ConfigMessageFactory.kth(TextBuilder.CreateEncoder("Duplicate native code block '{0}' at line #!").nji(tokenID.ToString(), (TextEscaper)null).njh((long)line, NumberStyle.Default), ConfigMessageKind.Error), (ExpressionNode)null);
                }

                if (blockData == null)
                {
                    blockData = new SourceCondition();
                    blockData.Condition.aidf = documentation;
                    blockData.Identifier.aidi = tokenID;
                    blockData.Mode.aidi = kind;
                    // The new condition gets its own copy of the target key instead of sharing the
                    // target's instance.
                    blockData.TargetMap.aidf = (LanguageKey)ObjectFactory2.hql((ContextBase)target.Key.aidf, (PersistenceContext)null);
                    mProject.Conditions.hrm(blockData);
                    return;
                }

                blockData.Condition.aidf = documentation;
            });

            foreach (Project project in mProject.Projects)
            {
                target.CreateCodeGenerator(project, false)?.__n975e9af3745c3aacf3f48ae9(blockHandler, reportHandler);
            }
        }
        return errors.aizs;
    }
}
