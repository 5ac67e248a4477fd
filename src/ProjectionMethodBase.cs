using System;


/// <summary>
/// Internal representation of a projection method.
/// </summary>
internal abstract partial class ProjectionMethodBase : IRangeValue, IHasOpenState
{
   /// <summary>
   /// Forward mapping from latitude and longitude in radians to an east/north map point.
   /// </summary>
   public abstract Point2 Interpolate(double lat, double lon);

   /// <summary>
   /// Inverse mapping. The result holds longitude in X and latitude in Y.
   /// </summary>
   public abstract Point2 Extrapolate(double x, double y);

   /// <summary>
   /// Only wrappers and cube-face tiles override this.
   /// </summary>
   public virtual Boolean IsWrapping => false;

   /// <summary>
   /// Flips the inputs/outputs of the projection to match the specified flags.
   /// </summary>
   public virtual IRangeValue WithFlags(LayerFlags flags) =>
      (flags & (LayerFlags.Flip | LayerFlags.Invert)) == 0 ? this : new FlippedProjection(this, flags);

   /// <summary>
   /// Returns true if the point is outside the valid domain of the projection.
   /// </summary>
   [Hook]
   public virtual Boolean IsInRange(double lat, double lon) =>
      IsOutOfLatitude(lat, 0, Math.PI / 2);

   /// <summary>
   /// Returns true if the latitude is outside the valid domain of the projection.
   /// </summary>
   [HotPath]
   protected static Boolean IsOutOfLatitude(double lat, double center = 0, double range = Math.PI / 2) =>
      Math.Abs(lat) > Math.PI / 2 || Math.Abs(lat - center) > range;

   /// <summary>
   /// Returns true if the longitude is outside the valid domain of the projection.
   /// </summary>
   [HotPath]
   protected static Boolean IsOutOfLongitude(double lon, double center, double range = Math.PI / 2) =>
      Math.Abs(GeorefUtil.NormalizeLongitude(lon - center)) > range;
}
