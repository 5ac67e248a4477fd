using Xunit;

public class GuiTests
{
    private sealed class HeldInputs : IDispatchVisitor
    {
        public bool MatchesRegister(TokenKind2 register) => register == TokenKind2.Control;

        public bool MatchesSlot(SearchDirection slot) => slot == SearchDirection.Right;
    }

    [Fact]
    public void PressedFlagsCombineHeldModifiersAndButtons()
    {
        IDispatchVisitor inputs = new HeldInputs();
        Assert.Equal(CodeFlags.Control | CodeFlags.RightButton, inputs.GetPressedFlags());
        Assert.True(inputs.HasPressedFlag(CodeFlags.RightButton));
        Assert.False(inputs.HasPressedFlag(CodeFlags.Shift | CodeFlags.LeftButton));
    }

    [Fact]
    public void ControlCharactersAreControlAndOther()
    {
        Assert.True(CharCategories.Is('\n', CharClassFlags.Control));
        Assert.True(CharCategories.njf('\n', CharClassFlags.Other));
        Assert.False(CharCategories.Is('\u200B', CharClassFlags.Control));
        Assert.True(CharCategories.Is('\u0301', CharClassFlags.Mark));
        Assert.False(CharCategories.Is('a', CharClassFlags.All & ~CharClassFlags.Letter));
    }
}
