/// <summary>
/// Provides raster-derived queries for a sourced layer: a map view, a zoom level chosen by matching
/// distortion scales, a full-resolution raster and the vertical unit.
/// </summary>
internal static class ZoomLevelExtensions
{
   public static IPointEvaluator CreateView(this ISourced source, CoordinateSystem coordSys, Rect2d bounds, ICopyable transform = null)
   {
      return new MapTransform(source, coordSys, bounds, transform, true);
   }

   public static int FindZoomLevel(this ISourced source, out DoubleVector4 range)
   {
      Raster raster;
      if ((raster = source.Source) == null)
      {
         range = DoubleVector4.Maximum;
         return 0;
      }
      CoordinateSystem coordSys = source.Source.CoordSystem.WithoutProjection();
      Point2 center = new Point2((double)source.Layer.X / 2.0, (double)source.Layer.Y / 2.0);
      double scale;
      // The Z value of CalculateDistortion at the layer centre is the scale to match; a non-finite
      // value yields level 0 and the maximum range.
      if (!MathUtil.IsFinite(scale = raster.ToExtent().CalculateDistortion(center, null).Z))
      {
         range = DoubleVector4.Maximum;
         return 0;
      }
      double lowerScale = 0.0;
      double upperScale = 0.0;
      int lowerSize;
      int upperSize;
      // Tries cube rasters of 256, 512, 1024 and more cells (sizes 257, 513, 1025 via 2n−1) until
      // the scale at a cube's centre falls to the source scale or below. The positive-size check
      // also stops the loop if the doubling wraps negative.
      if (scale > 0.0)
      {
         lowerSize = 0;
         upperSize = 257;
         do
         {
            lowerScale = upperScale;
            upperScale = new Raster(coordSys, RasterTransform.CreateCube(upperSize - 1, coordSys.GeographicUnit), null).ToExtent().CalculateDistortion(new Point2((double)(upperSize - 1) / 2.0, (double)(upperSize - 1) / 2.0), null).Z;
            if (upperScale <= scale)
            {
               break;
            }
            lowerSize = upperSize;
            upperSize = upperSize * 2 - 1;
         }
         while (upperSize > 0 && upperSize <= 1073741825);
      }
      else
      {
         // For a scale that is not positive, both sizes and both scales stay 0, so the choice
         // below returns 0.
         lowerSize = (upperSize = 0);
      }
      range = new DoubleVector4((double)lowerSize, lowerScale, (double)upperSize, upperScale);
      // Picks whichever bracketing size has the scale closer to the source scale.
      if (MathUtil.Abs(lowerScale - scale) < MathUtil.Abs(upperScale - scale))
      {
         return lowerSize;
      }
      return upperSize;
   }

   public static Raster GetFullResolutionView(this ISourced source)
   {
      Raster raster;
      if ((raster = source.Source) == null)
      {
         return null;
      }
      return raster.WithResolution(1073741824);
   }

   public static UnitOfMeasure GetVerticalUnit(this ISourced source)
   {
      Raster raster;
      if ((raster = source.Source) == null)
      {
         // With no source raster, the unit falls back to metres.
         return UnitOfMeasure.Metre;
      }
      return raster.CoordSystem.VerticalUnit;
   }
}
