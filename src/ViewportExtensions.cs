/*
 * Helpers over IOrigin. They convert points through its Sample and Project methods, extract a
 * scale-and-offset pair from its matrix, and translate it so that a round-tripped grid centre
 * stays within reach.
 */
using System;

internal static class ViewportExtensions
{
   [HotPath]
   public static Vector3 ProjectToGeo(this IOrigin origin, Point2 point)
   {
      return origin.Sample(point.X, point.Y);
   }

   public static bool TryGetBounds(this IOrigin origin, bool allowNonUniform, bool allowNegative, out Point2 scale, out Point2 offset)
   {
      scale = Point2.Zero;
      offset = Point2.Zero;
      Matrix3 matrix = origin.Matrix;
      // Only a non-identity matrix qualifies, and it must have nonzero diagonal scales, zero
      // off-diagonal terms and a last row of (0,0,1).
      if (matrix.Equals(Matrix3.Identity) || !MathUtil.AreClose(matrix.M01, 0.0) || !MathUtil.AreClose(matrix.M10, 0.0) || !MathUtil.AreClose(matrix.M20, 0.0) || !MathUtil.AreClose(matrix.M21, 0.0) || !MathUtil.AreClose(matrix.M22, 1.0) || MathUtil.AreClose(matrix.M00, 0.0) || MathUtil.AreClose(matrix.M11, 0.0))
      {
         return false;
      }
      if (!allowNonUniform && !MathUtil.AreClose(MathUtil.Abs(matrix.M00), MathUtil.Abs(matrix.M11)))
      {
         return false;
      }
      if (!allowNegative)
      {
         if (matrix.M00 < 0.0 || matrix.M11 < 0.0)
         {
            return false;
         }
      }
      // For M00 2, M11 −2, M02 10 and M12 5, the call fails when allowNegative is false; when it
      // is true it gives scale (2,−2) and offset (10,5).
      scale = new Point2(matrix.M00, matrix.M11);
      offset = new Point2(matrix.M02, matrix.M12);
      return true;
   }

   [HotPath]
   public static Point2 ToViewCoords(this IOrigin origin, Point2 point)
   {
      return origin.Project(point.X, point.Y, 0.0);
   }

   [HotPath]
   public static Point2 ProjectToScreen(this IOrigin origin, Vector3 point)
   {
      return origin.Project(point.X, point.Y, point.Z);
   }

   /// <summary>
   /// Sends the grid centre through the transform and back. An axis is translated only when the
   /// centre lands more than the full size away: a width of 256, centre 128 and returned X 600 give
   /// an offset of 472, so the origin shifts by 472.
   /// </summary>
   public static IOrigin FitToBounds(this IOrigin origin, RasterGridPosition size, IRangeValue transform)
   {
      if (size.Shape == SwitchState.On)
      {
         return origin;
      }
      Point2 center = new Point2(size.X, size.Y).Divide(2.0);
      IOrigin result = origin;
      Point2 geo = ProjectionMethodExtensions.ProjectPoint(transform, origin.ToViewCoords(center));
      Vector3 screen = origin.ProjectToGeo(transform.Interpolate(geo.Y, geo.X));
      double offset = screen.X - center.X;
      if (MathUtil.Abs(offset) > size.X)
      {
         result = result.Translate(offset, 0.0);
      }
      offset = screen.Y - center.Y;
      if (MathUtil.Abs(offset) > size.Y)
      {
         result = result.Translate(0.0, offset);
      }
      return result;
   }
}
