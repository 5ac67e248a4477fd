/// <summary>
/// Looks up datum operations and alternate items in an item catalogue, using only the catalogue's
/// FindAll, Search and Locate.
/// </summary>
internal static class TransformLookupExtensions
{
   /// <summary>
   /// Scans datum operations for one that links source and target by equal georeferences and for
   /// one that links them by equal projected parts, taking an operation's inverse when it runs from
   /// target to source. A second match in either group makes the result ambiguous and returns null.
   /// If both are found they are merged, geographic first; if only one is found it is returned
   /// alone; if none is found the result is null.
   /// </summary>
   public static ICopyable FindTransform(this IItemCatalog catalog, CoordinateSystem source, CoordinateSystem target)
   {
      INamedItem[] operations = catalog.FindAll(TokenKind.DatumOperation);
      ICopyable geoTransform = null;
      ICopyable projTransform = null;
      for (int i = 0; i < operations.Length; i++)
      {
         ToWgs84Transform operation = (ToWgs84Transform)operations[i];
         if (GeorefUtil.GeorefsEqual(source, operation.SourceCrs) && GeorefUtil.GeorefsEqual(target, operation.TargetCrs))
         {
            if (geoTransform != null)
            {
               return null;
            }
            geoTransform = operation.Transform;
         }
         else if (GeorefUtil.GeorefsEqual(source, operation.TargetCrs) && GeorefUtil.GeorefsEqual(target, operation.SourceCrs))
         {
            if (geoTransform != null)
            {
               return null;
            }
            geoTransform = operation.Transform.Inverse();
         }
         if (GeorefUtil.ProjectedEqual(source, operation.SourceCrs) && GeorefUtil.ProjectedEqual(target, operation.TargetCrs))
         {
            if (projTransform != null)
            {
               return null;
            }
            projTransform = operation.Transform;
         }
         else if (GeorefUtil.ProjectedEqual(source, operation.TargetCrs) && GeorefUtil.ProjectedEqual(target, operation.SourceCrs))
         {
            if (projTransform != null)
            {
               return null;
            }
            projTransform = operation.Transform.Inverse();
         }
      }
      if (geoTransform != null)
      {
         if (projTransform != null)
         {
            return geoTransform.Merge(projTransform);
         }
         return geoTransform;
      }
      else
      {
         return projTransform;
      }
   }

   public static INamedItem FindObjectByKey(this IItemCatalog catalog, GeoObjectRef key)
   {
      if (key == null)
      {
         return null;
      }
      return catalog.Search(key.Kind, key.Code, key.Authority);
   }

   /// <summary>
   /// Returns the item stored under the key this item was registered with, or the item itself when
   /// it has no registered key or nothing is stored under that key.
   /// </summary>
   public static INamedItem FindAlternate(this IItemCatalog catalog, INamedItem item)
   {
      INamedItem found = catalog.FindObjectByKey(catalog.Locate(item));
      if (found == null)
      {
         return item;
      }
      return found;
   }
}
