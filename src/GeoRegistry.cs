/*
 * Keeps a serializable catalogue of named geodetic items, each stored under a key made from kind,
 * code and authority, plus a second map of alias keys that point to the key an item is stored
 * under. Register fills the maps and invalidates a per-kind cache. Search and Find resolve one
 * alias step before looking up the item. Encode and Decode write and read the same layout. A
 * lazily built, lock-guarded default instance holds the built-in units, ellipsoids, meridians,
 * datum, coordinate systems and operation methods, and Current falls back to it when no other
 * catalogue is set.
 */
using System;

internal sealed class GeoRegistry : SerializableBase, IItemCatalog, ISerializable
{
   /// <summary>
   /// Built on the first read of Default and cleared again by Reset.
   /// </summary>
   [Allocated]
   private static GeoRegistry defaultRegistry;

   /// <summary>
   /// Returned by Current when set; while it is null, Current hands out Default.
   /// </summary>
   [Allocated]
   private static IItemCatalog currentRegistry;

   /// <summary>
   /// Maps an alias key to the key its item is stored under in objects; Register only ever points
   /// an alias at a key taken from keys.
   /// </summary>
   private readonly IDictionaryBase<GeoObjectRef, GeoObjectRef> aliases;

   private string name;

   /// <summary>
   /// Holds the per-kind result of FindAll(kind); Register stores null for a kind so the next
   /// FindAll rebuilds it.
   /// </summary>
   private readonly IDictionaryBase<TokenKind, INamedItem[]> kindCache;

   /// <summary>
   /// Primary store from each key to its item.
   /// </summary>
   private readonly IDictionaryBase<GeoObjectRef, INamedItem> objects;

   /// <summary>
   /// Reverse of objects, used by Locate to find the key an item is stored under.
   /// </summary>
   private readonly IDictionaryBase<INamedItem, GeoObjectRef> keys;

   public static IItemCatalog Default
   {
      get
      {
         ThreadLock.Enter();
         try
         {
            // The built-in catalogue is created under ThreadLock on first access, so concurrent
            // first readers get the same instance.
            if (GeoRegistry.defaultRegistry == null)
            {
               GeoRegistry.defaultRegistry = GeoRegistry.CreateBuiltIn();
            }
            return GeoRegistry.defaultRegistry;
         }
         finally
         {
            ThreadLock.Exit();
         }
      }
   }

   public static IItemCatalog Current
   {
      get
      {
         ThreadLock.Enter();
         try
         {
            // With no catalogue set, this falls back to the built-in one; Default takes the same
            // lock again inside.
            if (GeoRegistry.currentRegistry == null)
            {
               return GeoRegistry.Default;
            }
            return GeoRegistry.currentRegistry;
         }
         finally
         {
            ThreadLock.Exit();
         }
      }
   }

   public string Name
   {
      get
      {
         return this.name;
      }
   }

   public static readonly ReadContext Descriptor;

   /// <summary>
   /// Creates an empty catalogue with the given name.
   /// </summary>
   public GeoRegistry(string name)
      : base(GeoRegistry.Descriptor)
   {
      this.name = name;
      this.objects = new ConfigHashMap<GeoObjectRef, INamedItem>(12);
      this.aliases = new ConfigHashMap<GeoObjectRef, GeoObjectRef>(12);
      this.keys = new ConfigHashMap<INamedItem, GeoObjectRef>(12);
      this.kindCache = new ConfigHashMap<TokenKind, INamedItem[]>(12);
   }

   /// <summary>
   /// Rebuilds the catalogue from the stream in the order Encode writes it: the name, then the item
   /// count and key/item pairs, then the alias count and alias/target pairs. All maps are cleared
   /// first, so anything registered before decoding is dropped. The keys map is refilled from the
   /// same pairs so Locate agrees with objects.
   /// </summary>
   public override ISerializable Decode(int version, BinaryStream2 stream)
   {
      this.name = stream.ReadString();
      this.objects.Clear();
      this.keys.Clear();
      this.kindCache.Clear();
      int count = stream.ReadInt32();
      for (int i = 0; i < count; i++)
      {
         GeoObjectRef key = (GeoObjectRef)stream.ReadObject();
         INamedItem item = (INamedItem)stream.ReadObject();
         this.objects.SetValue(key, item);
         this.keys.SetValue(item, key);
      }
      this.aliases.Clear();
      count = stream.ReadInt32();
      for (int j = 0; j < count; j++)
      {
         GeoObjectRef alias = (GeoObjectRef)stream.ReadObject();
         GeoObjectRef value = (GeoObjectRef)stream.ReadObject();
         this.aliases.SetValue(alias, value);
      }
      return this;
   }

   /// <summary>
   /// Does the same lookup as Search, but a missing item raises GeorefException carrying the
   /// requested key instead of returning null.
   /// </summary>
   public INamedItem Find(TokenKind kind, string code, Authority authority)
   {
      INamedItem item = this.Search(kind, code, authority);
      if (item == null)
      {
         throw GeorefException.Create("GeoRegistry.Lookup", new GeoObjectRef(kind, code, authority));
      }
      return item;
   }

   /// <summary>
   /// Returns every stored item; alias keys add no extra entries.
   /// </summary>
   public INamedItem[] FindAll()
   {
      return this.objects.SecondValues.ToArray();
   }

   /// <summary>
   /// Builds the array for one kind by scanning every stored key, then caches it until Register
   /// changes that kind.
   /// </summary>
   public INamedItem[] FindAll(TokenKind kind)
   {
      INamedItem[] array;
      if ((array = this.kindCache.GetValueOrDefault(kind, null)) != null)
      {
         return array;
      }
      IIndexedList<INamedItem> val = new ArrayList<INamedItem>(12);
      foreach (GeoObjectRef current in this.objects.FirstKeys)
      {
         if (current.Kind == kind)
         {
            val.Add(this.objects.GetValueOrDefault(current, null));
         }
      }
      array = val.ToArray();
      this.kindCache.SetValue(kind, array);
      return array;
   }

   /// <summary>
   /// Lists stored keys of the kind followed by alias keys of the kind, so an item registered under
   /// two codes appears twice: the WGS84 coordinate system appears under 4979 and under its alias
   /// 4326.
   /// </summary>
   public GeoObjectRef[] GetSlots(TokenKind kind)
   {
      IIndexedList<GeoObjectRef> val = new ArrayList<GeoObjectRef>(12);
      foreach (GeoObjectRef current in this.objects.FirstKeys)
      {
         if (current.Kind == kind)
         {
            val.Add(current);
         }
      }
      foreach (GeoObjectRef alias in this.aliases.FirstKeys)
      {
         if (alias.Kind == kind)
         {
            val.Add(alias);
         }
      }
      return val.ToArray();
   }

   /// <summary>
   /// Returns all stored keys, then all alias keys, with no filtering.
   /// </summary>
   public GeoObjectRef[] GetSlots()
   {
      IMutableList<GeoObjectRef> val = new ArrayList<GeoObjectRef>(12);
      val.AddRange(this.objects.FirstKeys);
      val.AddRange(this.aliases.FirstKeys);
      return val.ToArray();
   }

   /// <summary>
   /// Builds the key from its parts and, if that key is an alias, swaps in its target before
   /// looking it up in objects. Returns null when nothing matches.
   /// </summary>
   public INamedItem Search(TokenKind kind, string code, Authority authority)
   {
      GeoObjectRef key = new GeoObjectRef(kind, code, authority);
      GeoObjectRef alias;
      if ((alias = this.aliases.GetValueOrDefault(key, null)) != null)
      {
         key = alias;
      }
      return this.objects.GetValueOrDefault(key, null);
   }

   /// <summary>
   /// Stores the item under a key built from the item's own kind, code and authority. If the item
   /// is already stored under a different key, the new key only becomes an alias for that key:
   /// registering WGS84 as 4979 and then as 4326 stores it under 4979 and maps 4326 to 4979.
   /// Otherwise any alias using this key is removed, both maps are updated and the cache for the
   /// kind is cleared.
   /// </summary>
   public void Register(string code, Authority authority, INamedItem item)
   {
      GeoObjectRef key = new GeoObjectRef(item.Kind, code, authority);
      GeoObjectRef existing = this.Locate(item);
      GeoObjectRef target = existing;
      // target is the same reference as existing; when it equals the new key, the call is a repeat
      // registration, which falls through and rewrites the same entries.
      if (existing != null && !target.Equals(key))
      {
         this.aliases.SetValue(key, target);
         return;
      }
      // Removed so that Search no longer redirects this key away from the item about to be stored
      // under it.
      this.aliases.Remove(key, null);
      this.objects.SetValue(key, item);
      this.keys.SetValue(item, key);
      // Invalidates FindAll for this kind; alias-only registrations return earlier and leave the
      // cache alone, because FindAll reads only objects.
      this.kindCache.SetValue(item.Kind, null);
   }

   /// <summary>
   /// Returns the key the item is stored under, or null if it was never stored directly.
   /// </summary>
   public GeoObjectRef Locate(INamedItem item)
   {
      return this.keys.GetValueOrDefault(item, null);
   }

   /// <summary>
   /// Writes the name, then the count and key/item pairs of objects, then the count and pairs of
   /// aliases; Decode reads in the same order, so the two must change together. keys and kindCache
   /// are not written because Decode refills keys from the pairs and clears the cache.
   /// </summary>
   public override void Encode(int version, BinaryStream2 stream)
   {
      stream.WriteString(this.name);
      MapEntry<GeoObjectRef, INamedItem>[] objectEntries = this.objects.ToArray();
      stream.WriteInt32(objectEntries.Length);
      for (int i = 0; i < objectEntries.Length; i++)
      {
         stream.WriteObject(objectEntries[i].Key);
         stream.WriteObject(objectEntries[i].Value);
      }
      MapEntry<GeoObjectRef, GeoObjectRef>[] aliasEntries = this.aliases.ToArray();
      stream.WriteInt32(aliasEntries.Length);
      for (int j = 0; j < aliasEntries.Length; j++)
      {
         stream.WriteObject(aliasEntries[j].Key);
         stream.WriteObject(aliasEntries[j].Value);
      }
   }

   /// <summary>
   /// The name stays null until Decode sets it.
   /// </summary>
   [Constructor]
   public GeoRegistry()
      : base(GeoRegistry.Descriptor)
   {
      this.objects = new ConfigHashMap<GeoObjectRef, INamedItem>(12);
      this.aliases = new ConfigHashMap<GeoObjectRef, GeoObjectRef>(12);
      this.keys = new ConfigHashMap<INamedItem, GeoObjectRef>(12);
      this.kindCache = new ConfigHashMap<TokenKind, INamedItem[]>(12);
   }

   /// <summary>
   /// Fills a new catalogue with the built-in items and names it from a template filled with the
   /// module's version text and build date. Codes need to be unique only within a kind, because the
   /// key includes the item's kind: 1024 holds both an ellipsoid and an operation method. Items
   /// given more than once, such as MethodF under 9801 and 9802, are stored under their first code,
   /// and the later codes are reached through aliases.
   /// </summary>
   private static GeoRegistry CreateBuiltIn()
   {
      ModuleVersion version = TerrainModuleInfo.Instance;
      GeoRegistry registry = new GeoRegistry(TextBuilder.CreateEncoder("BuiltIn/Tinman-#-#").WithText(version.VersionText, null).WithDate(version.BuildDate, null));
      Authority epsg = Authority.Epsg;
      registry.Register("1028", epsg, UnitOfMeasure.PartPerBillion);
      registry.Register("9001", epsg, UnitOfMeasure.Metre);
      registry.Register("9002", epsg, UnitOfMeasure.Foot);
      registry.Register("9036", epsg, UnitOfMeasure.Kilometre);
      registry.Register("9101", epsg, UnitOfMeasure.Radian);
      registry.Register("9102", epsg, UnitOfMeasure.Degree);
      registry.Register("9103", epsg, UnitOfMeasure.ArcMinute);
      registry.Register("9104", epsg, UnitOfMeasure.ArcSecond);
      registry.Register("9105", epsg, UnitOfMeasure.Grad);
      registry.Register("9201", epsg, UnitOfMeasure.Unity);
      registry.Register("9202", epsg, UnitOfMeasure.PartPerMillion);
      registry.Register("1024", epsg, Ellipsoid.CGCS2000);
      registry.Register("1025", epsg, Ellipsoid.GSK2011);
      registry.Register("1026", epsg, Ellipsoid.Zach1812);
      registry.Register("7001", epsg, Ellipsoid.Airy1830);
      registry.Register("7002", epsg, Ellipsoid.AiryModified1849);
      registry.Register("7003", epsg, Ellipsoid.AustralianNationalSpheroid);
      registry.Register("7004", epsg, Ellipsoid.Bessel1841);
      registry.Register("7005", epsg, Ellipsoid.BesselModified);
      registry.Register("7008", epsg, Ellipsoid.Clarke1866);
      registry.Register("7010", epsg, Ellipsoid.Clarke1880Benoit);
      registry.Register("7011", epsg, Ellipsoid.Clarke1880IGN);
      registry.Register("7012", epsg, Ellipsoid.Clarke1880RGS);
      registry.Register("7013", epsg, Ellipsoid.Clarke1880Arc);
      registry.Register("7014", epsg, Ellipsoid.Clarke1880SGA1922);
      registry.Register("7015", epsg, Ellipsoid.Everest1830Adjustment1937);
      registry.Register("7016", epsg, Ellipsoid.Everest1830Definition1967);
      registry.Register("7018", epsg, Ellipsoid.Everest1830Modified);
      registry.Register("7019", epsg, Ellipsoid.GRS1980);
      registry.Register("7020", epsg, Ellipsoid.Helmert1906);
      registry.Register("7021", epsg, Ellipsoid.IndonesianNationalSpheroid);
      registry.Register("7022", epsg, Ellipsoid.International1924);
      registry.Register("7024", epsg, Ellipsoid.Krassowsky1940);
      registry.Register("7025", epsg, Ellipsoid.NWL9D);
      registry.Register("7027", epsg, Ellipsoid.Plessis1817);
      registry.Register("7028", epsg, Ellipsoid.Struve1860);
      registry.Register("7029", epsg, Ellipsoid.WarOffice);
      registry.Register("7030", epsg, Ellipsoid.WGS84);
      registry.Register("7031", epsg, Ellipsoid.GEM10C);
      registry.Register("7032", epsg, Ellipsoid.OSU86F);
      registry.Register("7033", epsg, Ellipsoid.OSU91A);
      registry.Register("7036", epsg, Ellipsoid.GRS1967);
      registry.Register("7041", epsg, Ellipsoid.AverageTerrestrialSystem1977);
      registry.Register("7043", epsg, Ellipsoid.WGS72);
      registry.Register("7044", epsg, Ellipsoid.Everest1830Definition1962);
      registry.Register("7045", epsg, Ellipsoid.Everest1830Definition1975);
      registry.Register("7048", epsg, Ellipsoid.GRS1980AuthalicSphere);
      registry.Register("7049", epsg, Ellipsoid.IAG1975);
      registry.Register("7050", epsg, Ellipsoid.GRS1967Modified);
      registry.Register("7051", epsg, Ellipsoid.Danish1876);
      registry.Register("7052", epsg, Ellipsoid.Clarke1866AuthalicSphere);
      registry.Register("7053", epsg, Ellipsoid.Hough1960);
      registry.Register("7054", epsg, Ellipsoid.PZ90);
      registry.Register("7055", epsg, Ellipsoid.Clarke1880InternationalFoot);
      registry.Register("7056", epsg, Ellipsoid.Everest1830RSO1969);
      registry.Register("7057", epsg, Ellipsoid.International1924AuthalicSphere);
      registry.Register("7058", epsg, Ellipsoid.Hughes1980);
      registry.Register("8901", epsg, Meridian.Greenwich);
      registry.Register("8902", epsg, Meridian.Lisbon);
      registry.Register("8903", epsg, Meridian.Paris);
      registry.Register("8904", epsg, Meridian.Bogota);
      registry.Register("8905", epsg, Meridian.Madrid);
      registry.Register("8906", epsg, Meridian.Rome);
      registry.Register("8907", epsg, Meridian.Bern);
      registry.Register("8908", epsg, Meridian.Jakarta);
      registry.Register("8909", epsg, Meridian.Ferro);
      registry.Register("8910", epsg, Meridian.Brussels);
      registry.Register("8911", epsg, Meridian.Stockholm);
      registry.Register("8912", epsg, Meridian.Athens);
      registry.Register("8913", epsg, Meridian.Oslo);
      registry.Register("8914", epsg, Meridian.ParisRgs);
      registry.Register("6326", epsg, Datum.Wgs84);
      registry.Register("3857", epsg, CoordinateSystem.PseudoMercator);
      registry.Register("4979", epsg, CoordinateSystem.WGS84);
      registry.Register("4326", epsg, CoordinateSystem.WGS84);
      registry.Register("1024", epsg, CoordinateOperationMethod.MethodK);
      registry.Register("1028", epsg, CoordinateOperationMethod.MethodC);
      registry.Register("9801", epsg, CoordinateOperationMethod.MethodF);
      registry.Register("9802", epsg, CoordinateOperationMethod.MethodF);
      registry.Register("9804", epsg, CoordinateOperationMethod.MethodH);
      registry.Register("9805", epsg, CoordinateOperationMethod.MethodH);
      registry.Register("9806", epsg, CoordinateOperationMethod.MethodB);
      registry.Register("9807", epsg, CoordinateOperationMethod.MethodNoFlag);
      registry.Register("9808", epsg, CoordinateOperationMethod.MethodFlag);
      registry.Register("9809", epsg, CoordinateOperationMethod.MethodI);
      registry.Register("9810", epsg, CoordinateOperationMethod.MethodJ);
      registry.Register("9812", epsg, CoordinateOperationMethod.MethodIndexZero);
      registry.Register("9815", epsg, CoordinateOperationMethod.MethodIndexOne);
      registry.Register("9820", epsg, CoordinateOperationMethod.MethodE);
      registry.Register("9822", epsg, CoordinateOperationMethod.MethodA);
      registry.Register("9829", epsg, CoordinateOperationMethod.MethodJ);
      registry.Register("9835", epsg, CoordinateOperationMethod.MethodG);
      return registry;
   }

   /// <summary>
   /// Maps an item kind to the name of its configuration section. OperationMethod and Parameter
   /// have no section and yield null without a report; any other unlisted kind is reported as
   /// unknown and also yields null.
   /// </summary>
   internal static string GetConfigSectionName(TokenKind kind)
   {
      switch (kind)
      {
         case TokenKind.CoordinateSystem:
            return "CoordSysIds";
         case TokenKind.VerticalDatum:
            return "VerticalIds";
         case TokenKind.DatumOperation:
            return "DatumOpIds";
         case TokenKind.Unit:
            return "UnitIds";
         case TokenKind.Ellipsoid:
            return "EllipsoidIds";
         case TokenKind.Meridian:
            return "MeridianIds";
         case TokenKind.Datum:
            return "DatumIds";
         case TokenKind.CoordinateOperation:
            return "CoordOpIds";
         default:
         {
            switch (kind)
            {
               case TokenKind.OperationMethod:
               case TokenKind.Parameter:
                  break;
               default:
                  TinmanException.ReportUnknownItem("GeoRegistry.CreateConfig_Name", "GeoObjectType", (int)kind);
                  break;
            }
            return null;
         }
      }
   }

   /// <summary>
   /// Clears both static catalogues, so the next read of Default builds a fresh built-in one and
   /// Current falls back to it.
   /// </summary>
   internal static void Reset()
   {
      GeoRegistry.currentRegistry = null;
      GeoRegistry.defaultRegistry = null;
   }

   static GeoRegistry()
   {
      // Creates the descriptor that both constructors pass to the base class.
      GeoRegistry.Descriptor = new ComponentFormatOf<GeoRegistry>("GeoRegistry", 47);
   }
}
