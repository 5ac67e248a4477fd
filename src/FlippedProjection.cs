/*
 * Wraps another projection and, per the Flip and Invert flags, swaps or negates the projected axes
 * while passing range checks straight through. Extrapolate undoes on its input the two steps
 * Interpolate applies. Negating both axes commutes with swapping them, so the order of the two
 * steps does not change results.
 */
using System;


internal sealed class FlippedProjection : ProjectionMethodBase
{
   readonly Boolean swap;
   readonly Boolean inv;
   readonly IRangeValue proj;

   public override Boolean IsWrapping => proj.IsOpen ^ swap ^ inv;

   public override IRangeValue WithFlags(LayerFlags flags)
   {
      if((flags & (LayerFlags.Flip | LayerFlags.Invert)) == 0) return this;
      // XORing in this wrapper's own state makes a repeated flag cancel: with swap set, a request
      // for Flip reaches the wrapped projection with no Flip.
      flags ^= swap ? LayerFlags.Flip : default(LayerFlags);
      flags ^= inv ? LayerFlags.Invert : default(LayerFlags);
      return proj.WithFlags(flags);
   }

   public override Boolean IsInRange(double lat, double lon) => proj.IsInRange(lat, lon);

   public override Point2 Interpolate(double lat, double lon)
   {
      var v = proj.Interpolate(lat, lon);
      if(inv)
         v = v.Negate();
      if(swap)
         v = new Point2(v.Y, v.X);
      return v;
   }
   public override Point2 Extrapolate(double east, double north)
   {
      if(inv)
      {
         east = -east;
         north = -north;
      }
      if(swap)
      {
         var t = east;
         east = north;
         north = t;
      }
      return proj.Extrapolate(east, north);
   }

   public override String ToString() =>
      (swap & inv) ? TextBuilder.ConcatValueWithString(proj, "_Flip_Inv") :
      swap ? TextBuilder.ConcatValueWithString(proj, "_Flip") :
      inv ? TextBuilder.ConcatValueWithString(proj, "_Inv") :
      proj.ToString();

   internal FlippedProjection(IRangeValue projection, LayerFlags flags)
   {
      proj = projection;
      swap = (flags & LayerFlags.Flip) != 0;
      inv = (flags & LayerFlags.Invert) != 0;
   }
}
