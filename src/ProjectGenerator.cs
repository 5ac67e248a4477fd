/*
 * Base for language generators: a subclass supplies an empty FileContext through
 * CreateFileContext, and BuildProjectModel fills it for one project and target. The model gets the
 * output folder, workspace path, the project's items, accepted items gathered across the
 * workspace, the target namespace, the pass flag and a project scope. The target's and then the
 * project's defined properties become settings, and ApplySettings is called last.
 */
using System.Collections.Generic;
using System.Linq;

internal abstract class ProjectGenerator : ProjectGeneratorBase
{
    private readonly bool isManaged;
    private readonly string name;
    protected abstract FileContext CreateFileContext();
    public string Name => name;

    /// <summary>
    /// With generationPass set, builds a model for this project only and returns null unless the flag is on,
    /// with the project setting overriding the target's. Otherwise it gathers items from every
    /// workspace project where that flag is on.
    /// </summary>
    public FileContext BuildProjectModel(Project project, BuildTarget target, bool generationPass = false)
    {
        FileContext model = this.CreateFileContext();
        // The same flag is read from the target and from each project; a project value, when
        // present, overrides the target's.
        bool? targetSetting = PropertyExtensions.GetBoolProperty(target.Properties, BuildFlags.juy.jva);
        KeyBuffer<DeclarationBase> keys = new KeyBuffer<DeclarationBase>(12);
        if (generationPass)
        {
            bool? projectSetting = PropertyExtensions.GetBoolProperty(project.Properties, BuildFlags.juy.jva);
            // With no value anywhere the flag counts as false. A project that is unset with the
            // target true builds the model; a project set to false with the target true returns
            // null.
            if (!projectSetting.GetValueOrDefault(targetSetting.GetValueOrDefault(false)))
                return null;
        }
        else
        {
            foreach (Project other in project.OwnerWorkspace.Projects)
            {
                bool? projectSetting = PropertyExtensions.GetBoolProperty(other.Properties, BuildFlags.juy.jva);
                if (!(projectSetting ?? targetSetting).GetValueOrDefault())
                    continue;
                // Only declarations the new model accepts are gathered, and they end up in
                // OtherDeclarations.
                keys.AddRange(other.Items.Where<DeclarationBase>(item => model.AcceptsDeclaration(item)));
            }
        }
        Workspace workspace = project.OwnerWorkspace;
        if (workspace == null)
            throw ContextErrors.UnexpectedState(project);
        model.OutputFolder = target.ResolvePath(project, generationPass).ToString();
        model.WorkspacePath = workspace.Load(null).ToString();
        model.Declarations = project.Items;
        model.OtherDeclarations = keys.ToArray();
        model.TargetNamespace = project.Target.RawValue;
        model.IsSecondPass = generationPass;
        model.ProjectScope = workspace.CreateInfo(project);
        // Target properties are written before project properties. The flag itself is skipped in
        // the generation pass, and NamingStyle is taken only from the project, never from the
        // target.
        foreach (GlobalProperty property in target.Properties)
        {
            if (property.IsDefined && !(property.Name.aidf == BuildFlags.juy.jva && generationPass) && !(property.Name.aidf == BuildFlags.NamingStyle.jva))
                model.Settings.jvl(BuildFlags.jvc(property.Name.aidf), property.Value.aidf);
        }
        foreach (GlobalProperty property in project.Properties)
        {
            if (property.IsDefined && !(property.Name.aidf == BuildFlags.juy.jva && generationPass))
                model.Settings.jvl(BuildFlags.jvc(property.Name.aidf), property.Value.aidf);
        }
        // ApplySettings runs only after every setting is in place.
        model.ApplySettings();
        return model;
    }

    /// <summary>
    /// name is the language label, such as "C#" or "C++" in the subclasses here.
    /// </summary>
    protected ProjectGenerator(string name, bool isManaged)
    {
        this.name = name;
        this.isManaged = isManaged;
    }
}
