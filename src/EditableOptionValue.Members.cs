internal abstract partial class EditableOptionValue<T, TOption>
{
    private TOption option;

    private bool isAlternate;

    protected EditableOptionValue(TOption option, int editMode = 1, string hint = null) : base(editMode, hint)
    {
        this.option = option;
    }
}
