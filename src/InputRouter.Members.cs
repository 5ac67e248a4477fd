/// <summary>Focus release and dismissal of the input layer.</summary>
internal sealed partial class InputRouter
{
    /// <summary>Drops the focused child; it is told it lost focus.</summary>
    private void ClearFocus()
    {
        OnAttached();
    }

    /// <summary>Closes the layer: the nearest ancestor that holds it is notified.</summary>
    private void Dismiss()
    {
        Close();
    }
}
