/// <summary>How an object placed at a location is turned: its Euler angles in the frame given there.</summary>
internal interface IPlacement
{
    /// <summary>The Euler angles (radians) for an object at <paramref name="frame"/>, <paramref name="height"/> above the ground or the ellipsoid.</summary>
    Vector3 ComputeOrientation(GeocentricTransform transform, Affine3d frame, double height, bool clampToGround);
}
