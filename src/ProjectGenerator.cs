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
        bool? targetSetting = PropertyExtensions.GetBoolProperty((IEnumerable<GlobalProperty>)b.Properties, BuildFlags.juy.jva);
        KeyBuffer<DeclarationBase> keys = new KeyBuffer<DeclarationBase>(12);
        if (x)
        {
            bool? projectSetting = PropertyExtensions.GetBoolProperty((IEnumerable<GlobalProperty>)a.Properties, BuildFlags.juy.jva);
            if (!projectSetting.GetValueOrDefault(targetSetting.GetValueOrDefault(false)))
                return null;
        }
        else
        {
            foreach (Project project in ((ContextHolder)a).aiei.Projects)
            {
                bool? projectSetting = PropertyExtensions.GetBoolProperty((IEnumerable<GlobalProperty>)project.Properties, BuildFlags.juy.jva);
                if (!(projectSetting ?? targetSetting).GetValueOrDefault())
                    continue;
                keys.__n721693c4b27aaf0c57b5a4f3(project.Items.Where<DeclarationBase>(item => model.__n56313129f482f5c0a3a00051(item)));
            }
        }
        Workspace workspace = ((ContextHolder)a).aiei;
        // The workspace was already dereferenced above without a check, so a null value fails
        // there first.
        if (workspace == null)
            throw ContextErrors.htj((ContextBase)a);
        model.aivo = b.ResolvePath(a, x).ToString();
        model.aivs = workspace.Load((FilePath)null).ToString();
        model.aivt = a.Items;
        model.aivu = keys.__n42825cb2f8ce69d3fd913986();
        model.aivv = a.Target.aidg;
        model.aivn = x;
        model.aivp = workspace.CreateInfo(a);
        // Target properties are applied first and project properties second, so a project value
        // can replace a target value for the same key. The naming-style property is excluded for
        // targets only.
        foreach (GlobalProperty property in b.Properties)
        {
            if (property.IsDefined && !(property.Name.aidf == BuildFlags.juy.jva && x) && !(property.Name.aidf == BuildFlags.NamingStyle.jva))
                model.aivr.jvl(BuildFlags.jvc(property.Name.aidf), property.Value.aidf);
        }
        foreach (GlobalProperty property in a.Properties)
        {
            if (property.IsDefined && !(property.Name.aidf == BuildFlags.juy.jva && x))
                model.aivr.jvl(BuildFlags.jvc(property.Name.aidf), property.Value.aidf);
        }
        model.__nddb2ee5d167e3970d20fedf3();
        return model;
    }

    protected ProjectGenerator(string a, bool b)
    {
        this.name = a;
        this.isManaged = b;
    }
}
