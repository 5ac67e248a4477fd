/// <summary>Tells which keys and mouse buttons are held.</summary>
internal interface IDispatchVisitor
{
    bool MatchesRegister(KeyCode register);

    bool MatchesSlot(SearchDirection slot);
}
