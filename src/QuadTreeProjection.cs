/*
 * Projects longitude and latitude onto one face of a cube map and back, using face coordinates on
 * a grid of Size = 2^30 units centred at Half and scaled to distances on a sphere of the given
 * radius. Points the face conversion marks invalid yield Point2.Invalid.
 */
using System;


internal sealed class QuadTreeProjection : ProjectionMethodBase
{
   const int Size = 1073741824;
   const double Half = 536870912d;

   readonly Orientation face;
   readonly double scale;

   public override Boolean IsWrapping => true;

   public override Point2 Interpolate(double lat, double lon)
   {
      CubeDirection d = CubemapMath.VectorToFaceCoord(CubemapMath.SphericalToCubeVector(lon, lat, Size), face, Size);
      if(d.IsInvalid)
         return Point2.Invalid;
      return new Point2((d.U - Half) * scale, (d.V - Half) * scale);
   }

   public override Point2 Extrapolate(double east, double north) =>
      CubemapMath.VectorToFacePixel(CubemapMath.FaceCoordToVector(east / scale + Half, north / scale + Half, face, Size), Size);

   internal QuadTreeProjection(Orientation face, double radius)
   {
      this.face = face;
      // A face coordinate of Size maps to Half·scale = radius·π/4.
      scale = Math.PI / 4 * radius / Half;
   }
}
