/// <summary>Marks the declarations (types) of the PSI code model.</summary>
internal interface ITypeDeclaration
{
}
