/// <summary>A scrollable view: scroll offsets (Current horizontal, Maximum vertical), view and content sizes.</summary>
internal interface ICounterSet
{
    int Current { get; set; }

    int Maximum { get; set; }

    int Width { get; }

    int Height { get; }

    int ViewWidth { get; }

    int ViewHeight { get; }

    int ContentWidth { get; }

    int ContentHeight { get; }

    int ScrollStep { get; }

    void Open();
}
