/// <summary>The names widgets use for icons of the table.</summary>
internal sealed partial class IconId
{
    public static Icon ArrowUp => Triangle1N;

    public static Icon ArrowDown => Triangle1S;

    public static Icon ArrowLeft => Triangle1W;

    public static Icon ArrowRight => Triangle1E;

    public static Icon ChevronDown => Caret1S;

    public static Icon ChevronRight => Caret1E;

    public static Icon Collapsed => SquareSmallPlus;

    public static Icon Expanded => SquareSmallMinus;

    public static Icon Cross => Close;

    public static Icon Edit => Pencil;

    public static Icon Error => Alert;

    public static Icon GripHorizontal => GripDottedHorizontal;

    public static Icon GripVertical => GripDottedVertical;

    public static Icon RadioChecked => RadioOn;

    public static Icon RadioUnchecked => RadioOff;

    /// <summary>A folder entry of a file view.</summary>
    public static Icon Folder => FolderCollapsed;
}
