/// <summary>The lens settings of a camera that fix its view angle.</summary>
internal interface ICameraState
{
    /// <summary>Zoom factor; 1 or more.</summary>
    double Zoom { get; }

    /// <summary>Viewing distance; 0 when the field of view sets the view angle.</summary>
    double Distance { get; }

    double FieldOfView { get; }
}
