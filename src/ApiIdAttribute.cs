using System;

/// <summary>
/// Gives an API element its stable identifier.
/// </summary>
internal sealed class ApiIdAttribute : Attribute
{
    public ApiIdAttribute(string id)
    {
        Id = id;
    }

    public string Id { get; }
}
