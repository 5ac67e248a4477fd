using System.Collections.Generic;

/// <summary>
/// The fields of a class type: the visible fields of the superclass that the class does not
/// declare again, then the class's own fields, then the hidden ones (superclass fields that
/// the class declares again, and those hidden in the superclass already).
/// </summary>
internal sealed class FieldLayout
{
    public readonly VariableDeclaration[] Fields;

    /// <summary>The number of fields before the hidden ones.</summary>
    public readonly int VisibleFieldCount;

    /// <summary>The number of visible fields that must be set: neither extern nor initialized.</summary>
    public readonly int RequiredFieldCount;

    public FieldLayout(ClassType owner, VariableDeclaration[] fields, ClassType superClass)
    {
        List<VariableDeclaration> visible = new List<VariableDeclaration>();
        List<VariableDeclaration> hidden = new List<VariableDeclaration>();
        if (superClass != null)
        {
            for (int i = 0; i < superClass.FieldCount; i++)
            {
                VariableDeclaration field = superClass.GetFieldAt(i);
                if (i < superClass.InheritedFieldCount && !Declares(fields, field.Name))
                    visible.Add(field);
                else
                    hidden.Add(field);
            }
        }
        if (fields != null)
        {
            foreach (VariableDeclaration field in fields)
            {
                field.Owner = owner;
                visible.Add(field);
            }
        }
        foreach (VariableDeclaration field in visible)
        {
            if (!field.IsExtern && field.Initializer == null)
                RequiredFieldCount++;
        }
        VisibleFieldCount = visible.Count;
        visible.AddRange(hidden);
        Fields = visible.ToArray();
    }

    private static bool Declares(VariableDeclaration[] fields, string name)
    {
        if (fields != null)
        {
            foreach (VariableDeclaration field in fields)
            {
                if (field.Name == name)
                    return true;
            }
        }
        return false;
    }
}
