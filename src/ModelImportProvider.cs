/*
 * Registers a configuration type that turns a value holding "model" and "path" into an export
 * operation, and defines read-only glTF format handlers. GlbFormat and GltfFormat claim their
 * extensions for reading and create readers. GlbReader checks the binary container, parses its
 * JSON chunk and locates the optional binary chunk before GltfModelBuilder builds the model.
 * GltfFormat supplies the error factories used along the way.
 */
using System ;

sealed class ModelImportProvider : ConfiguratorObject < Drawing >
{
/// <summary>
/// Schema built once in the constructor; Deserialize compares against it by reference.
/// </summary>
private readonly ClassType _Type ;

     public override ConfigType Schema { get { return _Type ; } }
 
     /// <summary>
     /// Handles only values whose type is exactly this schema, reading the keys that
     /// ModelExporter.ToConfig writes; any other type goes to the base class.
     /// </summary>
     protected override Drawing Deserialize ( ConfigValue config ) { if ( ReferenceEquals ( config . ValueType , _Type ) ) { IDisposableSession model = ModelTypes . Model . GetValue ( config , "model" ) ; FilePath path = config . GetPath ( "path" , false ) ; return ModelExports . Create ( model , path ) ; } return base . Deserialize ( config ) ; }
 
     /// <summary>
     /// Registers the schema as an Operation and declares both keys with the constraint "# !=
     /// null".
     /// </summary>
     [ Constructor ] public ModelImportProvider ( ) { _Type = ClassType . NewBuilder ( "Tinman.Model.Import" , ( TinmanModule ) ResourcePackage . Instance ) . With ( Operation . Registry ) . With ( this ) . With ( "model" , ModelTypes . Model , "# != null" ) . With ( "path" , ConfigType . PathType , "# != null" ) . Build ( ) ; }
 
     /// <summary>
     /// Shared instance that ModelExporter uses for its schema and binder.
     /// </summary>
     internal static readonly SingletonBase < ModelImportProvider > Factory = new DefaultSingleton < ModelImportProvider > ( ) ;
 }

 sealed class GlbFormat : FormatBase
{
/// <summary>
/// Exact, case-sensitive match on the extension, and never a match for writing.
/// </summary>
public override Boolean Matches ( String extension , Boolean forWriting = false ) { return ! forWriting && "glb" == extension ; }

     protected override IDisposableSession CreateReader ( IFlagged input ) { return new GlbReader ( input ) ; }
 
     internal GlbFormat ( ) : base ( "GLB" , "GL Transmission Format Version 2.0 (binary)" , "model/gltf-binary" , false ) { AddChild ( FormatBase . ModelFormats ) ; }
 }

 sealed class GlbReader : ModelReaderBase
{
public override ConfigValue Describe ( ) { return ConfigValue . EmptyValue ; }

     /// <summary>
     /// The header holds a magic constant, a container version that must be 2, and the total length
     /// read as unsigned. The first chunk's length must be non-negative with length + 12 within the
     /// total, and its type must match a second constant. Its bytes are decoded as UTF-8 and
     /// parsed. If more than 12 bytes remain before the total, a binary chunk header is checked and
     /// its data range kept; otherwise the range is empty. The stream is disposed after Build
     /// returns, so all reading must happen inside Build.
     /// </summary>
     protected override IModelNode ReadModel ( ) { BinaryStream stream = Input . OpenStream ( ) ; try { if ( stream . ReadInt32 ( ) != 1179937895 ) { throw GltfFormat . CreateReadError ( "ModelFormat_Glb_Reader.DoReadModel" , stream , true , null ) ; } Int32 version ; if ( ( version = stream . ReadInt32 ( ) ) != 2 ) { throw GltfFormat . CreateWriteError ( "ModelFormat_Glb_Reader.DoReadModel" , Input , true , TextBuilder . CreateParser ( "binary glTF container format version #" ) . Append ( version , NumberStyle . Default ) ) ; } Int64 totalLength = stream . ReadUInt32 ( ) ; Int32 chunkLength = stream . ReadInt32 ( ) ; Int32 jsonLength = chunkLength ; if ( chunkLength < 0 || jsonLength + 12 > totalLength ) { throw GltfFormat . CreateReadError ( "ModelFormat_Glb_Reader.DoReadModel" , stream , true , null ) ; } if ( stream . ReadInt32 ( ) != 1313821514 ) { throw GltfFormat . CreateReadError ( "ModelFormat_Glb_Reader.DoReadModel" , stream , true , null ) ; } ByteBuffer jsonBuffer = ByteBuffer . Allocate ( jsonLength ) ; ArrayReader json ; try { stream . ReadFully ( jsonBuffer ) ; try { json = ArrayBuilder . Parse ( TextEncoding . Utf8 . GetString ( jsonBuffer . Flip ( ) ) ) ; } catch ( ParseException ) { throw GltfFormat . CreateReadError ( "ModelFormat_Glb_Reader.DoReadModel" , Input , true , "malformed JSON data" ) ; } } finally { jsonBuffer . Dispose ( ) ; } ShapeIndexEntry binaryChunk ; if ( stream . Position + 12L < totalLength ) { Int64 binaryLength = stream . ReadUInt32 ( ) ; if ( binaryLength + jsonLength + 12L > totalLength ) { throw GltfFormat . CreateReadError ( "ModelFormat_Glb_Reader.DoReadModel" , stream , true , null ) ; } if ( stream . ReadInt32 ( ) != 5130562 ) { throw GltfFormat . CreateReadError ( "ModelFormat_Glb_Reader.DoReadModel" , stream , true , null ) ; } binaryChunk = ShapeIndexEntry . FromRange ( stream . Position , stream . Position + binaryLength ) ; } else { binaryChunk = ShapeIndexEntry . Empty ; } return new GltfModelBuilder ( Input , json , stream , binaryChunk ) . Build ( ) ; } finally { stream . Dispose ( ) ; } }
 
     internal GlbReader ( IFlagged input ) : base ( input , ParseOptions . None ) { }
 }

 sealed class GltfFormat : FormatBase
{
public override Boolean Matches ( String extension , Boolean forWriting = false ) { return ! forWriting && "gltf" == extension ; }

     protected override IDisposableSession CreateReader ( IFlagged input ) { return new GltfModelReader ( input ) ; }
 
     internal GltfFormat ( ) : base ( "GLTF" , "GL Transmission Format Version 2.0 (JSON)" , "model/gltf+json" , false ) { AddChild ( FormatBase . ModelFormats ) ; }
 
     /// <summary>
     /// Read errors report an invalid file and write errors an unsupported one; both name GLB or
     /// GLTF from the binary flag, and GlbReader uses the unsupported form for a wrong container
     /// version.
     /// </summary>
     internal static ArchiveIoException CreateReadError ( String context , ErrorContext source , Boolean binary , String details = null ) { return ArchiveIoException . ForInvalidFile ( context , source . Path , binary ? "GLB" : "GLTF" , details ) ; }
 
     internal static ArchiveIoException CreateWriteError ( String context , ErrorContext source , Boolean binary , String details = null ) { return ArchiveIoException . ForUnsupported ( context , source . Path , binary ? "GLB" : "GLTF" , details ) ; }
 }
