/// <summary>Visibility and activity of a widget (Visible is the active, default state).</summary>
internal enum ResultKind
{
    Visible = 0,
    Active = 0,
    Inactive = 1,
    Disabled = 2,
    Hollow = 3,
    Collapsed = 4,
    Removed = 5
}
