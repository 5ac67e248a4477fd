/*
 * Measures how a grid is distorted at a point. It maps the point and its neighbours one step along
 * X and one step along Y either to geocentric space, through the projection transform, or to plain
 * local coordinates when the coordinate system is empty. It then compares the two step vectors.
 * The constructor prepares the geocentric converter and the transform once, for use in all later
 * calls.
 */
using System;

internal sealed class ProjectionDistortionCalculator
{
   private readonly CoordinateSystem coordinateSystem;

   private readonly GeocentricTransform geocentric;

   private readonly IRangeValue transform;

   private readonly IOrigin origin;

   [HotPath]
   public DoubleVector4 CalculateDistortion(Point2 point, UnitOfMeasure unit = null)
   {
      UnitOfMeasure targetUnit;
      if ((targetUnit = unit) == null)
      {
         targetUnit = UnitOfMeasure.Metre;
      }
      Vector3 center;
      Vector3 stepX;
      Vector3 stepY;
      UnitOfMeasure sourceUnit;
      if (this.coordinateSystem.IsEmpty)
      {
         center = Converter.ToVector3(ViewportExtensions.ToViewCoords(this.origin, point), 0.0);
         stepX = Converter.ToVector3(ViewportExtensions.ToViewCoords(this.origin, point.Add(1.0, 0.0)), 0.0).Subtract(center);
         stepY = Converter.ToVector3(ViewportExtensions.ToViewCoords(this.origin, point.Add(0.0, 1.0)), 0.0).Subtract(center);
         sourceUnit = this.coordinateSystem.LocalUnit;
      }
      else
      {
         // Without a transform or a geographic base the steps cannot be mapped, so the maximum
         // vector signals that there is no result; geocentric is set exactly when Geographic was
         // present at construction.
         if (this.transform == null || this.coordinateSystem.Geographic == null)
         {
            return DoubleVector4.Maximum;
         }
         center = this.geocentric.ToGeocentric(ProjectionMethodExtensions.ProjectPoint(this.transform, ViewportExtensions.ToViewCoords(this.origin, point)), 0.0, Corner.Default);
         stepX = this.geocentric.ToGeocentric(ProjectionMethodExtensions.ProjectPoint(this.transform, ViewportExtensions.ToViewCoords(this.origin, point.Add(1.0, 0.0))), 0.0, Corner.Default).Subtract(center);
         stepY = this.geocentric.ToGeocentric(ProjectionMethodExtensions.ProjectPoint(this.transform, ViewportExtensions.ToViewCoords(this.origin, point.Add(0.0, 1.0))), 0.0, Corner.Default).Subtract(center);
         sourceUnit = this.geocentric.Unit;
      }
      // The result holds the X step length, the Y step length, the square root of the
      // parallelogram area and the angle between the steps in degrees, with the first three
      // converted to the target unit. Steps (2,0,0) and (0,3,0) give 2, 3, √6 ≈ 2.449 and 90.
      return new DoubleVector4(sourceUnit.ConvertTo(stepX.Length, targetUnit), sourceUnit.ConvertTo(stepY.Length, targetUnit), sourceUnit.ConvertTo(MathUtil.Sqrt(stepX.Cross(stepY).Length), targetUnit), MathUtil.Acos(stepX.Normalize().Dot(stepY.Normalize())) * 57.29577951308232);
   }

   internal ProjectionDistortionCalculator(CoordinateSystem coordinateSystem, IOrigin origin)
   {
      this.coordinateSystem = coordinateSystem;
      this.origin = origin;
      if (coordinateSystem.Geographic != null)
      {
         this.geocentric = GeocentricTransform.Create(coordinateSystem.Geographic);
      }
      this.transform = coordinateSystem.TryCreateTransform();
   }
}
