/*
 * Writes a model tree to one binary file in two passes. The collect pass walks nodes depth-first
 * from the root and enters each distinct node, mesh, geometry, material and texture into a map
 * with a placeholder offset of -1. It also raises the format version to the lowest one that can
 * hold what it sees. The write pass emits a header, then geometries, textures and materials, each
 * sorted, then the node tree. As each record is written its byte offset replaces the placeholder,
 * so later records point back at earlier ones by offset, and the root node's offset is patched
 * into the header last.
 */
using System ;

/// <summary>
/// Runs as an Operation: RunCore does the whole export, and ReleaseResources frees whatever a
/// finished or failed run left open.
/// </summary>
sealed class ModelExporter : Operation
{
/// <summary>
/// Output file that RunCore creates; ToConfig also records it.
/// </summary>
private FilePath _Path ;

     /// <summary>
     /// Maps each geometry to -1 after collection, then to its record's byte position once
     /// WriteGeometries reaches it; node and mesh records copy these values, and Get yields -1 for
     /// a geometry that has no entry.
     /// </summary>
     private ConfigHashMap < ITypeRef , Int64 > _Geometries ;
 
     /// <summary>
     /// Filled the same way by WriteMaterials; node records read it, so materials must be written
     /// before the node tree.
     /// </summary>
     private ConfigHashMap < IStyleSheet , Int64 > _Materials ;
 
     /// <summary>
     /// Source whose root RunCore exports; ReleaseResources disposes it.
     /// </summary>
     [ Borrowed ] private IDisposableSession _Model ;
 
     /// <summary>
     /// Holds -1 once a node is collected and its record position once WriteNode starts it, which
     /// lets a child reached again be referenced by offset instead of rewritten.
     /// </summary>
     private CountSet < IModelNode , Int64 > _Nodes ;
 
     /// <summary>
     /// Collection uses it to spot meshes shared by several nodes; only version 5 output replaces
     /// the -1 with record positions, which later repeats point back to.
     /// </summary>
     private ConfigHashMap < IMemberSymbol , Int64 > _Meshes ;
 
     /// <summary>
     /// First-sighting index keyed by object identity; every collector registers new objects here,
     /// and CompareByOrder uses the indices as the last tie-break of each sort.
     /// </summary>
     private ObjectIndex2 < Object > _ObjectOrder ;
 
     /// <summary>
     /// Structured writer created over _Stream in RunCore, used for metadata, unit maps and
     /// serialized transforms.
     /// </summary>
     private BinaryStream2 _Writer ;
 
     /// <summary>
     /// Buffered output with a 65536-byte buffer; RunCore disposes and clears it when it reaches
     /// the end, so ReleaseResources only closes it after a run that threw.
     /// </summary>
     [ Borrowed ] private BinaryStream _Stream ;
 
     /// <summary>
     /// Filled by WriteTextures; material records and CompareMaterials read these offsets, which is
     /// why textures are written before materials.
     /// </summary>
     private ConfigHashMap < IScopeNode , Int64 > _Textures ;
 
     /// <summary>
     /// Lowest format version the content needs; it starts at 1 and only RequireVersion raises it,
     /// all during collection, so it is final before the header stores it.
     /// </summary>
     private Int32 _Version ;
 
     /// <summary>
     /// Binder taken from the shared ModelImportProvider instance, the same object ToConfig uses.
     /// </summary>
     public static IBinder < Drawing > ModelFactory { get { return ModelImportProvider . Factory . GetInstance ( ) ; } }
 
     /// <summary>
     /// Describes this export under the keys "model" and "path", which
     /// ModelImportProvider.Deserialize reads back to build an equivalent exporter.
     /// </summary>
     public override ConfigValue ToConfig ( ) { return ModelImportProvider . Factory . GetInstance ( ) . Schema . GetDefaults ( ) . NewInstance ( ) . SetConfigured ( "model" , _Model ) . SetPath ( "path" , _Path ) . Resolve ( this ) ; }
 
     public override String Name { get { return "Model.CMH" ; } }
 
     /// <summary>
     /// Disposes the stream before the model, then drops every map so a released exporter holds no
     /// references.
     /// </summary>
     protected override void ReleaseResources ( ) { if ( _Stream != null ) { _Stream . Dispose ( ) ; _Stream = null ; } if ( _Model != null ) { _Model . Dispose ( ) ; _Model = null ; } _Path = null ; _Geometries = null ; _Materials = null ; _Nodes = null ; _Meshes = null ; _Writer = null ; _Textures = null ; _ObjectOrder = null ; base . ReleaseResources ( ) ; }
 
     /// <summary>
     /// Collection must finish first: it fixes _Version, which the header stores and every writer
     /// consults, and it sizes progress at 8 per geometry, 64 per texture and 1 per material and
     /// node. The header is a fixed 64-bit magic, the version as a varint and an 8-byte slot saved
     /// by PushPosition. Geometries, textures and materials follow in that order because materials
     /// need texture offsets and nodes need geometry and material offsets. PopPosition returns to
     /// the slot for the root offset. On cancellation writers stop early and the path is removed
     /// after closing.
     /// </summary>
     protected override void RunCore ( IProgress progress ) { _Geometries = new ConfigHashMap < ITypeRef , Int64 > ( new Equality < ITypeRef > ( AreEqual ) , 12 ) ; _Materials = new ConfigHashMap < IStyleSheet , Int64 > ( new Equality < IStyleSheet > ( EqualityHelper < IStyleSheet > . Default ) , 12 ) ; _Nodes = new CountSet < IModelNode , Int64 > ( 12 ) ; _Meshes = new ConfigHashMap < IMemberSymbol , Int64 > ( new Equality < IMemberSymbol > ( EqualityHelper < IMemberSymbol > . Default ) , 12 ) ; _Textures = new ConfigHashMap < IScopeNode , Int64 > ( new Equality < IScopeNode > ( AreEqual ) , 12 ) ; IModelNode root = _Model . GetRoot ( ) ; _Version = 1 ; CollectNode ( root ) ; progress . AddTotal ( _Geometries . Count * 8 ) ; progress . AddTotal ( _Materials . Count ) ; progress . AddTotal ( _Nodes . Count ) ; progress . AddTotal ( _Textures . Count * 64 ) ; _Stream = ( PathExtensions . CreateFile ( _Path , FileFlags . Create ) ) . Buffered ( 65536 , true ) ; _Writer = ShapeFormat . CreateWriter ( _Stream ) ; _Stream . WriteInt64 ( 727905342476608393L ) ; ArrayUtil . WriteVarInt ( _Stream , _Version ) ; _Stream . PushPosition ( ) ; _Stream . WriteInt64 ( 0L ) ; WriteGeometries ( progress ) ; WriteTextures ( progress ) ; WriteMaterials ( progress ) ; Int64 rootOffset = _Stream . Position ; WriteNode ( root ) ; _Stream . PopPosition ( ) ; _Stream . WriteInt64 ( rootOffset ) ; _Stream . Flush ( ) ; _Stream . Dispose ( ) ; _Stream = null ; if ( IsCancelled ) { PathExtensions . DeleteDirectory ( _Path ) ; } }
 
     /// <summary>
     /// Both the equality and the selector compare by reference, so objects that are Equals-equal
     /// but distinct still get separate entries.
     /// </summary>
     internal ModelExporter ( [ Borrowed ] IDisposableSession model , FilePath path ) { _Model = model ; _Path = path ; _ObjectOrder = new ObjectIndex2 < Object > ( new Equality < Object > ( Comparers < Object > . ByReference ) , new Selector < Object > ( Comparers < Object > . ByReference ) ) ; }
 
     /// <summary>
     /// The geometry and texture maps key on Equals through these two overloads, so equal but
     /// separate geometries or textures are collected and written once; materials and meshes use
     /// EqualityHelper defaults instead.
     /// </summary>
     private static Boolean AreEqual ( ITypeRef a , ITypeRef b ) { return a . Equals ( b ) ; }
 
     private static Boolean AreEqual ( IScopeNode a , IScopeNode b ) { return a . Equals ( b ) ; }
 
     /// <summary>
     /// Loops over the children counted by node.Index, as the child loops elsewhere do. Each child
     /// transform becomes a matrix that is encoded, decoded and decomposed again; if any result
     /// differs from the original, the compact encoded form would lose data and the caller must use
     /// full transforms. Returns false when there are no children.
     /// </summary>
     [ HotPath ] private static Boolean NeedsFullTransforms ( IModelNode node ) { for ( Int32 i = 0 ; i < node . Index ; i ++ ) { Affine3d transform = node . GetChildTransform ( i ) ; if ( ! transform . IsEqual ( Affine3d . Decompose ( MatrixCodec . Decode ( MatrixCodec . Encode ( transform . ToMatrix ( ) ) ) ) ) ) { return true ; } } return false ; }
 
     /// <summary>
     /// Returns true only on the first sighting of a non-null texture; CollectMaterial relies on
     /// that to detect newly found textures that need version 5.
     /// </summary>
     private Boolean CollectTexture ( IScopeNode texture ) { if ( texture == null || _Textures . ContainsKey ( texture ) ) { return false ; } _Textures . Set ( texture , - 1L ) ; _ObjectOrder . IndexOf ( texture , true ) ; return true ; }
 
     /// <summary>
     /// The Metalness, Roughness, Specularity and Transmission textures are collected inside the
     /// final condition on purpose. The non-short-circuit | makes every one of them run even once
     /// an earlier term is already true, and a first sighting of any of them needs version 5.
     /// </summary>
     private void CollectMaterial ( IStyleSheet material ) { if ( material == null || _Materials . ContainsKey ( material ) ) { return ; } _Materials . Set ( material , - 1L ) ; _ObjectOrder . IndexOf ( material , true ) ; CollectTexture ( material . BaseColor . Texture ) ; CollectTexture ( material . Displacement . Texture ) ; CollectTexture ( material . Emissive . Texture ) ; CollectTexture ( material . Glossiness . Texture ) ; CollectTexture ( material . Normal . Texture ) ; CollectTexture ( material . Occlusion . Texture ) ; CollectTexture ( material . Opacity . Texture ) ; CollectTexture ( material . Reflectivity . Texture ) ; CollectTexture ( material . Translucency . Texture ) ; Boolean customized = ( material . LineThickness != 1f || material . Refraction != 1.5f ) | ( ! material . BaseColor . IsDefault ( false , false ) || ! material . Displacement . IsDefault ( false , false ) || ! material . Emissive . IsDefault ( false , false ) || ! material . Glossiness . IsDefault ( false , false ) || ! material . Metalness . IsDefault ( true , true ) || ! material . Normal . IsDefault ( false , true ) || ! material . Occlusion . IsDefault ( false , true ) || ! material . Opacity . IsDefault ( false , true ) || ! material . Reflectivity . IsDefault ( false , false ) || ! material . Roughness . IsDefault ( true , true ) || ! material . Specularity . IsDefault ( true , true ) || ! material . Translucency . IsDefault ( false , false ) || ! material . Transmission . IsDefault ( true , true ) ) ; Boolean extendedColors = material . BaseColor . Value . IsExtended || material . Emissive . Value . IsExtended || material . Reflectivity . Value . IsExtended || material . Translucency . Value . IsExtended ; if ( customized | extendedColors | CollectTexture ( material . Metalness . Texture ) | CollectTexture ( material . Roughness . Texture ) | CollectTexture ( material . Specularity . Texture ) | CollectTexture ( material . Transmission . Texture ) ) { RequireVersion ( 5 ) ; } }
 
     /// <summary>
     /// Only new, non-null geometries are examined: the DoublePrecision flag needs version 2 for
     /// its residual block, and TexCoords2 needs version 5 for its extra coordinates.
     /// </summary>
     private void CollectGeometry ( ITypeRef geometry ) { if ( geometry == null || _Geometries . ContainsKey ( geometry ) ) { return ; } if ( ( geometry . Format & NameFlags . DoublePrecision ) != 0 ) { RequireVersion ( 2 ) ; } if ( ( geometry . Format & NameFlags . TexCoords2 ) != 0 ) { RequireVersion ( 5 ) ; } _Geometries . Set ( geometry , - 1L ) ; _ObjectOrder . IndexOf ( geometry , true ) ; }
 
     /// <summary>
     /// Visits each node once, so shared subtrees are walked a single time. Version rules: more
     /// than one mesh (node.Flags counts meshes) or a transform that NeedsFullTransforms rejects
     /// needs 2, a check skipped once already at 2. The Container feature needs 3, and a Mask other
     /// than UnitMap.Impossible or a Filter other than UnitMap.Everything needs 4. A repeated mesh,
     /// a positive BaseVertex, or new meshes in one node that mix shadow casting and not need 5.
     /// Geometry and material are collected only for new meshes, before children are recursed into.
     /// </summary>
     private void CollectNode ( IModelNode node ) { if ( node == null || _Nodes . ContainsKey ( node ) ) { return ; } if ( node . Flags > 1 ) { RequireVersion ( 2 ) ; } if ( _Version < 2 && NeedsFullTransforms ( node ) ) { RequireVersion ( 2 ) ; } if ( ( node . Features & ScanFlags . Container ) != 0 ) { RequireVersion ( 3 ) ; } if ( ! node . Mask . Equals ( UnitMap . Impossible ) || ! node . Filter . Equals ( UnitMap . Everything ) ) { RequireVersion ( 4 ) ; } _Nodes . Set ( node , - 1L ) ; _ObjectOrder . IndexOf ( node , true ) ; Boolean sawPlain = false ; Boolean sawShadowed = false ; for ( Int32 i = 0 ; i < node . Flags ; i ++ ) { IMemberSymbol mesh = node . GetMesh ( i ) ; if ( _Meshes . ContainsKey ( mesh ) ) { RequireVersion ( 5 ) ; } else { _Meshes . Set ( mesh , - 1L ) ; CollectGeometry ( mesh . Geometry ) ; CollectMaterial ( mesh . Material ) ; if ( mesh . Range . BaseVertex > 0 ) { RequireVersion ( 5 ) ; } if ( ( mesh . Visibility & ViewFlags . CastShadows ) == 0 ) { sawPlain = true ; } else { sawShadowed = true ; } } } if ( sawShadowed & sawPlain ) { RequireVersion ( 5 ) ; } for ( Int32 i = 0 ; i < node . Index ; i ++ ) { CollectNode ( node . GetChild ( i ) ) ; } }
 
     /// <summary>
     /// Sorts by format bits, then vertex count, then index count, and only then by first sighting,
     /// so geometries with the same format bits sit together in the file.
     /// </summary>
     private Int32 CompareGeometries ( ITypeRef a , ITypeRef b ) { Int32 result ; if ( ( result = ArrayUtil . Compare ( ( Int32 ) a . Format , ( Int32 ) b . Format ) ) != 0 ) { return result ; } if ( ( result = ArrayUtil . Compare ( a . VertexCount , b . VertexCount ) ) != 0 ) { return result ; } if ( ( result = ArrayUtil . Compare ( a . IndexCount , b . IndexCount ) ) != 0 ) { return result ; } return CompareByOrder ( a , b ) ; }
 
     /// <summary>
     /// Runs after WriteTextures, so the texture values compared are file offsets, with 0 for a
     /// missing key. It compares base color, displacement, emissive and glossiness (colors as
     /// packed ARGB, scalars by value, each with its texture), then normal, occlusion and opacity
     /// textures, then reflectivity. Translucency and the fields only version 5 writes are skipped,
     /// so materials that differ only there fall back to first-sighting order.
     /// </summary>
     private Int32 CompareMaterials ( IStyleSheet a , IStyleSheet b ) { Int64 first = a . BaseColor . Value . ToArgb ( ) ; Int64 second = b . BaseColor . Value . ToArgb ( ) ; Int32 result ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = _Textures . Get ( a . BaseColor . Texture , 0L ) ; second = _Textures . Get ( b . BaseColor . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } if ( ( result = ArrayUtil . Compare ( a . Displacement . Value , b . Displacement . Value ) ) != 0 ) { return result ; } first = _Textures . Get ( a . Displacement . Texture , 0L ) ; second = _Textures . Get ( b . Displacement . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = a . Emissive . Value . ToArgb ( ) ; second = b . Emissive . Value . ToArgb ( ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = _Textures . Get ( a . Emissive . Texture , 0L ) ; second = _Textures . Get ( b . Emissive . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } if ( ( result = ArrayUtil . Compare ( a . Glossiness . Value , b . Glossiness . Value ) ) != 0 ) { return result ; } first = _Textures . Get ( a . Glossiness . Texture , 0L ) ; second = _Textures . Get ( b . Glossiness . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = _Textures . Get ( a . Normal . Texture , 0L ) ; second = _Textures . Get ( b . Normal . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = _Textures . Get ( a . Occlusion . Texture , 0L ) ; second = _Textures . Get ( b . Occlusion . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = _Textures . Get ( a . Opacity . Texture , 0L ) ; second = _Textures . Get ( b . Opacity . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = a . Reflectivity . Value . ToArgb ( ) ; second = b . Reflectivity . Value . ToArgb ( ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } first = _Textures . Get ( a . Reflectivity . Texture , 0L ) ; second = _Textures . Get ( b . Reflectivity . Texture , 0L ) ; if ( ( result = ArrayUtil . Compare ( first , second ) ) != 0 ) { return result ; } return CompareByOrder ( a , b ) ; }
 
     /// <summary>
     /// Compares the two objects' first-sighting indices from _ObjectOrder, the last criterion of
     /// every sort here.
     /// </summary>
     private Int32 CompareByOrder ( Object a , Object b ) { Int32 first = _ObjectOrder . IndexOf ( a , true ) ; Int32 second = _ObjectOrder . IndexOf ( b , true ) ; return ArrayUtil . Compare ( first , second ) ; }
 
     /// <summary>
     /// Textures are ordered by no content key, so they are written purely in first-sighting order.
     /// </summary>
     private Int32 CompareTextures ( IScopeNode a , IScopeNode b ) { return CompareByOrder ( a , b ) ; }
 
     /// <summary>
     /// Only ever raises the version: at 4, RequireVersion(2) leaves 4 and RequireVersion(5) makes
     /// it 5.
     /// </summary>
     private void RequireVersion ( Int32 version ) { _Version = MathUtil . Max ( _Version , version ) ; }
 
     /// <summary>
     /// Records its own offset first so later references can reuse it. The layout is the UTF-8 name
     /// with its length (0 if none), meshes, an optional container, mask and filter from version 4,
     /// the child count, a transform table and the children. Version 5 always writes a mesh list,
     /// with repeats stored as -1 - offset. Older versions use a compact form for 0 or 1 mesh and
     /// -1 - count otherwise (3 meshes give -4), with CastShadows inverted. A negative child count
     /// marks full transforms. Table slots are patched as child positions become known, so strides
     /// 72 and 112 must match one entry's bytes.
     /// </summary>
     private void WriteNode ( IModelNode node ) { _Nodes . Set ( node , _Stream . Position ) ; ByteBuffer name ; if ( ( name = TextEncoding . Utf8 . GetBytes ( node . Text , null ) ) != null ) { ArrayUtil . WriteVarInt ( _Stream , name . Remaining ) ; _Stream . WriteBuffer ( name ) ; name . Dispose ( ) ; } else { ArrayUtil . WriteVarInt ( _Stream , 0L ) ; } Int32 childCount ; Int32 layout = _Version >= 5 ? 2 : node . Flags ; switch ( layout ) { case 0 : ArrayUtil . WriteVarInt ( _Stream , CmhEncoding . Encode ( node . Features ) ) ; _Stream . WriteInt64 ( - 1L ) ; _Stream . WriteInt64 ( - 1L ) ; _Writer . WriteMetadata ( node . Metadata ) ; WriteRange ( PrimitiveRange . Empty ) ; _Stream . WriteInt8 ( 0 ) ; break ; case 1 : IMemberSymbol single = node . GetMesh ( 0 ) ; ViewFlags singleFlags = single . Visibility ; if ( _Version < 5 ) { singleFlags ^= ViewFlags . CastShadows ; } ArrayUtil . WriteVarInt ( _Stream , CmhEncoding . Encode ( node . Features ) | CmhEncoding . Encode ( singleFlags , single . Variant ) ) ; _Stream . WriteInt64 ( _Geometries . Get ( single . Geometry , - 1L ) ) ; _Stream . WriteInt64 ( _Materials . Get ( single . Material , - 1L ) ) ; _Writer . WriteMetadata ( node . Metadata ) ; WriteRange ( single . Range ) ; _Stream . WriteInt8 ( 0 ) ; break ; default : ArrayUtil . WriteVarInt ( _Stream , - 1 - node . Flags ) ; Int32 nodeFlags = CmhEncoding . Encode ( node . Features ) ; if ( _Version < 5 ) { Boolean noneShadowed = true ; for ( Int32 i = 0 ; i < node . Flags ; i ++ ) { if ( ( node . GetMesh ( i ) . Visibility & ViewFlags . CastShadows ) != 0 ) { noneShadowed = false ; break ; } } if ( noneShadowed ) { nodeFlags |= CmhEncoding . Encode ( ViewFlags . CastShadows , 0 ) ; } } ArrayUtil . WriteVarInt ( _Stream , nodeFlags ) ; _Writer . WriteMetadata ( node . Metadata ) ; for ( Int32 i = 0 ; i < node . Flags ; i ++ ) { IMemberSymbol mesh = node . GetMesh ( i ) ; ViewFlags meshFlags ; if ( _Version >= 5 ) { Int64 offset ; if ( ( offset = _Meshes . Get ( mesh , - 1L ) ) >= 0L ) { ArrayUtil . WriteVarInt ( _Stream , - 1L - offset ) ; continue ; } _Meshes . Set ( mesh , _Stream . Position ) ; } meshFlags = mesh . Visibility ; if ( _Version < 5 ) { meshFlags &= ~ ViewFlags . CastShadows ; } ArrayUtil . WriteVarInt ( _Stream , CmhEncoding . Encode ( meshFlags , mesh . Variant ) ) ; _Stream . WriteInt64 ( _Geometries . Get ( mesh . Geometry , - 1L ) ) ; _Stream . WriteInt64 ( _Materials . Get ( mesh . Material , - 1L ) ) ; WriteRange ( mesh . Range ) ; } break ; } if ( ( node . Features & ScanFlags . Container ) != 0 ) { ShapeFormat . WriteContainer ( node . Container . GetData ( ) , _Stream ) ; } if ( _Version >= 4 ) { UnitMap . Serializer . Write ( _Writer , node . Mask ) ; UnitMap . Serializer . Write ( _Writer , node . Filter ) ; } childCount = node . Index ; if ( childCount > 0 && NeedsFullTransforms ( node ) ) { childCount = - childCount ; } ArrayUtil . WriteVarInt ( _Stream , childCount ) ; if ( childCount > 0 ) { Int64 table = _Stream . Position ; for ( Int32 i = 0 ; i < childCount ; i ++ ) { _Stream . WriteInt64 ( 0L ) ; BlendMode . Serializer . Write ( _Writer , MatrixCodec . Encode ( node . GetChildTransform ( i ) . ToMatrix ( ) ) ) ; } for ( Int32 i = 0 ; i < childCount ; i ++ ) { if ( IsCancelled ) { return ; } IModelNode child = node . GetChild ( i ) ; Int64 offset ; if ( ( offset = _Nodes . Get ( child , - 1L ) ) >= 0L ) { child = null ; } else { offset = _Stream . Position ; } _Stream . PushPosition ( ) ; _Stream . Position = table + 72 * i ; _Stream . WriteInt64 ( offset ) ; _Stream . PopPosition ( ) ; if ( child != null ) { WriteNode ( child ) ; } } return ; } if ( childCount < 0 ) { childCount = - childCount ; Int64 table = _Stream . Position ; for ( Int32 i = 0 ; i < childCount ; i ++ ) { _Stream . WriteInt64 ( 0L ) ; Affine3d transform = node . GetChildTransform ( i ) ; Vector3 . Serializer . Write ( _Writer , transform . Offset ) ; Matrix3 . Serializer . Write ( _Writer , transform . Linear ) ; _Stream . WriteDouble ( transform . Scale ) ; } for ( Int32 i = 0 ; i < childCount ; i ++ ) { if ( IsCancelled ) { return ; } Int64 offset = _Stream . Position ; _Stream . Position = table + 112 * i ; _Stream . WriteInt64 ( offset ) ; _Stream . Position = offset ; WriteNode ( node . GetChild ( i ) ) ; } } }
 
     /// <summary>
     /// Writes only the count when it is 0; otherwise topology, start and an indexed byte (-1 or
     /// 0). BaseVertex follows only for indexed ranges from version 5, and CollectNode moves to
     /// version 5 whenever a mesh range has a positive BaseVertex.
     /// </summary>
     private void WriteRange ( PrimitiveRange range ) { Int32 count ; ArrayUtil . WriteVarInt ( _Stream , count = range . Count ) ; if ( count > 0 ) { ArrayUtil . WriteVarInt ( _Stream , ( Int32 ) range . Topology ) ; ArrayUtil . WriteVarInt ( _Stream , range . Start ) ; _Stream . WriteInt8 ( ( SByte ) ( range . Indexed ? - 1 : 0 ) ) ; if ( range . Indexed && _Version >= 5 ) { ArrayUtil . WriteVarInt ( _Stream , range . BaseVertex ) ; } } }
 
     /// <summary>
     /// Records go in CompareGeometries order, each at the offset stored in _Geometries. Positions
     /// are always 3 floats per vertex; with DoublePrecision a second block holds each value minus
     /// its float rounding (0.1 gives about -1.49e-9), so summing both blocks comes closer to the
     /// double. Optional attributes follow in fixed order: normals, tangents and bitangents (3
     /// floats each), colors (one Int32), then both texture coordinate sets (2 floats each), and
     /// finally the index count and indices.
     /// </summary>
     private void WriteGeometries ( IProgress progress ) { ITypeRef [ ] sorted = _Geometries . Keys . ToArray ( ) ; ArrayUtil2 < ITypeRef > . Sort ( sorted , new Comparison2 < ITypeRef > ( CompareGeometries ) ) ; foreach ( ITypeRef geometry in sorted ) { if ( IsCancelled ) { return ; } _Geometries . Set ( geometry , _Stream . Position ) ; ArrayUtil . WriteVarInt ( _Stream , CmhEncoding . Encode ( geometry . Format ) ) ; Mesh data ; Double [ ] positions ; Int32 count ; ArrayUtil . WriteVarInt ( _Stream , count = geometry . VertexCount ) ; data = geometry . GetVertexData ( ) ; positions = data . GetDoubles ( VertexAttribute . Positions ) ; for ( Int32 i = 0 ; i < count * 3 ; i ++ ) { _Stream . WriteFloat ( ( Single ) positions [ i ] ) ; } if ( ( geometry . Format & NameFlags . DoublePrecision ) != 0 ) { for ( Int32 i = 0 ; i < count * 3 ; i ++ ) { Double exact = positions [ i ] ; Single rounded = ( Single ) exact ; _Stream . WriteFloat ( ( Single ) ( exact - rounded ) ) ; } } if ( ( geometry . Format & NameFlags . Normals ) != 0 ) { _Stream . WriteFloats ( data . GetFloats ( VertexAttribute . Normals ) , 0 , count * 3 ) ; } if ( ( geometry . Format & NameFlags . Tangents ) != 0 ) { _Stream . WriteFloats ( data . GetFloats ( VertexAttribute . Tangents ) , 0 , count * 3 ) ; } if ( ( geometry . Format & NameFlags . Bitangents ) != 0 ) { _Stream . WriteFloats ( data . GetFloats ( VertexAttribute . Bitangents ) , 0 , count * 3 ) ; } if ( ( geometry . Format & NameFlags . Colors ) != 0 ) { _Stream . WriteInt32s ( data . GetInt32s ( VertexAttribute . Colors ) , 0 , count ) ; } if ( ( geometry . Format & NameFlags . TexCoords ) != 0 ) { _Stream . WriteFloats ( data . GetFloats ( VertexAttribute . TexCoords ) , 0 , count * 2 ) ; } if ( ( geometry . Format & NameFlags . TexCoords2 ) != 0 ) { _Stream . WriteFloats ( data . GetFloats ( VertexAttribute . TexCoords2 ) , 0 , count * 2 ) ; } ArrayUtil . WriteVarInt ( _Stream , count = geometry . IndexCount ) ; if ( count > 0 ) { _Stream . WriteIndices ( geometry . GetIndices ( ) , 0 , count ) ; } progress . Advance ( 8L ) ; } }
 
     /// <summary>
     /// Shared head of every version 5 parameter: channel byte, mode byte and the texture's offset,
     /// -1 when the map has no entry for it.
     /// </summary>
     private void WriteParameter ( IFrameState slot ) { _Stream . WriteInt8 ( ( SByte ) slot . Channel ) ; _Stream . WriteInt8 ( ( SByte ) CmhEncoding . Encode ( slot . Mode ) ) ; _Stream . WriteInt64 ( _Textures . Get ( slot . TextureSource , - 1L ) ) ; }
 
     /// <summary>
     /// Appends the scalar value after the shared head.
     /// </summary>
     private void WriteParameter ( MaterialParameter < Single > parameter ) { WriteParameter ( ( IFrameState ) parameter ) ; _Stream . WriteFloat ( parameter . Value ) ; }
 
     /// <summary>
     /// Appends red, green and blue floats, plus alpha only when asked; WriteMaterials asks only
     /// for the base color.
     /// </summary>
     private void WriteParameter ( MaterialParameter < Color > parameter , Boolean withAlpha ) { WriteParameter ( parameter ) ; Color color = parameter . Value ; _Stream . WriteFloat ( color . Red ) ; _Stream . WriteFloat ( color . Green ) ; _Stream . WriteFloat ( color . Blue ) ; if ( withAlpha ) { _Stream . WriteFloat ( color . Alpha ) ; } }
 
     /// <summary>
     /// Version 5 writes full parameter records, including line thickness and refraction. Older versions
     /// keep only packed colors, scalar values and texture offsets, so anything else is lost there.
     /// </summary>
     private void WriteMaterials ( IProgress progress ) { IStyleSheet [ ] sorted = _Materials . Keys . ToArray ( ) ; ArrayUtil2 < IStyleSheet > . Sort ( sorted , new Comparison2 < IStyleSheet > ( CompareMaterials ) ) ; foreach ( IStyleSheet material in sorted ) { if ( IsCancelled ) { return ; } _Materials . Set ( material , _Stream . Position ) ; if ( _Version >= 5 ) { WriteParameter ( material . BaseColor , true ) ; WriteParameter ( material . Displacement ) ; WriteParameter ( material . Emissive , false ) ; WriteParameter ( material . Glossiness ) ; _Stream . WriteFloat ( material . LineThickness ) ; WriteParameter ( material . Metalness ) ; WriteParameter ( material . Normal ) ; WriteParameter ( material . Occlusion ) ; WriteParameter ( material . Opacity ) ; WriteParameter ( material . Reflectivity , false ) ; _Stream . WriteFloat ( material . Refraction ) ; WriteParameter ( material . Roughness ) ; WriteParameter ( material . Specularity ) ; WriteParameter ( material . Translucency , false ) ; WriteParameter ( material . Transmission ) ; } else { _Stream . WriteInt64 ( material . BaseColor . Value . ToArgb ( ) ) ; _Stream . WriteInt64 ( _Textures . Get ( material . BaseColor . Texture , - 1L ) ) ; _Stream . WriteFloat ( material . Displacement . Value ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Displacement . Texture , - 1L ) ) ; _Stream . WriteInt64 ( material . Emissive . Value . ToArgb ( ) ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Emissive . Texture , - 1L ) ) ; _Stream . WriteFloat ( material . Glossiness . Value ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Glossiness . Texture , - 1L ) ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Normal . Texture , - 1L ) ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Occlusion . Texture , - 1L ) ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Opacity . Texture , - 1L ) ) ; _Stream . WriteInt64 ( material . Reflectivity . Value . ToArgb ( ) ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Reflectivity . Texture , - 1L ) ) ; _Stream . WriteInt64 ( material . Translucency . Value . ToArgb ( ) ) ; _Stream . WriteInt64 ( _Textures . Get ( material . Translucency . Texture , - 1L ) ) ; } progress . Advance ( 1L ) ; } }
 
     /// <summary>
     /// The offset is stored before the buffer writes itself, and the buffer is disposed even when
     /// writing throws; each texture advances progress by the 64 that RunCore reserved.
     /// </summary>
     private void WriteTextures ( IProgress progress ) { IScopeNode [ ] sorted = _Textures . Keys . ToArray ( ) ; ArrayUtil2 < IScopeNode > . Sort ( sorted , new Comparison2 < IScopeNode > ( CompareTextures ) ) ; foreach ( IScopeNode texture in sorted ) { if ( IsCancelled ) { return ; } SampleLevel buffer = texture . CreateTextureBuffer ( ) ; try { _Textures . Set ( texture , _Stream . Position ) ; buffer . WriteStream ( _Stream . Share ( ) ) ; } finally { buffer . Dispose ( ) ; } progress . Advance ( 64L ) ; } }
 }
