using System;


/// <summary>
/// Internal representation of a projection method.
/// </summary>
internal abstract partial class ProjectionBase2 : IRangeValue, IHasOpenState
{
   /// <summary>
   /// Forward mapping from latitude and longitude in radians to an east/north map point.
   /// </summary>
   public abstract Point2 Interpolate(double p0, double p1);

   /// <summary>
   /// Inverse mapping. The result holds longitude in X and latitude in Y.
   /// </summary>
   public abstract Point2 Extrapolate(double p0, double p1);

   /// <summary>
   /// Only wrappers and cube-face tiles override this.
   /// </summary>
   public virtual Boolean IsWrapping => false;

   /// <summary>
   /// Flips the inputs/outputs of the projection to match the specified flags.
   /// </summary>
   public virtual IRangeValue WithFlags(LayerFlags f) =>
      (f & (LayerFlags.Flip | LayerFlags.Invert)) == 0 ? this : new FlippedProjection(this, f);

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
   protected static Boolean IsOutOfLatitude(double a, double b = 0, double x = Math.PI / 2) =>
      Math.Abs(a) > Math.PI / 2 || Math.Abs(a - b) > x;

   /// <summary>
   /// Returns true if the longitude is outside the valid domain of the projection.
   /// </summary>
   [HotPath]
   protected static Boolean IsOutOfLongitude(double a, double b, double x = Math.PI / 2) =>
      Math.Abs(GeorefUtil.NormalizeLongitude(a - b)) > x;
}
