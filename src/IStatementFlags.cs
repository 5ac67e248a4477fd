/// <summary>A statement that assigns access flags to the statements it contains.</summary>
internal interface IStatementFlags
{
    AccessMask GetFlags(Statement statement);
}
