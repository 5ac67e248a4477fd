/// <summary>Tells which keys and mouse buttons are held.</summary>
internal interface IDispatchVisitor
{
    bool MatchesRegister(TokenKind2 register);

    bool MatchesSlot(SearchDirection slot);
}
