using System.Collections.Generic;
using System.Linq;

internal abstract class ProjectGenerator : ProjectGeneratorBase
{
    private readonly bool isManaged;
    private readonly string name;
    protected abstract FileContext CreateFileContext();
    public string Name => name;

    /// <summary>
    /// With x set, builds a model for this project only and returns null unless the flag is on,
    /// with the project setting overriding the target's. Otherwise it gathers items from every
    /// workspace project where that flag is on.
    /// </summary>
    public FileContext BuildProjectModel(Project a, BuildTarget b, bool x = false)
    {
        FileContext model = this.CreateFileContext();
        bool? targetSetting = PropertyExtensions.GetBoolProperty(b.Properties, BuildFlags.juy.jva);
        KeyBuffer<DeclarationBase> keys = new KeyBuffer<DeclarationBase>(12);
        if (x)
        {
            bool? projectSetting = PropertyExtensions.GetBoolProperty(a.Properties, BuildFlags.juy.jva);
            if (!projectSetting.GetValueOrDefault(targetSetting.GetValueOrDefault(false)))
                return null;
        }
        else
        {
            foreach (Project project in a.OwnerWorkspace.Projects)
            {
                bool? projectSetting = PropertyExtensions.GetBoolProperty(project.Properties, BuildFlags.juy.jva);
                if (!(projectSetting ?? targetSetting).GetValueOrDefault())
                    continue;
                keys.AddRange(project.Items.Where<DeclarationBase>(item => model.AcceptsDeclaration(item)));
            }
        }
        Workspace workspace = a.OwnerWorkspace;
        // The workspace was already dereferenced above without a check, so a null value fails
        // there first.
        if (workspace == null)
            throw ContextErrors.UnexpectedState(a);
        model.OutputFolder = b.ResolvePath(a, x).ToString();
        model.WorkspacePath = workspace.Load(null).ToString();
        model.Declarations = a.Items;
        model.OtherDeclarations = keys.ToArray();
        model.TargetNamespace = a.Target.RawValue;
        model.IsSecondPass = x;
        model.ProjectScope = workspace.CreateInfo(a);
        // Target properties are applied first and project properties second, so a project value
        // can replace a target value for the same key. The naming-style property is excluded for
        // targets only.
        foreach (GlobalProperty property in b.Properties)
        {
            if (property.IsDefined && !(property.Name.aidf == BuildFlags.juy.jva && x) && !(property.Name.aidf == BuildFlags.NamingStyle.jva))
                model.Settings.jvl(BuildFlags.jvc(property.Name.aidf), property.Value.aidf);
        }
        foreach (GlobalProperty property in a.Properties)
        {
            if (property.IsDefined && !(property.Name.aidf == BuildFlags.juy.jva && x))
                model.Settings.jvl(BuildFlags.jvc(property.Name.aidf), property.Value.aidf);
        }
        model.ApplySettings();
        return model;
    }

    protected ProjectGenerator(string a, bool b)
    {
        this.name = a;
        this.isManaged = b;
    }
}
