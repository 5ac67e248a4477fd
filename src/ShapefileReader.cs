/*
 * Reads shapefile geometry record by record from the .shp stream, optionally guided by the .shx
 * offset index, with projection text from .prj and per-record attributes from a .dbf table. The
 * constructor parses every header before anything else runs; GetShape then advances the shared
 * recordNumber through NextRecord, feeds each record's points, edges and faces into the reusable
 * triangulator, and builds one shape from a run of records that share coordinate system and
 * attributes. GetCoordinateSystem and GetAlignment cache their results, and OnModifierChanged
 * clears those caches. Reaching the end disposes the .shp stream inside IsEnd, after which the
 * getters return their empty results.
 */
using System;


internal sealed class ShapefileReader : ShapeReaderBase
{
	/// <summary>
	/// Scratch buffer reused by ReadText; it is replaced only when a longer field needs more
	/// capacity.
	/// </summary>
	[Borrowed]
	private ByteBuffer textBuffer;


	private Triangulator triangulator;
	private CoordinateSystem projection;
	/// <summary>
	/// When set, polygon and ring-bearing multipatch records do not end a batch in GetShape, so
	/// consecutive records with equal coordinate system and attributes merge into one shape.
	/// </summary>
	private readonly bool mergeRecords;
	/// <summary>
	/// Byte ranges of each record from the .shx file, indexed by zero-based record; null when there
	/// is no index or it was rejected, and then records are found by scanning.
	/// </summary>
	private ShapeIndexEntry[] index;
	private long dbfRecordCount;
	/// <summary>
	/// One entry per .dbf column: name, type letter and byte width, in row order.
	/// </summary>
	private IIndexedList<BlockLoadJob<string, char, int>> dbfFields;
	private long dbfHeaderLength;
	private int dbfRecordLength;
	[Borrowed]
	private BinaryStream dbfStream;
	private CoordinateSystem coordinateSystem;
	private ArrayReader metadata;
	/// <summary>
	/// Record number for which metadata was built, so GetAlignment rebuilds only when recordNumber
	/// moves.
	/// </summary>
	private int metadataRecord;
	/// <summary>
	/// Number of the last record read by NextRecord, 0 before the first; this equals the zero-based
	/// index of the next record, which is how the .shx entry and the .dbf row are chosen.
	/// </summary>
	private int recordNumber;
	[Borrowed]
	private BinaryStream shpStream;


	private int shapeType;
	/// <summary>
	/// Absolute byte offset where record data in the .shp stream ends.
	/// </summary>
	private long shpEnd;

	public override bool IsEmpty
	{
		get
		{
			if ((shpStream == null)) {
				return true;
			} 
			// IsEnd disposes the stream when the end is reached, so even this check has that side
			// effect.
			return IsEnd(shpStream.Position);
		}
	}

	public override CoordinateSystem GetCoordinateSystem() {
		bool empty = IsEmpty;
		if ((empty)) {
			return null;
		} 
		if ((coordinateSystem == null)) {
			// The modifier may replace the file projection for this record; a missing .prj gives
			// CoordinateSystem.Empty.
			coordinateSystem = GetModifierOrDefault().Replace(recordNumber, ((projection == null) ? CoordinateSystem.Empty : projection));
		} 
		return coordinateSystem;
	}

	public override int GetCount() {
		bool empty = IsEmpty;
		if ((empty)) {
			return -1;
		} 
		// Count of records read so far.
		return recordNumber;
	}

	public override ArrayReader GetAlignment() {
		bool empty = IsEmpty;
		if ((empty)) {
			return null;
		} 
		// Because GetShape calls this before NextRecord, recordNumber here is the zero-based row
		// of the upcoming record.
		if (((metadata == null) || (metadataRecord != recordNumber))) {
			metadataRecord = recordNumber;
			if (((dbfStream == null) || (recordNumber >= dbfRecordCount))) {
				metadata = GetModifierOrDefault().ReplaceAlign(recordNumber, ArrayBuilder.Empty);
				return metadata;
			} 
			// Example: header length 97, record length 20 and recordNumber 3 seek to byte 157.
			dbfStream.Position = (dbfHeaderLength + (dbfRecordLength * recordNumber));
			// The first byte of each row is a space for an active row and '*' for a deleted one,
			// which yields empty attributes.
			switch (dbfStream.ReadUInt8()) {
			case 32:
				metadata = new ArrayBuilder().WithCapacity(dbfFields.Length);
				for (int i = 0; (i < dbfFields.Length); i++) {
					BlockLoadJob<string, char, int> field = dbfFields.GetAt(i);
					// Every field is read, even ones not stored, so the stream stays aligned to
					// the next field.
					string text = ReadText(((ByteReader) dbfStream), field.Third, 0, TextEncoding.Utf8);
					switch (field.Second) {
					case 'E':

						break;
					case 'C':
					case 'D':
						((ArrayBuilder) metadata).Set(field.First, text);
						break;
					case 'F':
					case 'N':
						// Numeric text that fails to parse is kept as the raw string.
						try {
							((ArrayBuilder) metadata).Set(field.First, NumberParser.ParseDouble(text));
						}
						catch (ParseException) {
							((ArrayBuilder) metadata).Set(field.First, text);
						}

						break;
					case 'L':
						((ArrayBuilder) metadata).Set(field.First, ((((text == "T") || (text == "t")) || (text == "Y")) || (text == "y")));
						break;
					// Other type letters, such as I, are read but not stored.
					default:
						break;
					}
				}

				metadata = GetModifierOrDefault().ReplaceAlign(recordNumber, metadata);
				break;
			case 42:
				metadata = GetModifierOrDefault().ReplaceAlign(recordNumber, ArrayBuilder.Empty);
				break;
			default:
				throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.PeekMetadata", dbfStream.Path, "DBF", "bad metadata record");
			}
		} 
		return metadata;
	}

	public override Alignment GetOrigin() {
		bool empty = IsEmpty;
		if ((empty)) {
			return 0;
		} 
		// Standard shapefile type codes: 1, 3, 5 and 8 are the plain kinds, 11 to 18 add Z, 21 to
		// 28 add M, and 31 is a multipatch.
		switch (shapeType) {
		case 1:
		case (8):
		case (11):
		case (18):
		case (21):
		case (28):
			return Alignment.Points;
		case 3:
		case (13):
		case (23):
			return Alignment.Lines;
		case 5:
		case (15):
		case (25):
			return Alignment.Polygons;
		case (31):
			return Alignment.Triangles;
		}
		return 0;
	}

	public override StyleFlags2 GetStyle() {
		bool empty = IsEmpty;
		if ((empty)) {
			return 0;
		} 
		StyleFlags2 flags = 0;
		// Z types carry measures as well, so they get Measure here and Elevation in the next
		// switch.
		switch (shapeType) {
		case (11):
		case 13:
		case 15:
		case 18:
		case 21:
		case 23:
		case 25:
		case 28:
		case 31:
			flags |= StyleFlags2.Measure;
			break;
		}
		switch (shapeType) {
		case (11):
		case 13:
		case 15:
		case 18:
		case 31:
			flags |= StyleFlags2.Elevation;
			break;
		}
		return GetModifierOrDefault().ReplaceStyle(recordNumber, flags);
	}

	public override IVectorShape GetShape() {
		bool empty = IsEmpty;
		if ((empty)) {
			return null;
		} 
		bool hasData = false;
		bool more = true;
		long position = shpStream.Position;
		CoordinateSystem recordSystem = null;
		ArrayReader recordMetadata = null;
		// The triangulator is cleared so each call builds an independent shape from the current
		// stream position.
		triangulator.ClearAll();
		triangulator.SetCoordinateSystem(null);
		triangulator.SetSettings(null);
		while (more) {
			bool atEnd = IsEnd(position);
			if ((atEnd)) {
				break;
			} 
			CoordinateSystem nextSystem = GetCoordinateSystem();
			ArrayReader nextMetadata = GetAlignment();
			// Coordinate system and attributes are looked up for the upcoming record before it is
			// consumed; a difference from the batch's first record stops the loop and leaves that
			// record for the next call.
			bool systemChanged = ((recordSystem != null) && (!recordSystem.Equals(nextSystem)));
			bool metadataChanged = ((recordMetadata != null) && (!recordMetadata.Equals(nextMetadata)));
			bool changed = (systemChanged || metadataChanged);
			if ((changed)) {
				break;
			} 
			position = NextRecord(position);
			// A negative value marks a null-shape record: its end offset is restored and it is
			// skipped without data.
			if ((position < 0)) {
				position = -position;
				continue;
			} 
			// The first non-null record fixes the batch's coordinate system and attributes.
			if ((recordSystem == null)) {
				triangulator.SetCoordinateSystem(recordSystem = nextSystem);
			} 
			if ((recordMetadata == null)) {
				triangulator.SetSettings(recordMetadata = nextMetadata);
			} 
			switch (shapeType) {
			case 1:
			case (11):
			case (21):
				ReadPoint(position);
				hasData = true;
				break;
			case 3:
			case (13):
			case (23):
				ReadPolyLine(position);
				hasData = true;
				break;
			case 5:
			case (15):
			case (25):
				ReadPolygon(position);
				hasData = true;
				// Each polygon record is its own shape unless records are merged.
				if ((!mergeRecords)) {
					more = false;
				} 
				break;
			case 8:
			case (18):
			case (28):
				ReadMultiPoint(position);
				hasData = true;
				break;
			case 31:
				ReadMultiPatch(position);
				hasData = true;
				// A multipatch record that yielded only strip and fan faces does not end the
				// batch.
				if ((!mergeRecords && triangulator.Edges.Length > 0)) {
					more = false;
				} 
				break;
			default:
				break;
			}
		}

		if ((hasData)) {
			switch (shapeType) {
			case 1:
			case 8:
			case 11:
			case 18:
			case 21:
			case 28:
				return triangulator.BuildPointCloud(true);
			case 3:
			case 13:
			case 23:
				return triangulator.BuildTriangulation(true);
			case 5:
			case 15:
			case 25:
				return triangulator.BuildWithEdgeFlips(true, true);
			case 31:
				bool hasEdges = (triangulator.Edges.Length > 0);
				bool hasFaces = (triangulator.Faces.Length > 0);
				if ((hasEdges && hasFaces)) {
					// With both rings and faces, the rings are triangulated on their own, the ring
					// edges dropped, and each resulting triangle added as a face by mapping its
					// vertices back through SourceIndices to triangulator points, so one face mesh
					// holds both.
					IVectorShape mesh = triangulator.BuildWithEdgeFlips(true, false);
					triangulator.ClearEdges();
					if ((mesh != null)) {
						mesh = ((IVectorTransforms) mesh).Resample(Alignment.Triangles, 0);
					} 
					if ((mesh != null)) {
						int[] sourceIndices = triangulator.SourceIndices;
						for (int i = 0; (i < mesh.Layer); i++) {
							Edge triangle = mesh.FrameAt(i);
							triangulator.AddFace(sourceIndices[triangle.A], sourceIndices[triangle.B], sourceIndices[triangle.C]);
						}
					} 
				} 
				// Edges remain here when the record had rings but no faces.
				if ((triangulator.Edges.Length > 0)) {
					return triangulator.BuildWithEdgeFlips(true, true);
				} 
				return triangulator.BuildFaceMesh(true);
			}
		} 
		return null;
	}

	public override bool IsValid() {
		bool empty = IsEmpty;
		if ((empty)) {
			return false;
		} 
		// Walks records with the same batch rules as GetShape without decoding geometry, yet still
		// consumes them through NextRecord; true once any non-null record is seen.
		bool found = false;
		bool more = true;
		long position = shpStream.Position;
		CoordinateSystem recordSystem = null;
		ArrayReader recordMetadata = null;
		while (more) {
			bool atEnd = IsEnd(position);
			if ((atEnd)) {
				break;
			} 
			CoordinateSystem nextSystem = GetCoordinateSystem();
			ArrayReader nextMetadata = GetAlignment();
			bool systemChanged = ((recordSystem != null) && (!recordSystem.Equals(nextSystem)));
			bool metadataChanged = ((recordMetadata != null) && (!recordMetadata.Equals(nextMetadata)));
			bool changed = (systemChanged || metadataChanged);
			if ((changed)) {
				break;
			} 
			position = NextRecord(position);
			if ((position < 0)) {
				position = -position;
				continue;
			} 
			recordSystem = nextSystem;
			recordMetadata = nextMetadata;
			found = true;
			switch (shapeType) {
			case (5):
			case (15):
			case (25):
				if ((!mergeRecords)) {
					more = false;
				} 
				break;
			}
		}

		return found;
	}

	protected override void ReleaseResources() {
		if ((dbfStream != null)) {
			dbfStream.Dispose();
			dbfStream = null;
		} 
		if ((shpStream != null)) {
			shpStream.Dispose();
			shpStream = null;
		} 
		if ((textBuffer != null)) {
			textBuffer.Dispose();
			textBuffer = null;
		} 
		triangulator = null;
		projection = null;
		index = null;
		dbfFields = null;
		coordinateSystem = null;
		metadata = null;
		// Streams and buffer are disposed before references are dropped, then the base releases
		// its own resources.
		base.ReleaseResources();
	}

	/// <summary>
	/// The modifier feeds both cached values, so they are dropped and rebuilt on next access.
	/// </summary>
	protected override void OnModifierChanged() {
		coordinateSystem = null;
		metadata = null;
	}


	internal ShapefileReader(IFlagged source, RouteKind flags) : base(flags) {
		try {
			mergeRecords = ((flags & RouteKind.MergeRecords) != 0);
			bool isFile = source.IsFlagged;
			if ((isFile)) {
				// Sibling files share the .shp path without its extension.
				FilePath basePath = source.Path.RemoveExtension('.');
				FilePath path = basePath.Append(".shx");
				bool indexExists = PathExtensions.IsFile(path);
				if ((indexExists)) {
					BinaryStream stream = PathExtensions.OpenStream(path, FileFlags.Read, 65536);
					try {
						index = ReadIndex(stream);
					}
					finally {
						// Only the entries are kept, so the index stream is closed right away.
						stream.Dispose();
					}
				} 
				bool readProjection = ((flags & RouteKind.ReadProjection) != 0);
				if ((readProjection)) {
					path = basePath.Append(".prj");
					bool projectionExists = PathExtensions.IsFile(path);
					if ((projectionExists)) {
						try {
							projection = CoordinateSystem.CreateCoordinateOperation(PathExtensions.ReadAllText(path, null, false), null, null).Crs;
						}
						catch (ParseException ex) {
							// A projection that fails to parse is recorded in Items and reading
							// continues without one.
							Items.Add(ex.Details);
						}
					} 
				} 
				bool readMetadata = ((flags & RouteKind.ReadMetadata) != 0);
				if ((readMetadata)) {
					path = basePath.Append(".dbf");
					bool metadataExists = PathExtensions.IsFile(path);
					if ((metadataExists)) {
						dbfStream = PathExtensions.OpenStream(path, FileFlags.Read, 65536);
						ReadMetadataHeader(dbfStream);
					} 
				} 
			} 
			shpStream = source.OpenStream();
			ReadHeader();
			triangulator = ShapeBase.Create(0, 0, 0).SetOptions((flags & RouteKind.Cleanup) == 0 ? 0 : RouteOption.Cleanup);
		}
		catch (System.Exception) {
			Dispose();
			throw;
		}
	}

	private static ShapeIndexEntry[] ReadIndex(BinaryStream stream) {
		// Shapefile headers mix byte orders: file code and length are big-endian, version and type
		// little-endian.
		stream.Order = ByteOrder.BigEndian;
		int fileCode = stream.ReadInt32();
		if (fileCode != 9994) { throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadIndex", stream.Path, "SHX", "bad index header"); }
		// Skips the five unused header integers.
		stream.Skip(20);
		long end = stream.ReadUInt32();
		stream.Order = ByteOrder.LittleEndian;
		int version = stream.ReadInt32();
		if (version != 1000) { throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadIndex", stream.Path, "SHX", TextBuilder.CreateParser("bad index version: #").Format(version, NumberStyle.Default)); }
		// Skips the shape type and the 64-byte bounding box, leaving the stream at byte 100.
		stream.Skip(4);
		stream.Skip(64);
		// Lengths are in 16-bit words and include the 50-word header. Example: a length of 58
		// words is 116 bytes, leaving 16 bytes of entries, so end = 100 + 16.
		end = (stream.Position + ((end - 50) << 1));
		stream.Order = ByteOrder.BigEndian;
		IIndexedList<ShapeIndexEntry> entries = new ArrayList<ShapeIndexEntry>(12);
		while ((stream.Position < end)) {
			// Each entry gives record offset and content length in words; 8 bytes are added for
			// the record header.
			long offset = (stream.ReadUInt32() << 1);
			long length = (stream.ReadUInt32() << 1);
			bool hasPrevious = (entries.Length > 0);
			if ((hasPrevious && (offset < entries.GetAt((entries.Length - 1)).End))) {
				// Overlapping entries make the whole index unusable; null makes the reader scan
				// sequentially.
				return null;
			} 
			entries.Add(ShapeIndexEntry.Create(offset, (offset + length + 8)));
		}

		return ((ISequence<ShapeIndexEntry>) entries).ToArray();
	}

	private bool IsEnd(long position) {
		// recordNumber counts records read, so reaching index.Length means every indexed record is
		// consumed.
		bool indexExhausted = ((index != null) && (recordNumber >= index.Length));
		bool pastEnd = (position >= shpEnd);
		if ((indexExhausted || pastEnd)) {
			shpStream.Dispose();
			shpStream = null;
			return true;
		} 
		return false;
	}

	private long NextRecord(long position) {
		bool indexed = (index != null);
		if ((indexed)) {
			// With an index, the next record's start comes from its entry; otherwise the given
			// offset is used.
			position = index[recordNumber].Start;
		} 
		// Records are only read forward; a target behind the current position throws.
		bool overflow = (shpStream.Position > position);
		if ((overflow)) {
			throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.NextRecord", shpStream.Path, "SHP", "record data overflow");
		} 
		shpStream.Skip((position - shpStream.Position));
		shpStream.Order = ByteOrder.BigEndian;
		int number = shpStream.ReadInt32();
		// Record numbers must run 1, 2, 3 without gaps.
		if (number != (recordNumber + 1)) { throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.NextRecord", shpStream.Path, "SHP", "bad record numbering"); }
		recordNumber = number;
		position = shpStream.ReadUInt32();
		bool badLength = (position <= 0);
		if (badLength) {
			throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.NextRecord", shpStream.Path, "SHP", "bad record length");
		} 
		// Converts the content length in words to the content's end offset. Example: with the
		// header ending at 108 and length 10 words, the record ends at 128.
		position = (shpStream.Position + (position << 1));
		shpStream.Order = ByteOrder.LittleEndian;
		int type = shpStream.ReadInt32();
		bool otherType = (type != shapeType);
		if ((otherType)) {
			bool notNull = (type != 0);
			if ((notNull)) {
				throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.NextRecord", shpStream.Path, "SHP", "bad record type");
			} 
			// Type 0 is a null shape: the negated end tells the caller to skip it.
			return  - position;
		} 
		return position;
	}

	private void ReadHeader() {
		shpStream.Order = ByteOrder.BigEndian;
		int fileCode = shpStream.ReadInt32();
		if (fileCode != 9994) { throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadHeader", shpStream.Path, "SHP", "bad shape header"); }
		shpStream.Skip(20);
		// File length in 16-bit words, turned into an end offset once the header is read.
		shpEnd = shpStream.ReadUInt32();
		shpStream.Order = ByteOrder.LittleEndian;
		int version = shpStream.ReadInt32();
		if (version != 1000) { throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadHeader", shpStream.Path, "SHP", TextBuilder.CreateParser("bad shape version: #").Format(version, NumberStyle.Default)); }
		int type = shapeType = shpStream.ReadInt32();
		switch (type) {
		case (1):
		case (3):
		case (5):
		case (8):
		case (11):
		case (13):
		case (15):
		case (18):
		case (21):
		case (23):
		case (25):
		case (28):
		case (31):
			break;
		default:
			throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadHeader", shpStream.Path, "SHP", TextBuilder.CreateParser("bad shape type: #").Format(shapeType, NumberStyle.Default));
		}
		// Skips the bounding box and Z and M ranges.
		shpStream.Skip(64);
		shpEnd = (shpStream.Position + ((shpEnd - 50) << 1));
	}

	private void ReadMetadataHeader(BinaryStream stream) {
		dbfFields = new ArrayList<BlockLoadJob<string, char, int>>(12);
		bool dbase3;
		// Low three bits of the version byte: 3 selects the layout with a 32-byte header and
		// 32-byte field descriptors, 4 the one with a 68-byte header and 48-byte descriptors.
		switch (stream.ReadUInt8() & 7) {
		case (3):
			dbase3 = true;
			break;
		case (4):
			dbase3 = false;
			break;
		default:
			throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadMetadata", stream.Path, "DBF", "bad metadata header");
		}
		stream.Skip(3);
		dbfRecordCount = stream.ReadUInt32();
		dbfHeaderLength = stream.ReadUInt16();
		dbfRecordLength = stream.ReadUInt16();
		stream.Skip((dbase3 ? 20 : 56));
		while (true) {
			int firstByte = stream.ReadUInt8();
			// Descriptors end at a terminator byte; otherwise the byte read is the first character
			// of the name and is handed to ReadText.
			if (firstByte == 13 || firstByte == 10) {
				break;
			}
			string name = ReadText(((ByteReader) stream), (dbase3 ? 11 : 32), firstByte, SingleByteEncoding.Windows1252);
			char type = SingleByteEncoding.UsAscii.ToChar(stream.ReadUInt8());
			switch ((type)) {
			case ('C'):
			case ('D'):
			case ('F'):
			case ('I'):
			case ('L'):
			case ('N'):
				break;
			default:
				throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadMetadata", stream.Path, "DBF", TextBuilder.CreateParser("bad field type: '#'").Format(type, 1));
			}

			stream.Skip((dbase3 ? 4 : 0));
			int length = stream.ReadUInt8();
			stream.Skip((dbase3 ? 15 : 14));
			dbfFields.Add(BlockLoadJob<string, char, int>.Create(name, type, length));
		}

		// Descriptors may not overrun the declared header length; the remainder up to it is
		// skipped so rows start right after.
		bool pastHeader = (stream.Position > dbfHeaderLength);
		if ((pastHeader)) {
			throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadMetadata", stream.Path, "DBF", "bad metadata header");
		} 
		stream.Skip((dbfHeaderLength - stream.Position));
	}

	private void ReadValues(StyleFlags2 flag, int first, int count, int skip) {
		// skip passes over the 16-byte minimum and maximum pair before a Z or M array; single
		// points pass 0.
		shpStream.Skip(skip);
		for (int i = 0; (i < count); i++) {
			double value = shpStream.ReadFloat64();
			// Values below -1e39 are shapefile no-data values and leave the attribute unset; the
			// negated comparison lets NaN through.
			if (!(value < -1.0E+39)) {
				triangulator.SetAttribute((first + i), value, flag);
			} 
		}
	}

	private int ReadPoints(int count) {
		// Returns the triangulator index of the first appended point, used to offset part starts.
		int first = triangulator.PointCount;
		while (((count--) > 0)) {
			double x = shpStream.ReadFloat64();
			double y = shpStream.ReadFloat64();
			triangulator.AddPoint(x, y);
		}

		return first;
	}

	private void ReadMultiPatch(long end) {
		// Skips the record's bounding box.
		shpStream.Skip(32);
		int partCount = shpStream.ReadInt32();
		int [] partStarts, partTypes;
		int pointCount = shpStream.ReadInt32();
		// Each part costs 8 bytes here: a start index and a part type.
		CheckCounts(end, partCount, pointCount, 8, "ShapeFormat_Shp_Reader.ReadShape_MultiPatch");
		// The extra slot holds pointCount, so part j spans partStarts[j] up to partStarts[j + 1].
		partStarts = new int[partCount + 1];
		partStarts[partStarts.Length - 1] = pointCount;
		shpStream.ReadInt32Array(partStarts, 0, partCount);
		CheckPartStarts(partStarts, "ShapeFormat_Shp_Reader.ReadShape_MultiPatch");
		partTypes = new int[partCount];
		shpStream.ReadInt32Array(partTypes, 0, partCount);
		bool hasRings = false;
		bool hasStrips = false;
		foreach (int partType in partTypes) {
			// Types 0 and 1 are triangle strips and fans; 2 to 5 are outer, inner, first and plain
			// rings; any other type throws.
			switch (partType) {
			case 2:
			case 3:
			case 4:
			case 5:
				hasRings = true;
				continue;
			case 0:
			case 1:
				hasStrips = true;
				continue;
			}
			throw ArchiveIoException.ForInvalidFile("ShapeFormat_Shp_Reader.ReadShape_MultiPatch", shpStream.Path, "SHP", TextBuilder.CreateParser("bad multi-patch part type: '#'").Format(partType, NumberStyle.Default));
		}

		int first = ReadPoints(pointCount);
		if ((((Flags & RouteKind.ReadWeights) != 0))) {
			if ((shpStream.Position < end)) {
				ReadValues(StyleFlags2.Elevation, first, pointCount, 16);
			} 
			if ((shpStream.Position < end)) {
				ReadValues(StyleFlags2.Measure, first, pointCount, 16);
			} 
		} 
		if ((hasRings)) {
			bool firstRingSeen = false;
			for (int j = 0; (j < partCount); j++) {
				int start = (first + partStarts[j]);
				int last = ((first + partStarts[(j + 1)]) - 1);
				bool inner;
				switch (partTypes[j]) {
				case 2:
					inner = false;
					break;
				case 3:
					inner = true;
					break;
				case 4:
					firstRingSeen = true;
					inner = false;
					break;
				case 5:
					// A plain ring counts as inner once a first ring has been seen in this record,
					// and outer before that.
					inner = firstRingSeen;
					break;
				default:
					continue;
				}

				// The argument order flips with the ring's signed area and with inner, so outer
				// and inner rings are connected in opposite directions whatever their stored
				// winding.
				if (((triangulator.SignedArea(start, last) < 0) ^ inner)) {
					triangulator.ConnectPair(start, last, false);
				} else {
					triangulator.ConnectPair(last, start, false);
				}
			}
		} 
		if ((hasStrips)) {
			for (int k = 0; (k < partCount); k++) {
				switch (partTypes[k]) {
				case 0:
					// Each vertex from the third on closes a triangle with the two before it,
					// swapping those two on alternate steps. Example: a five-vertex strip gives
					// (0,1,2), (2,1,3), (2,3,4).
					int stripVertex = ((first + partStarts[k]) + 2);
					int stripEnd = (first + partStarts[(k + 1)]);
					bool flip = false;
					while ((stripVertex < stripEnd)) {
						if ((flip)) {
							triangulator.AddFace((stripVertex - 1), (stripVertex - 2), stripVertex);
						} else {
							triangulator.AddFace((stripVertex - 2), (stripVertex - 1), stripVertex);
						} 
						stripVertex++;
						flip = !flip;
					}

					break;
				case 1:
					// Triangles join the part's first vertex with each pair of consecutive
					// vertices.
					for (int fanVertex = (first + partStarts[k] + 1), fanEnd = (first + partStarts[(k + 1)]); fanVertex < fanEnd; fanVertex++) {
						triangulator.AddFace((first + partStarts[k]), (fanVertex - 1), fanVertex);
					}

					break;
				}
			}
		} 
	}

	private void ReadMultiPoint(long end) {
		shpStream.Skip(32);
		int count = shpStream.ReadInt32();
		// Multipoints have no part table, so only 16 bytes per point are checked.
		CheckCounts(end, 0, count, 0, "ShapeFormat_Shp_Reader.ReadShape_MultiPoint");
		int first = ReadPoints(count);
		if ((((Flags & RouteKind.ReadWeights) != 0))) {
			// Only type 18 has Z; types 18 and 28 have measures.
			bool hasElevation = (shapeType == 18);
			bool moreData = (shpStream.Position < end);
			bool readElevation = (hasElevation && moreData);
			if ((readElevation)) {
				ReadValues(StyleFlags2.Elevation, first, count, 16);
			} 
			bool hasMeasure = (shapeType != 8);
			bool moreMeasureData = (shpStream.Position < end);
			bool readMeasure = (hasMeasure && moreMeasureData);
			if ((readMeasure)) {
				ReadValues(StyleFlags2.Measure, first, count, 16);
			} 
		} 
	}

	private void ReadPoint(long end) {
		int first = ReadPoints(1);
		if ((((Flags & RouteKind.ReadWeights) != 0))) {
			// Only type 11 has Z; types 11 and 21 have a measure. Both follow the point directly
			// with no range.
			bool hasElevation = (shapeType == 11);
			bool moreData = (shpStream.Position < end);
			bool readElevation = (hasElevation && moreData);
			if ((readElevation)) {
				ReadValues(StyleFlags2.Elevation, first, 1, 0);
			} 
			bool hasMeasure = (shapeType != 1);
			bool moreMeasureData = (shpStream.Position < end);
			bool readMeasure = (hasMeasure && moreMeasureData);
			if ((readMeasure)) {
				ReadValues(StyleFlags2.Measure, first, 1, 0);
			} 
		} 
	}

	private void ReadPolygon(long end) {
		shpStream.Skip(32);
		int partCount = shpStream.ReadInt32();
		int [] partStarts;
		int pointCount = shpStream.ReadInt32();
		// Polygons and polylines spend 4 bytes per part on the start index.
		CheckCounts(end, partCount, pointCount, 4, "ShapeFormat_Shp_Reader.ReadShape_Polygon");
		partStarts = new int[partCount + 1];
		partStarts[partStarts.Length - 1] = pointCount;
		shpStream.ReadInt32Array(partStarts, 0, partStarts.Length - 1);
		CheckPartStarts(partStarts, "ShapeFormat_Shp_Reader.ReadShape_Polygon");
		int first = ReadPoints(pointCount);
		if ((((Flags & RouteKind.ReadWeights) != 0))) {
			if ((shapeType == 15 && shpStream.Position < end)) {
				ReadValues(StyleFlags2.Elevation, first, pointCount, 16);
			} 
			if ((shapeType != 5 && shpStream.Position < end)) {
				ReadValues(StyleFlags2.Measure, first, pointCount, 16);
			} 
		} 
		Point2[] points = triangulator.Points.Array;
		// The sign of the summed ring area picks one connection direction for all rings of the
		// record.
		double area = 0;
		for (int i = 0; (i < partCount); i++) {
			area += GeometryUtil.PolygonArea(points, (first + partStarts[i]), ((first + partStarts[(i + 1)]) - 1));
		}

		for (int part = 0; (part < partCount); part++) {
			int start = (first + partStarts[part]);
			int last = ((first + partStarts[(part + 1)]) - 1);
			if ((area < 0)) {
				// last - 1 leaves out the ring's final vertex, which in shapefile rings repeats
				// the first.
				triangulator.ConnectPair(start, (last - 1), true);
			} else {
				triangulator.ConnectPair((last - 1), start, true);
			} 
		}
	}

	private void ReadPolyLine(long end) {
		// first is taken before ReadPoints so edges and values index the new points.
		int first = triangulator.PointCount;
		shpStream.Skip(32);
		int partCount = shpStream.ReadInt32();
		int pointCount = shpStream.ReadInt32();
		CheckCounts(end, partCount, pointCount, 4, "ShapeFormat_Shp_Reader.ReadShape_PolyLine");
		int [] partStarts = new int[partCount + 1];
		partStarts[partStarts.Length - 1] = pointCount;
		shpStream.ReadInt32Array(partStarts, 0, partStarts.Length - 1);
		CheckPartStarts(partStarts, "ShapeFormat_Shp_Reader.ReadShape_PolyLine");
		ReadPoints(pointCount);
		if ((((Flags & RouteKind.ReadWeights) != 0))) {
			if ((shapeType == 13 && shpStream.Position < end)) {
				ReadValues(StyleFlags2.Elevation, first, pointCount, 16);
			} 
			if ((shapeType != 3 && shpStream.Position < end)) {
				ReadValues(StyleFlags2.Measure, first, pointCount, 16);
			} 
		} 
		// Edges join consecutive points only inside a part. Example: partStarts {0, 3} with 5
		// points gives edges 0-1, 1-2 and 3-4.
		for (int i = 0; (i < partCount); i++) {
			for (int j = (partStarts[i] + 1); j < partStarts[(i + 1)]; j++) {
				triangulator.AddEdge((first + j - 1), (first + j));
			}
		}
	}

	private void CheckCounts(long end, int partCount, int pointCount, int partBytes, string source) {
		long available = (end - shpStream.Position);
		// Long arithmetic keeps large counts from overflowing. Example: 2 parts at 4 bytes and 10
		// points need 8 + 160 = 168 bytes.
		if ((partCount < 0 || pointCount < 0 || (((long) partCount * partBytes) + ((long) pointCount * 16)) > available)) {
			throw ArchiveIoException.ForInvalidFile(source, shpStream.Path, "SHP", "bad record counts");
		} 
	}

	private void CheckPartStarts(int[] partStarts, string source) {
		// Starting from 0 rejects negative starts; the trailing pointCount slot must also not
		// precede the last start.
		int previous = 0;
		foreach (int start in partStarts) {
			if ((start < previous)) {
				throw ArchiveIoException.ForInvalidFile(source, shpStream.Path, "SHP", "bad part start");
			} 
			previous = start;
		}
	}

	private string ReadText(ByteReader reader, int length, int firstByte, TextEncoding encoding) {
		// The buffer is reallocated only when too small, so it grows to the longest length
		// requested.
		if ((textBuffer == null || textBuffer.Capacity < length)) {
			if ((textBuffer != null)) {
				textBuffer.Dispose();
				textBuffer = null;
			} 
			textBuffer = ByteBuffer.Allocate(length);
		} 
		textBuffer.SetWindow(0, length);
		// A non-zero first byte, already consumed by the caller, is put back so the read fills the
		// remaining bytes.
		if ((firstByte != 0)) {
			textBuffer.PutByte(((sbyte) firstByte));
		} 
		reader.Read(textBuffer);
		textBuffer.Flip();
		// Trailing zero bytes are dropped from the limit before decoding, then surrounding
		// whitespace is trimmed.
		for (int limit = textBuffer.Limit; (limit > 0 && textBuffer.GetByteAt((textBuffer.Limit - 1)) == 0); limit--) {
			textBuffer.Limit = limit;
		}

		return encoding.GetString(textBuffer).Trim();
	}
}
