/*
 * Decodes a Huffman-coded JPEG stream (baseline, extended sequential with reduced block sizes, or
 * progressive) into 8-bit gray or RGB rows. The constructor reads markers through ConsumeInput up
 * to the first scan, derives the color space, block size and per-component geometry, then
 * allocates planes, MCU buffers, a color converter and an McuWriter. Single-scan images are
 * entropy-decoded one MCU row at a time as rows are requested; multi-scan images are consumed to
 * the end first into per-component coefficient grids. ReadRow turns an MCU row of coefficients
 * into component sample planes through McuWriter.DecodeBlock and lets the converter emit rows into
 * rowBuffer. Every entropy decoder shares one bit reader (bitBuffer, bitCount, unreadMarker),
 * loading the committed state before an MCU and committing it afterwards.
 */
using System;

internal sealed class JpegImageReader : ChannelNode {
 /// <summary>
 /// Disposes the stream and drops the decode buffers and tables, so a released reader holds no
 /// image data; the base cleanup runs last.
 /// </summary>
 protected override void ReleaseResources() {
  if (inputStream != null) {
   inputStream.Dispose();
   inputStream = null;
  }
  coefficientBits=null;
  scanComponents=null;
  acHuffmanBits=null;
  currentAcTable=null;
  blockDcTables=null;
  blockAcTables=null;
  dcHuffmanBits=null;
  progressiveTables=null;
  blockCoefficientLimits=null;
  lastDcValues=null;
  acHuffmanValues=null;
  dcHuffmanValues=null;
  componentPlanes=null;
  components=null;
  mcuBlocks=null;
  mcuMembership=null;
  naturalOrder=null;
  coefficientGrids=null;
  quantTables=null;
  clampTable=null;
  colorConverter=null;
  rowBuffer=null;
  mcuWriter=null;
  base.ReleaseResources();
 }


 /// <summary>
 /// The unread bits are the low bitCount bits of bitBuffer, most significant first; FillBitBuffer
 /// tops it up in whole bytes while fewer than 25 remain, so at most 32 are held. The saved pair is
 /// the state committed after the last decoded MCU. scaledBlockSize is the block edge, 1 to 16,
 /// chosen at the first scan.
 /// </summary>
 private int savedBitBuffer,savedBitCount,bitBuffer,bitCount,scaledBlockSize;
 /// <summary>
 /// Progressive only: for each component and coefficient position, the successive-approximation low
 /// bit of the latest scan that covered it; -1 until a scan covers it.
 /// </summary>
 private int[][] coefficientBits;
 private bool scanInProgress;
 private int[] scanComponents;
 /// <summary>
 /// inputScanNumber counts SOS markers that name at least one component; decodeMode selects the
 /// entropy routine in DecodeMcu, from 1 to 6.
 /// </summary>
 private int inputScanNumber,decodeMode;
 internal int maxHSampling,maxVSampling;
 /// <summary>
 /// 1 until the first SOS has set up geometry, 2 after an SOS with no components, 0 once a real
 /// scan has started.
 /// </summary>
 private int inputState;
 internal int mcuHeight;
 private int[][] acHuffmanBits,dcHuffmanBits;
 /// <summary>
 /// progressiveTables is indexed by table selector; blockDcTables and blockAcTables are indexed by
 /// block position inside the MCU, so sequential decoding needs no selector lookup per block.
 /// </summary>
 private HuffmanTables[] progressiveTables,blockAcTables,blockDcTables;
 private HuffmanTables currentAcTable;
 private bool dataExhausted;
 /// <summary>
 /// Per MCU block, how many leading zigzag coefficients are stored; 0 means the block is parsed but
 /// nothing is kept.
 /// </summary>
 private int[] blockCoefficientLimits;
 /// <summary>
 /// restartsToGo counts MCUs left before the next restart marker; eobRun counts blocks left in a
 /// progressive end-of-band run.
 /// </summary>
 private int restartsToGo,eobRun;
 /// <summary>
 /// DC predictors indexed by the component's position in the current scan, reset at each scan start
 /// and restart.
 /// </summary>
 private int[] lastDcValues;
 private int[][] acHuffmanValues,dcHuffmanValues;
 /// <summary>
 /// One sample plane per frame component covering one MCU row; planesFilled and planeRow track how
 /// far the converter has read it.
 /// </summary>
 private sbyte[][][] componentPlanes;
 private bool planesFilled;
 private int planeRow;
 internal int colorSpace,componentCount;
 internal ComponentInfo[] components;
 private int imageHeight,imageWidth, adobeTransform, restartInterval;
 internal bool hasColorTransform;
 /// <summary>
 /// A marker code read from the data but not yet handled; 0 means none. While it is set,
 /// FillBitBuffer reads no more bytes.
 /// </summary>
 private int unreadMarker;
 private bool isBaseline,isProgressive;
 /// <summary>
 /// Spectral band, successive-approximation bits and component count of the current SOS;
 /// spectralLimit is the highest coefficient index allowed for the chosen block size.
 /// </summary>
 private int successiveHigh, successiveLow,scanComponentCount,spectralEnd,spectralLimit,spectralStart;
 /// <summary>
 /// Up to 10 coefficient blocks of the current MCU; in multi-scan mode the entries are pointed into
 /// coefficientGrids instead of owning arrays.
 /// </summary>
 private short[][] mcuBlocks;
 private int blocksInMcu;
 /// <summary>
 /// Maps each block position in the MCU to its component's position in the scan.
 /// </summary>
 private int[] mcuMembership;
 private int outputMcuRow,mcusPerRow,totalMcuRows,blockRowsPerMcuRow,inputMcuRow;
 private bool hasMultipleScans;
 private int[] naturalOrder;
 /// <summary>
 /// Whole-image coefficient storage per frame component, used only when the image has more than one
 /// scan.
 /// </summary>
 private BlockGrid[] coefficientGrids;
 internal readonly int colorMode, outputChannels;
 private int outputScanNumber;
 internal readonly int pixelCount;
 private readonly bool singlePass;
 private short[][] quantTables;
 /// <summary>
 /// Entries 512 to 1279 hold min(i, 255) for i = index - 512, so any value from 0 to 767 looked up
 /// at offset 512 is clamped to 255; entries below 512 stay 0.
 /// </summary>
 internal int[] clampTable;
 private bool hasAdobeMarker, reachedEndOfImage, hasFrameHeader, hasStartOfImage;
 private int nextRestartNumber;
 private ColorConverterBase colorConverter;
 private sbyte[] rowBuffer;
 [ Borrowed ] internal BinaryStream inputStream;
 private McuWriter mcuWriter;
 internal int mcuWidth;

 /// <summary>
 /// colorMode 5 carries three bytes per pixel in rowBuffer, otherwise one; masking with 0xFF turns
 /// the signed bytes back into 0..255, so sbyte -1 becomes 255.
 /// </summary>
 protected override void ReadRows(int row,  AudioChunk chunk) {
  ReadRow();
  if (colorMode == 5) {
   for (int d = 0; d < pixelCount; d++) {
	chunk.SetSrgbBytes(
		d, rowBuffer[d*3]&0xFF,
		rowBuffer[d*3+1]&0xFF,
		rowBuffer[d*3+2]&0xFF, 0xFF);
   }
  } else {
   for (int d = 0; d < pixelCount; d++) {
	chunk.SetSrgbBytes(d, rowBuffer[d]&0xFF, 0xFF);
   }
  }
  EmitRow(chunk);
 }


 /// <summary>
 /// Skipped rows are still fully decoded, since each MCU row depends on the bit position left by
 /// the previous one.
 /// </summary>
 protected override void DiscardRows(int count) {
  while ( count-- > 0) {
   ReadRow();
  }
 }

 /// <summary>
 /// Work done here runs to the first scan; with Axes.X absent only the header and size are read.
 /// Any failure disposes the base and rethrows.
 /// </summary>
 internal JpegImageReader([ Borrowed ] BinaryStream stream,  Axes axes) : base(axes) {
  try {
   SourceFormat = ImageDefaults.Jpeg;
   SourcePath = stream.ajng;
   inputStream = stream;
   inputStream.Endianness = ByteOrder.BigEndian;
   scanComponents = new int[4];
   acHuffmanBits = new int[4][];
   acHuffmanValues = new int[4][];
   dcHuffmanBits = new int[4][];
   dcHuffmanValues = new int[4][];
   quantTables = new short[4][];
   // State 1 makes the first SOS seen by ConsumeInput compute the frame geometry.
   inputState = 1;
   // ConsumeInput returns 2 when an SOS header has been read; reaching EOI first returns 1, which
   // means there is no scan to decode.
   if (ConsumeInput() != 2) {
	throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.Image_File_Reader_Jpeg","missing image data");
   }
   // The color space depends on the component count, an Adobe segment's transform byte, and the
   // component identifiers, which ReadSof stored in QuantTableId. Three components with unmatched
   // identifiers fall back to 6; counts other than 1, 3 or 4 give 0.
   switch(componentCount) {
    case 1:
	colorSpace=4;
	break;
    case 3:
	int firstId=components[0].QuantTableId;
	int secondId=components[1].QuantTableId;
	int thirdId=components[2].QuantTableId;
	if (hasAdobeMarker) {
	 switch (adobeTransform) {
	  case 0:
	   colorSpace=5;
	   break;
	  case 1:
	   colorSpace=6;
	   break;
	  default:
	   colorSpace=6;
	   break;
	 }
	} else if (firstId == 1&&secondId == 2&&thirdId == 3) {
	 colorSpace=6;
	} else if (firstId == 1&&secondId == 34&&thirdId == 35) {
	 colorSpace=2;
	} else if (firstId == (int)'R'&&secondId == (int)'G'&&thirdId == (int)'B') {
	 colorSpace=5;
	} else if (firstId == (int)'r'&&secondId == (int)'g'&&thirdId == (int)'b') {
	 colorSpace=1;
	} else {
	 colorSpace=6;
	}
	break;
    case 4:
	if (hasAdobeMarker) {
	 switch (adobeTransform) {
	  case 0:
	   colorSpace=3;
	   break;
	  case 2:
	   colorSpace=7;
	   break;
	  default:
	   colorSpace=7;
	   break;
	 }
	} else {
		colorSpace=3;
	}
	break;
    default:
	colorSpace=0;
	break;
   }
   colorMode = (colorSpace == 4) ? 4 : 5;
   // scaledBlockSize is already in 1..16, so scale equals it and the output keeps the image size:
   // width 100 with 8x8 blocks gives ceil(800 / 8) = 100.
   int scale=MathUtil.Clamp(scaledBlockSize,1,16);
   pixelCount = (int)DivideRoundUp((long)imageWidth*scale,scaledBlockSize);
   int height=(int)DivideRoundUp((long)imageHeight*scale,scaledBlockSize);
   mcuWidth = scale;
   mcuHeight = scale;
   for (int i=0;i<componentCount;i++) {
    components[i].MaxHorizontalSampling = mcuWidth;
    components[i].MaxVerticalSampling = mcuHeight;
   }
   // Each component's output block size starts at the MCU size and is doubled while it stays at
   // most 4 and the frame's largest sampling factor divides evenly. Example: block size 2,
   // maxHSampling 2, factor 1 component: 2 % 2 == 0 doubles to 4, then 2 % 4 != 0 stops. The final
   // clamp keeps width and height within a 2:1 ratio. With 8x8 blocks the loops never double.
   for(int i=0;i<componentCount;i++) {
    int factor=1;
    ComponentInfo component=components[i];
    while (mcuWidth*factor<=4&&maxHSampling%(component.HorizontalSampling*factor*2)==0) {
     factor*=2;
    }
    component.MaxHorizontalSampling = mcuWidth*factor;
    factor=1;
    while (mcuHeight*factor<=4&&maxVSampling%(component.VerticalSampling*factor*2)==0) {
     factor*=2;
    }
    component.MaxVerticalSampling = mcuHeight*factor;
    if (component.MaxHorizontalSampling>component.MaxVerticalSampling*2) {
     component.MaxHorizontalSampling = component.MaxVerticalSampling*2;
    } else if (component.MaxVerticalSampling>component.MaxHorizontalSampling*2) {
     component.MaxVerticalSampling = component.MaxHorizontalSampling*2;
    }
   }
   // Coefficient and BlocksPerColumn become the component's scaled sample width and height,
   // rounded up.
   for(int i=0;i<componentCount;i++) {
    components[i].Coefficient = (int)DivideRoundUp((long)(imageWidth*components[i].HorizontalSampling*components[i].MaxHorizontalSampling),(long)(maxHSampling*scaledBlockSize));
    components[i].BlocksPerColumn = (int)DivideRoundUp((long)(imageHeight*components[i].VerticalSampling*components[i].MaxVerticalSampling),(long)(maxVSampling*scaledBlockSize));
   }
   outputChannels = (colorMode != 4) ? 3 : 1;
   SetGamma(-2.2);
   SetColorMapping(ColorMapping.Bitmap);
   SetSize(pixelCount,height,(colorMode == 4) ? RenderFlags2.Grayscale : RenderFlags2.Rgb);
   // Without the X axis the caller only needs the size, so no decode buffers are allocated.
   if ((axes & Axes.X) == 0) {
	return;
   }
   componentPlanes = new sbyte[10][][];
   mcuBlocks = new short[10][];
   mcuMembership = new int[10];
   coefficientGrids = new BlockGrid[10];
   clampTable = new int[1280];
   rowBuffer = new sbyte[pixelCount*outputChannels];
   for(int i=0;i<768;i++) {
    clampTable[i+512] = MathUtil.Min(i,255);
   }
   // The buffered converter is chosen only for three-component 6 or 2 color spaces with no LSE
   // transform, the first component sampled 2 across and at most 2 down, the others 1x1, and every
   // component's output block equal to the MCU size.
   bool useBufferedConverter = false;
   if (colorSpace == 6 || colorSpace == 2) {
    if (componentCount == 3 && colorMode == 5 && outputChannels == 3 && !hasColorTransform) {
     if (components[0].HorizontalSampling == 2 && components[1].HorizontalSampling == 1 && components[2].HorizontalSampling == 1) {
      if (components[0].VerticalSampling <= 2 && components[1].VerticalSampling == 1 && components[2].VerticalSampling == 1) {
       if (components[0].MaxHorizontalSampling == mcuWidth && components[1].MaxHorizontalSampling == mcuWidth && components[2].MaxHorizontalSampling == mcuWidth) {
        if (components[0].MaxVerticalSampling == mcuHeight && components[1].MaxVerticalSampling == mcuHeight && components[2].MaxVerticalSampling == mcuHeight) {
         useBufferedConverter = true;
        }
       }
      }
     }
    }
   }
   if (useBufferedConverter) {
    colorConverter = new BufferedRowConverter(this);
   } else {
    colorConverter = new SampledRowConverter(this);
   }
   mcuWriter = new McuWriter(this);
   blockCoefficientLimits = new int[10];
   progressiveTables = new HuffmanTables[4];
   blockAcTables = new HuffmanTables[10];
   lastDcValues = new int[4];
   blockDcTables = new HuffmanTables[10];
   // -1 marks coefficients that no progressive scan has covered yet.
   if (isProgressive) {
    coefficientBits = new int[componentCount][];
    for(int i=0;i<componentCount;i++) {
     coefficientBits[i] = new int[64];
    }
    for(int i=0;i<componentCount;i++) {
     for(int k=0;k<64;k++) {
      coefficientBits[i][k] = -1;
     }
    }
   }
   // A single-scan image gets ten owned 64-coefficient blocks reused for every MCU. Otherwise each
   // component gets a grid whose block counts are rounded up to its sampling factors, so whole
   // MCUs always fit.
   singlePass = !hasMultipleScans;
   if (singlePass) {
    for(int i=0;i<10;i++) {
     mcuBlocks[i] = new short[64];
    }
   } else {
    for(int i=0;i<componentCount;i++) {
     int rows=RoundUpToMultiple(components[i].BlocksPerLine,components[i].VerticalSampling);
     coefficientGrids[i] = new BlockGrid(RoundUpToMultiple(components[i].RunLength,components[i].HorizontalSampling),rows);
    }
   }
   // Planes are RunLength blocks wide at the component's output block width, and VerticalSampling
   // output blocks tall.
   for(int i=0;i<componentCount;i++) {
    componentPlanes[i] = AllocatePlane(components[i].RunLength*components[i].MaxHorizontalSampling,components[i].VerticalSampling*components[i].MaxVerticalSampling/mcuHeight*mcuHeight);
   }
   // Starts the first scan; a multi-scan image is then consumed until ConsumeInput reports EOI,
   // leaving every coefficient in the grids.
   StartInputPass();
   if (hasMultipleScans) {
    while (ConsumeInput() != 1) {
    }
   }
   // Output uses the last scan read, so rows show the fully refined coefficients.
   outputScanNumber=inputScanNumber;
   outputMcuRow=0;
   mcuWriter.BuildCosineTables(this);
   colorConverter.Reset();
  } catch(Exception) {
   base.Dispose();
   throw;
  }
 }

 internal static sbyte[][] AllocatePlane(int width,int rows) {
  sbyte[][] plane=new sbyte[rows][];
  for (int i=0;i<rows;i++) {
   plane[i] = new sbyte[width];
  }
  return plane;
 }

 /// <summary>
 /// Copies the first length bytes of rows consecutive rows; rows are separate arrays, so the rows
 /// themselves are not shared.
 /// </summary>
 internal static void CopyPlane([ ArrayParam ] sbyte[][] source,int sourceRow,[ ArrayParam ] sbyte[][] target,int targetRow,int rows,int length) {
  for(int i=0;i<rows;i++) {
   ArrayUtil.Copy(source[sourceRow+i],0,target[targetRow+i],0,length);
  }
 }
 /// <summary>
 /// Errors mark malformed data; the warning variants below mark well-formed data this reader does
 /// not handle. Both take the stream's path.
 /// </summary>
 internal ArchiveIoException CreateJpegErrorInstance(string content,string identifier) {
  return CreateJpegError(content,inputStream.ajng,identifier);
 }
 internal static ArchiveIoException CreateJpegError(string content,FilePath encoding,string identifier) {
  return ArchiveIoException.ForInvalidFile(content,encoding,"JPEG",identifier);
 }
 internal ArchiveIoException CreateJpegWarningInstance(string content,string identifier) {
  return CreateJpegWarning(content,inputStream.ajng,identifier);
 }
 internal static ArchiveIoException CreateJpegWarning(string content,FilePath encoding,string identifier) {
  return ArchiveIoException.ForUnsupported(content,encoding,"JPEG",identifier);
 }
 /// <summary>
 /// Requires multiple &gt; 0: value 5, multiple 2 gives 6 - 0 = 6; value 4 gives 5 - 1 = 4.
 /// </summary>
 [ HotPath ] internal static int RoundUpToMultiple(int value,int multiple) {
  value+=multiple-1;
  return value-value%multiple;
 }
 /// <summary>
 /// Ceiling division for non-negative values: 7 and 2 give 8 / 2 = 4.
 /// </summary>
 [ HotPath ] private static long DivideRoundUp(long value,long divisor) {
  return (value+divisor-1L)/divisor;
 }
 /// <summary>
 /// Decoders load this state before an MCU and commit it after, so the saved pair always reflects a
 /// complete MCU boundary.
 /// </summary>
 private void CommitBitState() {
  savedBitBuffer=bitBuffer;
  savedBitCount=bitCount;
 }
 private void LoadBitState () {
  bitBuffer=savedBitBuffer;
  bitCount=savedBitCount;
 }

 /// <summary>
 /// A 0xFF byte followed by further 0xFF fill bytes and then 0x00 yields a literal 255; any other
 /// follower is a marker, kept in unreadMarker, and reading stops.
 /// </summary>
 private void FillBitBuffer(int needed) {
  bool reachedMarker= false;
  if (unreadMarker==0) {
   while(bitCount<25) {
    int value = inputStream.ReadUInt8();
    if (value==255) {
     do {
      value = inputStream.ReadUInt8();
     } while (value == 255);
 
     if (value==0) {
      value = 255;
     } else {
      unreadMarker=value;
      reachedMarker=true;
      break;
     }
    }
    bitBuffer=(bitBuffer<<8|value);
    bitCount+=8;
   }
  } else {
   reachedMarker=true;
  }
  // At a marker with too few bits, dataExhausted is set and the buffer is padded with zero bits up
  // to 25, so decoders see zeros instead of reading into the marker: bitCount 3 shifts left by 22.
  if (reachedMarker&&needed>bitCount) {
   dataExhausted=true;
   bitBuffer <<= 25-bitCount;
   bitCount=25;
  }
 }

 private void EnsureBits(int needed) {
  if (bitCount<needed) {
   FillBitBuffer(needed);
  }
 }

 /// <summary>
 /// Builds canonical Huffman codes from the 16 per-length counts. Codes are assigned in order
 /// within a length and shifted left at each new length; a count that overfills a length is
 /// rejected. The table reuses an existing instance when one is given.
 /// </summary>
 private HuffmanTables BuildHuffmanTable(bool isDc,int index,HuffmanTables table) {
  if (index<0||index>=4) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.BuildHuffmanTable","bad Huffman table index");
  }
  int[] bits = isDc?dcHuffmanBits[index]:acHuffmanBits[index];
  int[] values = isDc?dcHuffmanValues[index]:acHuffmanValues[index];
  if (bits==null|| values==null) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.BuildHuffmanTable","missing Huffman table");
  }
  HuffmanTables result = table;
  if (result==null) {
   result= new HuffmanTables();
  }
  result.Values = values;
  int p=0;
  int[] sizes=new int[257];
  for(int length = 1; length <= 16; length++) {
	int count=bits[length];
	if (p+count>256) {
	 throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.BuildHuffmanTable","bad Huffman table");
	}
	while(count--!=0) {
	 sizes[p++]=length;
	}
  }
  // A zero size ends the list; with no codes at all, sizes[0] is 0 and no codes are generated.
  sizes[p]=0;
  int code=0;
  int size = sizes[0];
  int[] codes = new int[257];
  p=0;
  while (sizes[p]!=0) {
   while(sizes[p]==size) {
    codes[p++]=code;
    code++;
   }
   // All codes of this length must fit in size bits: two 1-bit codes leave code 2, and 2 >= 2
   // rejects the table.
   if (code>=1<<size) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.BuildHuffmanTable","bad Huffman table");
   }
   code<<=1;
   size++;
  }
  p = 0;
  // For each length, MaxCodes holds the largest code (-1 if none) and ValueOffsets maps a code to
  // its index in Values.
  for(int length = 1; length <= 16; length++) {
   if (bits[length]!=0) {
    result.ValueOffsets[length]=p-codes[p];
    p+=bits[length];
    result.MaxCodes[length]=codes[p-1];
   } else {
	result.MaxCodes[length]=-1;
   }
  }
  // A sentinel larger than any 17-bit code ends DecodeHuffman's lengthening loop.
  result.MaxCodes[17]=1048575;
  ArrayUtil.Fill(result.LookAheadCodes,0,result.LookAheadCodes.Length);
  p=0;
  // Each code of up to 8 bits fills 2^(8 - length) consecutive 8-bit peek slots; LookAheadCodes
  // gets the length and LookAheadLengths gets the symbol. Example: the 2-bit code 01 fills slots
  // 64 to 127.
  for(int length = 1; length <= 8; length++) {
   for(int i = 1; i <= bits[length]; i++) {
    int lookahead=codes[p]<<8-length;
    for(int remaining=1<<8-length;remaining>0;remaining--) {
     result.LookAheadCodes[lookahead]= length;
     result.LookAheadLengths[lookahead]= values[p];
     lookahead++;
    }
    p++;
   }
  }
  // DC symbols are bit counts used to index BitMask, which has entries only up to 15.
  if (isDc) {
   for(int i=0;i<p;i++) {
    if (values[i]>15) {
     throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.BuildHuffmanTable","bad Huffman table");
    }
   }
  }
  return result;
 }

 /// <summary>
 /// Peeks 8 bits and resolves short codes through the lookahead slots. A zero slot, or fewer than 8
 /// bits before a marker, falls to the slow path, which grows the code one bit at a time until it
 /// is at most MaxCodes for its length. Past 16 bits it returns symbol 0.
 /// </summary>
 private int DecodeHuffman(HuffmanTables table) {
  int length=0;
  bool slowPath=false;
  if (bitCount<8) {
   FillBitBuffer( 0 );
   if (bitCount<8) {
    length=1;
    slowPath=true;
   }
  }
  if (!slowPath) {
   // Shift binds tighter than the mask, so this takes the next 8 unread bits.
   int lookahead = bitBuffer>>bitCount-8&BitMask[8];
   length=table.LookAheadCodes[lookahead];
   if (length!=0) {
    bitCount-=length;
    return table.LookAheadLengths[lookahead];
   }
   length=9;
  }
  EnsureBits(length);
  bitCount-=length;
  int code = bitBuffer>>bitCount&BitMask[length];
  while(code>table.MaxCodes[length]) {
   code<<=1;
   EnsureBits(1);
   bitCount--;
   code|=(bitBuffer>>bitCount&BitMask[1]);
   length++;
  }
  if (length>16) {
   return 0;
  }
  return table.Values[code+table.ValueOffsets[length]];
 }

 /// <summary>
 /// AC first pass of a progressive scan, which carries a single component and so a single block.
 /// While an end-of-band run is pending, the block is skipped without reading bits. When data is
 /// exhausted the MCU is skipped, but the restart count still advances.
 /// </summary>
 private void DecodeAcFirst([ ArrayParam ] short[][] blocks) {
  if (restartInterval!=0&&restartsToGo==0) {
   ProcessRestart();
  }
  if (!dataExhausted) {
   int[] order=naturalOrder;
   if (eobRun!=0) {
    eobRun--;
   } else {
	LoadBitState();
	short[] block=blocks[0];
	for(int k=spectralStart;k<=spectralEnd;k++) {
	 int s=DecodeHuffman(currentAcTable);
	 // The high nibble is a zero run and the low nibble the bit count of the value; the extra bits
	 // are sign-extended: with 3 bits, 2 is at most 3 so becomes 2 - 7 = -5, while 5 stays 5.
	 int r=s>>4;
	 s&=15;
	 if (s!=0) {
	  k+=r;
	  EnsureBits(s);
	  bitCount-=s;
	  r=(bitBuffer>>bitCount&BitMask[s]);
	  s=(r<=BitMask[s-1])? (r-BitMask[s]): r;
	  block[order[k]]=(short)(s<<successiveLow);
	 } else {
	  // Run 15 with size 0 skips 16 positions. Other runs start an end-of-band run of 2^r plus r
	  // extra bits, minus this block: r 2 with bits 01 gives 4 + 1 - 1 = 4 more blocks.
	  if (r!=15) {
	   if (r==0) {
		break;
	   }
	   eobRun=1<<r;
	   EnsureBits(r);
	   bitCount-=r;
	   r=(bitBuffer>>bitCount&BitMask[r]);
	   eobRun+=r;
	   eobRun--;
	   break;
	  }
	  k+=15;
	 }
	}
	CommitBitState();
   }
  }
  restartsToGo--;
 }

 /// <summary>
 /// DC first pass: each block's sign-extended difference is added to its component's predictor, and
 /// the sum is stored shifted up by successiveLow.
 /// </summary>
 private void DecodeDcFirst([ ArrayParam ] short[][] blocks) {
  if (restartInterval!=0&&restartsToGo==0) {
   ProcessRestart();
  }
  if (!dataExhausted) {
   LoadBitState();
   for(int n = 0; n < blocksInMcu; n++) {
    int scanIndex=mcuMembership[n];
    int s = DecodeHuffman(progressiveTables[components[scanComponents[scanIndex]].BlockIndex]);
    if (s!=0) {
     EnsureBits(s);
     bitCount-=s;
     int r=(bitBuffer>>bitCount&BitMask[s]);
     s=(r<=BitMask[s-1])? (r-BitMask[s]) : r;
    }
    s+=lastDcValues[scanIndex];
    lastDcValues[scanIndex]=s;
    blocks[n][0]=(short)(s<<successiveLow);
   }
   CommitBitState();
  }
  restartsToGo--;
 }

 /// <summary>
 /// Sequential decoding of full 8x8 blocks in zigzag order. Coefficients beyond the block's limit,
 /// or all of them when the limit is 0, are still parsed so the bit position stays correct, but are
 /// not stored.
 /// </summary>
 private void DecodeSequential([ ArrayParam ] short[][] blocks) {
  if (restartInterval!=0&&restartsToGo==0) {
   ProcessRestart();
  }
  if (!dataExhausted) {
   LoadBitState();
   for(int n = 0; n < blocksInMcu; n++) {
    int s=DecodeHuffman(blockDcTables[n]);
    int k=1;
    int limit=blockCoefficientLimits[n];
    bool endOfBlock=false;
    if (limit!=0) {
     if (s!=0) {
      EnsureBits(s);
      bitCount-=s;
      int r=(bitBuffer>>bitCount&BitMask[s]);
      s=(r<=BitMask[s-1])? r-BitMask[s]: r;
     }
     int scanIndex=mcuMembership[n];
     s+=lastDcValues[scanIndex];
     lastDcValues[scanIndex]=s;
     blocks[n][0]= (short)s;
     for (;k<limit;k++) {
      s=DecodeHuffman(blockAcTables[n]);
      int r=s>>4;
      s&=15;
      if (s!=0) {
       k+=r;
       EnsureBits(s);
       bitCount-=s;
       r=(bitBuffer>>bitCount&BitMask[s]);
       s=(r<=BitMask[s-1])? (r-BitMask[s]): r;
       blocks[n][ZigZag8[k]]= (short)s;
      } else {
       if (r!=15) {
        endOfBlock=true;
        break;
       }
       k+=15;
      }
     }
    } else if (s!=0) {
     EnsureBits(s);
     bitCount-=s;
    }
    if (endOfBlock) {
     continue;
    }
    while (k<64) {
	 s=DecodeHuffman(blockAcTables[n]);
	 int run=s>>4;
	 s&=15;
	 if (s!=0) {
	  k+=run;
	  EnsureBits(s);
	  bitCount-=s;
	 } else {
	  if (run!=15) {
	   break;
	  }
	  k+=15;
	 }
	 k++;
    }
   }
   CommitBitState();
  }
  restartsToGo--;
 }

 /// <summary>
 /// Refinement pass for AC coefficients. Each coefficient that is already nonzero reads one
 /// correction bit that adds one step of 2^successiveLow away from zero if that bit is not yet set.
 /// A new coefficient of magnitude one step is placed after r coefficients that are still zero.
 /// </summary>
 private void DecodeAcRefine([ ArrayParam ] short[][] blocks) {
  if (restartInterval!=0&&restartsToGo==0) {
   ProcessRestart();
  }
  if (!dataExhausted) {
   int plusOne = 1<<successiveLow;
   int minusOne = -1<<successiveLow;
   LoadBitState();
   int k = spectralStart;
   if (eobRun==0) {
    do {
     int s=DecodeHuffman(currentAcTable);
     int r=s>>4;
     s&=15;
     if (s!=0) {
      EnsureBits(1);
      bitCount--;
      s=((bitBuffer>>bitCount&BitMask[1])!=0)? plusOne: minusOne;
     } else if (r!=15) {
      eobRun=1<<r;
      // r 0 ends only this block: eobRun becomes 1 and the run loop below finishes the band, then
      // returns it to 0.
      if (r==0) {
       break;
      }
      EnsureBits(r);
      bitCount-=r;
      r=(bitBuffer>>bitCount&BitMask[r]);
      eobRun+=r;
      break;
     }
     do {
      int position=naturalOrder[k];
      short coefficient=blocks[0][position];
      if (coefficient!=0) {
       EnsureBits(1);
       bitCount--;
       if ((bitBuffer>>bitCount&BitMask[1])!=0 && (coefficient&plusOne)==0) {
        if (coefficient>=0) {
         blocks[0][position]+= (short)plusOne;
        } else {
         blocks[0][position]+= (short)minusOne;
        }
       }
      } else {
       // Only still-zero positions count toward the run; the new value lands on the first zero
       // after r of them.
       r--;
       if (r<0) {
        break;
       }
      }
      k++;
     } while (k<=spectralEnd);
     if (s!=0) {
      blocks[0][naturalOrder[k]]= (short)s;
     }
     k++;
    } while (k<=spectralEnd);
   }
   // Inside an end-of-band run, only correction bits for nonzero coefficients remain in the band.
   if (eobRun!=0) {
    do {
     int position=naturalOrder[k];
     short coefficient=blocks[0][position];
     if (coefficient!=0) {
      EnsureBits(1);
      bitCount--;
      if ((bitBuffer>>bitCount&BitMask[1])!=0&& (coefficient&plusOne)==0) {
       if (coefficient>=0) {
        blocks[0][position]+= (short)plusOne;
       } else {
        blocks[0][position]+= (short)minusOne;
       }
      }
     }
     k++;
    } while (k<=spectralEnd);
    eobRun--;
   }
   CommitBitState();
  }
  restartsToGo--;
 }

 /// <summary>
 /// DC refinement reads one bit per block and sets bit successiveLow of the DC value when it is 1.
 /// </summary>
 private void DecodeDcRefine([ ArrayParam ] short[][] blocks) {
  if (restartInterval!=0&&restartsToGo==0) {
   ProcessRestart();
  }
  LoadBitState();
  for(int n = 0; n < blocksInMcu; n++) {
   EnsureBits(1);
   bitCount--;
   if ((bitBuffer>>bitCount&BitMask[1])!=0) {
    blocks[n][0]= (short)(blocks[n][0] & 65535 | 1<<successiveLow);
   }
  }

  CommitBitState();
  restartsToGo--;
 }

 /// <summary>
 /// Sequential decoding for reduced block sizes: it uses the smaller zigzag order in naturalOrder,
 /// and discarded coefficients are parsed only up to spectralEnd instead of 63.
 /// </summary>
 private void DecodeSequentialReduced([ ArrayParam ] short[][] blocks) {
  if (restartInterval!=0&&restartsToGo==0) {
   ProcessRestart();
  }
  if (!dataExhausted) {
   LoadBitState();
   for(int n = 0; n < blocksInMcu; n++) {
    int s=DecodeHuffman(blockDcTables[n]);
    int k=1;
    int limit=blockCoefficientLimits[n];
    bool endOfBlock=false;
    if (limit!=0) {
     if (s!=0) {
      EnsureBits(s);
      bitCount-=s;
      int r=(bitBuffer>>bitCount&BitMask[s]);
      s=((r<=BitMask[s-1])? r-BitMask[s]: r);
     }
     int scanIndex=mcuMembership[n];
     s+=lastDcValues[scanIndex];
     lastDcValues[scanIndex]=s;
     blocks[n][0]= (short)s;
     for (;k<limit;k++) {
      s=DecodeHuffman(blockAcTables[n]);
      int r=s>>4;
      s&=15;
      if (s!=0) {
       k+=r;
       EnsureBits(s);
       bitCount-=s;
       r=(bitBuffer>>bitCount&BitMask[s]);
       s=((r<=BitMask[s-1])? (r-BitMask[s]): r);
       blocks[n][naturalOrder[k]]= (short)s;
      } else if (r==15) {
       k+=15;
      } else {
       endOfBlock=true;
       break;
      }
     }
    } else if (s!=0) {
     EnsureBits(s);
     bitCount-=s;
    }
    if (endOfBlock) {
     continue;
    }
    while (k<=spectralEnd) {
	 s=DecodeHuffman(blockAcTables[n]);
	 int run=s>>4;
	 s&=15;
	 if (s!=0) {
	  k+=run;
	  EnsureBits(s);
	  bitCount-=s;
	 } else {
	  if (run!=15) {
	   break;
	  }
	  k+=15;
	 }
	 k++;
    }
   }

   CommitBitState();
  }
  restartsToGo--;
 }

 /// <summary>
 /// Reads at most 14 payload bytes. When at least 12 were read and the first five match a fixed
 /// signature, byte 11 becomes the transform code; the rest of the segment is skipped.
 /// </summary>
 private void ReadAdobeMarker() {
  int length=inputStream.ReadUInt16();
  length-=2;
  int count=MathUtil.Min( length,14);
  int[] data=new int[14];
  for(int i=0;i<count;i++) {
   data[i]=inputStream.ReadUInt8();
  }
  length-=count;
  if (count>=12&&data[0]==65&&data[1]==100&&
   data[2]==111&&data[3]==98&&data[4]==101) {
   hasAdobeMarker=true;
   adobeTransform=data[11];
  }
  if (length>0) {
   inputStream.Skip( length);
  }
 }

 /// <summary>
 /// A segment may hold several tables, each led by a precision nibble and an index nibble. 16-bit
 /// entries take two bytes each. A table shorter than 64 entries is first filled with 1s and then
 /// written through the reduced zigzag order matching its count: 16 one-byte entries fill the
 /// top-left 4x4 corner through ZigZag4.
 /// </summary>
 private void ReadDqt() {
  int length=inputStream.ReadUInt16();
  length-=2;
  while(length>0) {
   length--;
   int index=inputStream.ReadUInt8();
   int precision=index>>4;
   index&=15;
   if (index>=4) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerDQT",
     TextBuilder.CreateParser("bad DQT index (#)").njh((long)index,NumberStyle.None));
   }
   if (quantTables[index]==null) {
    quantTables[index]= new short[64];
   }
   short[] table= quantTables[index];
   int count;
   if (precision!=0) {
    if (length<128) {
     for(int i=0;i<64;i++) {
	 table[i]= 1;
     }
     count=length>>1;
    } else {
     count=64;
    }
   } else {
    if (length<64) {
     for(int i=0;i<64;i++) {
	 table[i]= 1;
     }
     count=length;
    } else {
     count=64;
    }
   }
   int[] order;
   switch(count) {
    case 4:
     order=ZigZag2;
     break;
    case 9:
     order=ZigZag3;
     break;
    case 16:
     order=ZigZag4;
     break;
    case 25:
     order=ZigZag5;
     break;
    case 36:
     order=ZigZag6;
     break;
    case 49:
     order=ZigZag7;
     break;
    default:
     order=ZigZag8;
     break;
   }
   for(int i=0;i<count;i++) {
    int value;
    if (precision==0) {
     value=inputStream.ReadUInt8();
    } else {
     value=inputStream.ReadUInt16();
    }
    table[order[i]]= (short)value;
   }

   length-= count;
   if (precision!=0) {
    length-= count;
   }
  }
  // Table lengths must consume the segment exactly; overrunning leaves a negative length and fails
  // here.
  if (length!=0) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerDQT","bad DQT marker length");
  }
 }

 /// <summary>
 /// The length field must be 4: two bytes of itself plus the two-byte interval. An interval of 0
 /// disables restart handling.
 /// </summary>
 private void ReadDri() {
  if (inputStream.ReadUInt16()!=4) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerDRI","bad DRI marker length");
  }
  restartInterval=inputStream.ReadUInt16();
 }

 /// <summary>
 /// Accepts only one fixed parameter set tying components 1, 0 and 2 by identifier. The
 /// short-circuit stops reading at the first mismatch and reports it as unsupported. Acceptance
 /// only sets hasColorTransform, which rules out the buffered converter.
 /// </summary>
 private void ReadLse() {
  if (!hasFrameHeader) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerLSE","no SOF marker before LSE marker");
  }
  if (inputStream.ReadUInt16()!=24) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerLSE","bad LSE marker length");
  }
  if (inputStream.ReadUInt8()!=13) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerLSE","bad LSE marker type");
  }
  bool unsupported=componentCount<3||inputStream.ReadUInt16()!=255||
   inputStream.ReadUInt8()!=3||inputStream.ReadUInt8()!=components[1].QuantTableId||
   inputStream.ReadUInt8()!=components[0].QuantTableId||inputStream.ReadUInt8()!=components[2].QuantTableId||
   inputStream.ReadUInt8()!=128||inputStream.ReadUInt16()!=0||
   inputStream.ReadUInt16()!=0||inputStream.ReadUInt8()!=0||
   inputStream.ReadUInt16()!=1||inputStream.ReadUInt16()!=0||
   inputStream.ReadUInt8()!=0||inputStream.ReadUInt16()!=1||
   inputStream.ReadUInt16()!=0;
  if (unsupported) {
   throw CreateJpegWarningInstance("Image_File_Reader_Jpeg.ReadMarkerLSE","color conversion");
  }
  hasColorTransform=true;
 }

 /// <summary>
 /// Handles header segments until EOI, which returns 1, or an SOS header, which returns 2. The
 /// first two bytes must be the SOI pair, read raw; later markers come from NextMarker or from a
 /// marker already pending.
 /// </summary>
 private int ReadMarkers() {
  while(true) {
   if (unreadMarker==0) {
    if (hasStartOfImage) {
     NextMarker();
    } else {
     int first=inputStream.ReadUInt8();
     int second=inputStream.ReadUInt8();
     if (first!=255||second!=216) {
      throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkers","missing SOI marker");
     }
     unreadMarker=second;
    }
   }
   switch(unreadMarker) {
    case 192:
     ReadSof(true,false);
     break;
    case 193:
     ReadSof(false,false);
     break;
    case 194:
     ReadSof(false,true);
     break;
    case 196:
     ReadDht();
     break;
    case 219:
     ReadDqt();
     break;
    case 221:
     ReadDri();
     break;
    // Segments this reader does not interpret are skipped using their length field.
    case 204:
    case 220:
    case 224:
    case 225:
    case 226:
    case 227:
    case 228:
    case 229:
    case 230:
    case 231:
    case 232:
    case 233:
    case 234:
    case 235:
    case 236:
    case 237:
    case 239:
    case 254:
     int length=inputStream.ReadUInt16();
     length-=2;
     if (length>0) {
      inputStream.Skip( length);
     }
     break;
    case 216:
     ReadSoi();
     break;
    case 217:
     unreadMarker=0;
     return 1;
    case 218:
     ReadSos();
     unreadMarker=0;
     return 2;
    case 238:
     ReadAdobeMarker();
     break;
    case 248:
     ReadLse();
     break;
    // Markers without a length field are ignored here.
    case 1:
    case 208:
    case 209:
    case 210:
    case 211:
    case 212:
    case 213:
    case 214:
    case 215:
     break;
    default:
     throw CreateJpegWarningInstance("Image_File_Reader_Jpeg.ReadMarkers",TextBuilder.CreateParser("unsupported marker (#)").njh((long)unreadMarker,NumberStyle.Hex));
   }
   unreadMarker=0;
  }
 }

 /// <summary>
 /// Only one frame header is allowed. Precision must be 8 bits, each dimension at most 65500,
 /// components 1 to 10, and the length exactly 8 + 3 bytes per component.
 /// </summary>
 private void ReadSof(bool baseline,bool progressive) {
  if (hasFrameHeader) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOF","duplicate SOF marker");
  }
  isBaseline=baseline;
  isProgressive=progressive;
  int length=inputStream.ReadUInt16();
  if (inputStream.ReadUInt8()!=8) {
   throw CreateJpegWarningInstance("Image_File_Reader_Jpeg.ReadMarkerSOF","non 8-bit data precision");
  }
  imageHeight=inputStream.ReadUInt16();
  imageWidth=inputStream.ReadUInt16();
  if (imageHeight>65500||imageWidth>65500) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOF",
    TextBuilder.CreateEncoder("bad image dimensions (# x #)").Append((long)imageHeight,NumberStyle.None).njh((long)imageWidth,NumberStyle.None));
  }
  componentCount=inputStream.ReadUInt8();
  if (componentCount>10) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOF",
    TextBuilder.CreateParser("bad component count (#)").njh((long)componentCount,NumberStyle.None));
  }
  if (imageHeight<=0||imageWidth<=0||componentCount<=0) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOF","missing image data");
  }
  if (length-8!=componentCount*3) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOF","bad SOF marker length");
  }
  if (components==null) {
   var array=new ComponentInfo[componentCount];
   for (int i=0;i<array.Length;i++) {
    array[i]=new ComponentInfo();
   }
   components=array;
  }
  // An identifier that repeats an earlier one is replaced by one more than the largest earlier
  // identifier: identifiers 1, 1 become 1, 2. On both paths slot ends equal to i.
  for (int i=0;i<componentCount;i++) {
   int id=inputStream.ReadUInt8();
   int slot=0;
   int checkedCount=0;
   while (checkedCount<i) {
    if (id==components[slot].QuantTableId) {
     slot=0;
     id=components[slot].QuantTableId;
     slot++;
     for (checkedCount=1;checkedCount<i;checkedCount++) {
      if (components[slot].QuantTableId>id) {
       id=components[slot].QuantTableId;
      }
      slot++;
     }
     id++;
     break;
    }
    checkedCount++;
    slot++;
   }
   // QuantTableId keeps the component identifier, DcTableId the frame index, the sampling byte
   // splits into two nibbles, and EndOfBlock keeps the quantization-table selector.
   ComponentInfo component=components[slot];
   component.QuantTableId=id;
   component.DcTableId=i;
   int sampling=inputStream.ReadUInt8();
   component.HorizontalSampling=(sampling>>4&15);
   component.VerticalSampling=(sampling&15);
   component.EndOfBlock=inputStream.ReadUInt8();
  }
  hasFrameHeader = true;
 }

 /// <summary>
 /// Resets per-image settings; a second SOI is rejected.
 /// </summary>
 private void ReadSoi() {
  if (hasStartOfImage) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOI","duplicate SOI marker");
  }
  colorSpace=0;
  adobeTransform=0;
  restartInterval=0;
  hasColorTransform=false;
  hasAdobeMarker=false;
  hasStartOfImage=true;
 }

 /// <summary>
 /// The length must be 6 + 2 bytes per component, with at most 4 components; progressive scans must
 /// name at least one.
 /// </summary>
 private void ReadSos() {
  if (!hasFrameHeader) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOS","no SOF marker before SOS marker");
  }
  int length=inputStream.ReadUInt16();
  int count=inputStream.ReadUInt8();
 
  if (length != (count * 2 + 6) ||count > 4||( count == 0&&isProgressive)) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOS","bad SOS marker length");
  }
  scanComponentCount=count;
  // Repeated identifiers are rewritten as in ReadSof before being looked up among the frame's
  // components.
  for(int i = 0; i < count; i++) {
   int id=inputStream.ReadUInt8();
   for (int j=0;j<i;j++) {
    ComponentInfo component=components[scanComponents[j]];
    if (id==component.QuantTableId) {
     component = components[scanComponents[0]];
     id=component.QuantTableId;
     for(j=1;j<i;j++) {
      component = components[scanComponents[j]];
      if (component.QuantTableId>id) {
       id=component.QuantTableId;
      }
     }
     id++;
     break;
    }
   }

   int index=-1;
   for(int c=0;c<componentCount;c++) {
    if (id==components[c].QuantTableId) {
     index=c;
     break;
    }
   }
   if (index<0) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarkerSOS",
     TextBuilder.CreateParser("bad component ID (#)").njh((long)id,NumberStyle.None));
   }
   scanComponents[i]=index;
   id=inputStream.ReadUInt8();
   // The high nibble becomes the DC table selector in BlockIndex and the low nibble the AC
   // selector in DcPrediction, as StartInputPass uses them.
   components[index].BlockIndex=(id>>4&15);
   components[index].DcPrediction=(id&15);
  }

  spectralStart=inputStream.ReadUInt8();
  spectralEnd=inputStream.ReadUInt8();
  int approximation=inputStream.ReadUInt8();
  successiveHigh=approximation>>4&15;
  successiveLow=(approximation&15);
  nextRestartNumber=0;
  if (count!=0) {
   inputScanNumber++;
  }
 }

 /// <summary>
 /// Reads tables while more than the 17-byte header remains; bit 16 of the index byte selects AC.
 /// Each table replaces any earlier one in the same slot, and the leftover length must be 0.
 /// </summary>
 private void ReadDht() {
  int length=inputStream.ReadUInt16();
  length-=2;
  int[] bits=new int[17];
  int[] values=new int[256];
  while(length>16) {
   int index=inputStream.ReadUInt8();
   bits[0]=0;
   int count=0;
   for(int i=1;i<=16;i++) {
    bits[i]=inputStream.ReadUInt8();
    count+=bits[i];
   }
   length-= 17;
   if (count > 256 ||count > length) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarketDHT","bad Huffman table");
   }
   for(int i=0;i<count;i++) {
    values[i]=inputStream.ReadUInt8();
   }

   length-=count;
   bool isAc=(index&16)!=0;
   if (isAc) {
    index-= 16;
   }
   if (index<0|| index>=4) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarketDHT","bad DHT index");
   }
   int[] targetBits;
   int[] targetValues;
   if (isAc) {
    if (acHuffmanBits[index]==null) {
     acHuffmanBits[index]= new int[17];
    }
    targetBits=acHuffmanBits[index];
    if (acHuffmanValues[index]==null) {
     acHuffmanValues[index] = new int[256];
    }
    targetValues = acHuffmanValues[index];
   } else {
    if (dcHuffmanBits[index]==null) {
     dcHuffmanBits[index]= new int[17];
    }
    targetBits=dcHuffmanBits[index];
    if (dcHuffmanValues[index]==null) {
     dcHuffmanValues[index] = new int[256];
    }
    targetValues = dcHuffmanValues[index];
   }
   ArrayUtil.Copy(bits,0,targetBits,0,targetBits.Length);
   ArrayUtil.Copy(values,0,targetValues,0,targetValues.Length);
  }

  if (length!=0) {
   throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.ReadMarketDHT","bad DHT marker length");
  }
 }

 /// <summary>
 /// Drops buffered bits and expects restart marker number nextRestartNumber. Any other marker
 /// triggers resynchronization: non-markers and the two previous numbers make it scan forward,
 /// other markers and the two following numbers are left pending, and the remaining three numbers
 /// are discarded. Expecting 3, a 5 is kept for later while a 1 is skipped.
 /// </summary>
 private void ProcessRestart() {
  savedBitCount=0;
  if (unreadMarker ==0) {
   NextMarker();
  }
 
  if (unreadMarker==208+nextRestartNumber) {
   unreadMarker=0 ;
  } else {
   bool searching=true;
   while (searching) {
    int action;
    if (unreadMarker < 192) {
     action = 2;
    } else if (unreadMarker < 208 || unreadMarker > 215) {
     action = 3;
    } else if (unreadMarker == 208 + (nextRestartNumber + 1 & 7) || unreadMarker == 208 + (nextRestartNumber + 2 & 7)) {
     action = 3;
    } else if (unreadMarker == 208 + (nextRestartNumber - 1 & 7) || unreadMarker == 208 + (nextRestartNumber - 2 & 7)) {
     action = 2;
    } else {
     action = 1;
    }
    switch(action) {
     case 1:
      unreadMarker = 0;
      searching = false;
      break;
     case 2:
      NextMarker();
      break;
     default:
      searching = false;
      break;
    }
   }
  }
  // Predictors, the end-of-band run and the restart counter reset; data is usable again only when
  // no marker is left pending.
  nextRestartNumber = nextRestartNumber + 1 & 7;
  for (int i=0; i < scanComponentCount;i++) {
   lastDcValues[i]=0;
  }
  eobRun=0;
  restartsToGo=restartInterval;
  if (unreadMarker == 0) {
   dataExhausted=false;
  }
 }

 /// <summary>
 /// An interleaved scan advances one block row per MCU row. A single-component scan covers
 /// VerticalSampling block rows, except the last MCU row, which covers the remainder stored by
 /// StartInputPass.
 /// </summary>
 private void UpdateMcuRowBlocks() {
  if (scanComponentCount > 1) {
   blockRowsPerMcuRow=1 ;
   return;
  }
  ComponentInfo component=components[scanComponents[ 0 ]];
  if (inputMcuRow < totalMcuRows - 1) {
   blockRowsPerMcuRow=component.VerticalSampling;
  } else {
   blockRowsPerMcuRow=component.PaddedBlocksPerLine;
  }
 }

 /// <summary>
 /// Returns 0 after decoding one MCU row of an active scan, 1 at EOI, and 2 when a new scan has
 /// started. During a scan, mcuBlocks is pointed at the grid blocks of the current MCU, so decoding
 /// writes the coefficients in place.
 /// </summary>
 private int ConsumeInput() {
  if (scanInProgress) {
   short[][][][] rows=new short[4][][][];
   for (int c=0;c<scanComponentCount;c++) {
    ComponentInfo component=components[scanComponents[c]];
    // The grid is selected by DcTableId, which holds the frame index of the component.
    rows[c]=coefficientGrids[component.DcTableId].SliceRows(inputMcuRow*component.VerticalSampling,component.VerticalSampling);
   }
   for (int y=0;y<blockRowsPerMcuRow;y++) {
    for (int x=0;x<mcusPerRow;x++) {
     int blockIndex=0;
     for (int c=0;c<scanComponentCount;c++) {
      ComponentInfo component=components[scanComponents[c]];
      int start=x*component.BitCount;
      for (int row=0;row<component.PaddedBlocksPerColumn;row++) {
       for (int col=0;col<component.BitCount;col++) {
        mcuBlocks[blockIndex]=rows[c][row+y][start+col];
        blockIndex++;
       }
      }
     }
     DecodeMcu(mcuBlocks);
    }
   }
   inputMcuRow++;
   if (inputMcuRow<totalMcuRows) {
    UpdateMcuRowBlocks();
   } else {
    savedBitCount = 0;
    scanInProgress=false;
   }
   return 0;
  }
  if (reachedEndOfImage) {
   return 1;
  }
  while (true) {
   int result = ReadMarkers();
   if (result == 1) {
    reachedEndOfImage = true;
    // EOI before any scan fails only when a frame header was seen; otherwise the caller sees 1.
    if (inputState != 0) {
     if (hasFrameHeader) {
      throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputConsume",
       "no SOS marker before EOI marker");
     }
    } else if (outputScanNumber > inputScanNumber) {
     outputScanNumber = inputScanNumber;
    }
    return result;
   }
   if (result != 2) {
    return result;
   }
   // The first SOS fixes the geometry: sampling factors must be 1 to 4, and their maxima set the
   // MCU shape.
   if (inputState != 0) {
    if (inputState == 1) {
     maxHSampling = 1;
     maxVSampling = 1;
     for(int i = 0; i < componentCount; i++) {
      if (components[i].HorizontalSampling <= 0 || components[i].HorizontalSampling > 4
        || components[i].VerticalSampling <= 0 || components[i].VerticalSampling > 4) {
       throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputConsume",
        TextBuilder.CreateFormatter("bad sampling factors (# x #) for component #")
        .AppendValue((long)i,NumberStyle.None).Append((long)components[i].HorizontalSampling,NumberStyle.None)
        .njh((long)components[i].VerticalSampling,NumberStyle.None));
      }
      maxHSampling = MathUtil.Max ( maxHSampling , components [ i ] .HorizontalSampling ) ;
      maxVSampling = MathUtil.Max ( maxVSampling , components [ i ] .VerticalSampling ) ;
     }
     // Baseline and progressive frames use 8x8 blocks. Otherwise the first scan's spectral end n*n
     // - 1 selects an n x n block: 15 gives 4x4 with ZigZag4. Ends above 63 keep the 8x8 order and
     // limit.
     if (isBaseline || (isProgressive && scanComponentCount != 0)) {
      scaledBlockSize = 8;
      naturalOrder = ZigZag8;
      spectralLimit = 63;
     } else {
      switch(spectralEnd) {
       case 0:
        scaledBlockSize = 1;
        naturalOrder = ZigZag8;
        spectralLimit = spectralEnd;
        break;
       case 3:
        scaledBlockSize = 2;
        naturalOrder = ZigZag2;
        spectralLimit = spectralEnd;
        break;
       case 8:
        scaledBlockSize = 3;
        naturalOrder = ZigZag3;
        spectralLimit = spectralEnd;
        break;
       case 15:
        scaledBlockSize = 4;
        naturalOrder = ZigZag4;
        spectralLimit = spectralEnd;
        break;
       case 24:
        scaledBlockSize = 5;
        naturalOrder = ZigZag5;
        spectralLimit = spectralEnd;
        break;
       case 35:
        scaledBlockSize = 6;
        naturalOrder = ZigZag6;
        spectralLimit = spectralEnd;
        break;
       case 48:
        scaledBlockSize = 7;
        naturalOrder = ZigZag7;
        spectralLimit = spectralEnd;
        break;
       case 63:
        scaledBlockSize = 8;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 80:
        scaledBlockSize = 9;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 99:
        scaledBlockSize = 10;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 120:
        scaledBlockSize = 11;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 143:
        scaledBlockSize = 12;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 168:
        scaledBlockSize = 13;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 195:
        scaledBlockSize = 14;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 224:
        scaledBlockSize = 15;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       case 255:
        scaledBlockSize = 16;
        naturalOrder = ZigZag8;
        spectralLimit = 63;
        break;
       default:
        throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputConsume",
         TextBuilder.CreateParser("bad progression (#)").njh((long)spectralEnd,NumberStyle.None));
      }
     }
     mcuWidth = scaledBlockSize;
     mcuHeight = scaledBlockSize;
     // RunLength and BlocksPerLine count blocks across and down; Coefficient and BlocksPerColumn
     // count samples. Width 100, sampling 1 of max 2, 8x8 blocks: ceil(100 / 16) = 7 blocks,
     // ceil(100 / 2) = 50 samples. QuantTable is cleared so StartInputPass copies it.
     for(int i = 0; i < componentCount; i++) {
      ComponentInfo component = components [ i ];
      component.MaxHorizontalSampling = scaledBlockSize;
      component.MaxVerticalSampling = scaledBlockSize;
      component.RunLength = (int)DivideRoundUp((long)(imageWidth * component.HorizontalSampling), (long)(maxHSampling * scaledBlockSize));
      component.BlocksPerLine = (int)DivideRoundUp((long)(imageHeight * component.VerticalSampling), (long)(maxVSampling * scaledBlockSize));
      component.Coefficient = (int)DivideRoundUp((long)(imageWidth * component.HorizontalSampling), (long)maxHSampling);
      component.BlocksPerColumn = (int)DivideRoundUp((long)(imageHeight * component.VerticalSampling), (long)maxVSampling);
      component.IsSampled = true;
      component.QuantTable = null;
     }
     totalMcuRows=(int)DivideRoundUp((long)imageHeight, (long)(maxVSampling * scaledBlockSize));
     // The image needs whole-image grids when the first scan omits a component or the frame is
     // progressive.
     hasMultipleScans = (scanComponentCount < componentCount || isProgressive);
    }
    if (scanComponentCount == 0) {
     inputState = 2;
     continue;
    }
    inputState = 0;
    return result;
   }
   // A second scan is accepted only when the image was set up for multiple scans.
   if (!hasMultipleScans) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputConsume", "expected EOI marker");
   }
   if (scanComponentCount != 0) {
    StartInputPass();
    return result;
   }
  }
 }

 /// <summary>
 /// Sets up MCU layout, quantization tables, Huffman tables and the decode mode for the scan just
 /// read. BitCount and PaddedBlocksPerColumn are blocks across and down per MCU, ComponentId their
 /// product, AcTableId the output width per MCU, BitBuffer the blocks across in the last MCU
 /// column, and PaddedBlocksPerLine the block rows in the last MCU row.
 /// </summary>
 private void StartInputPass() {
  if (scanComponentCount==1) {
   ComponentInfo component = components[scanComponents[ 0 ]];
   mcusPerRow = component.RunLength;
   component.BitCount = 1;
   component.PaddedBlocksPerColumn = 1;
   component.ComponentId = 1;
   component.AcTableId = component.MaxHorizontalSampling;
   component.BitBuffer = 1;
   // Blocks in the last MCU row: 5 block rows with sampling 2 leave 1, while an exact multiple
   // keeps the full factor.
   int lastRowHeight = component.BlocksPerLine % component.VerticalSampling;
   if (lastRowHeight==0) {
    lastRowHeight = component.VerticalSampling;
   }
   component.PaddedBlocksPerLine=lastRowHeight;
   components[scanComponents[ 0 ]]=component;
   blocksInMcu=1;
   mcuMembership[ 0 ]=0;
  } else {
   if (scanComponentCount <=0 || scanComponentCount > 4) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputStart","bad component count");
   }
   mcusPerRow=(int)DivideRoundUp( (long)imageWidth, (long)(maxHSampling * scaledBlockSize));
   blocksInMcu=0;
   for(int i = 0; i < scanComponentCount; i++) {
    ComponentInfo component = components[scanComponents[i]];
    component.BitCount = component.HorizontalSampling;
    component.PaddedBlocksPerColumn = component.VerticalSampling;
    component.ComponentId = component.BitCount * component.PaddedBlocksPerColumn;
    component.AcTableId = component.BitCount * component.MaxHorizontalSampling;
    int remainder = component.RunLength % component.BitCount;
    if (remainder==0) {
     remainder=component.BitCount;
    }
    component.BitBuffer=remainder;
    remainder = component.BlocksPerLine % component.PaddedBlocksPerColumn;
    if (remainder == 0) {
     remainder = component.PaddedBlocksPerColumn;
    }
    component.PaddedBlocksPerLine = remainder;
    // An interleaved MCU may hold at most 10 blocks: one 2x2 component and two 1x1 ones give 6,
    // with membership 0, 0, 0, 0, 1, 2.
    int blockCount = component.ComponentId;
    if (blocksInMcu + blockCount > 10) {
     throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputStart","bad MCU size");
    }
    components[scanComponents[i]]=component;
    while(blockCount-- > 0) {
     mcuMembership[blocksInMcu++] = i;
    }
   }
  }
  // Each component's quantization table is copied on its first scan, so later DQT segments do not
  // change it.
  for(int i = 0; i < scanComponentCount; i++) {
   ComponentInfo component =  components[scanComponents[i]];
   if (component.QuantTable==null) {
    int tableIndex = component.EndOfBlock;
    if (tableIndex < 0 || tableIndex >= 4 || quantTables[tableIndex]==null) {
	 throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputStart",
     "missing quantization table");
	}
    short[] table = new short[64];
    ArrayUtil.Copy(quantTables[tableIndex], 0, table, 0, table.Length);
    component.QuantTable = table;
    components[scanComponents[i]] = component;
   }
  }

  if (isProgressive) {
   bool badProgression = false;
   // DC scans must have a spectral end of 0; AC scans need a band within the limit and a single
   // component. Refinement needs high = low + 1, and low may be at most 13.
   if (spectralStart == 0) {
    if (spectralEnd!=0) {
     badProgression = true;
    }
   } else if (spectralEnd < spectralStart || spectralEnd > spectralLimit || scanComponentCount != 1) {
    badProgression = true;
   }
   if (successiveHigh != 0 && (successiveHigh - 1 != successiveLow) || successiveLow > 13) {
    badProgression=true;
   }
   if (badProgression) {
    throw CreateJpegErrorInstance("Image_File_Reader_Jpeg.InputStart",
     "bad Huffman progression");
   }
   for(int i = 0; i < scanComponentCount; i++) {
    int componentIndex = components[scanComponents[i]].DcTableId;
    for(int k = spectralStart; k <= spectralEnd; k++) {
     coefficientBits[componentIndex][k] = successiveLow;
    }
   }
   // First passes use modes 2 (DC) and 1 (AC); refinements use 5 (DC) and 4 (AC).
   if (successiveHigh == 0) {
    decodeMode = ((spectralStart == 0)? 2 : 1);
   } else {
    decodeMode = ((spectralStart == 0)? 5 : 4);
   }
   for(int i = 0; i < scanComponentCount; i++) {
    ComponentInfo component = components[scanComponents[i]];
    // DC refinement reads raw bits, so only DC first passes and AC scans build tables.
    if (spectralStart == 0) {
     if (successiveHigh == 0) {
      int table = component.BlockIndex;
      progressiveTables[table] = BuildHuffmanTable(true, table, progressiveTables[table]);
     }
    } else {
     int table = component.DcPrediction;
     progressiveTables[table]=BuildHuffmanTable(false,table,progressiveTables[table]);
     currentAcTable=progressiveTables[table];
    }
    lastDcValues[i]=0;
   }
   eobRun=0;
   savedBitCount = 0;
   savedBitBuffer = 0;
   dataExhausted = false;
   restartsToGo = restartInterval;
  } else {
   // Mode 6 handles reduced block sizes and mode 3 full 8x8 blocks; an AC table is built only if
   // the block has AC coefficients.
   if (spectralLimit != 63) {
    decodeMode=6;
   } else {
    decodeMode=3;
   }
   HuffmanTables[] acTables=new HuffmanTables[4];
   HuffmanTables[] dcTables=new HuffmanTables[4];
   for(int i = 0; i < scanComponentCount; i++) {
    ComponentInfo component = components[scanComponents[i]];
    int table = component.BlockIndex;
    dcTables[table]=BuildHuffmanTable(true,table,dcTables[table]);
    if (spectralLimit != 0) {
     table = component.DcPrediction;
     acTables[table]=BuildHuffmanTable(false,table,acTables[table]);
    }
    lastDcValues[i]= 0;
   }

   for(int n = 0; n < blocksInMcu; n++) {
    ComponentInfo component = components[scanComponents[mcuMembership[n]]];
    blockDcTables[n] = dcTables[component.BlockIndex];
    blockAcTables[n] = acTables[component.DcPrediction];
    // The limit is one more than the zigzag rank of the bottom-right kept coefficient, where width
    // and height are the output block size clamped to the block edge. An 8x8 block with a 4x4
    // output keeps 1 + CoefficientRank8[27] = 25 coefficients; 8x8 output keeps all 64.
    if (component.IsSampled) {
     int width = component.MaxHorizontalSampling;
     int height = component.MaxVerticalSampling;
     switch (spectralLimit) {
      case 0:
       blockCoefficientLimits[n] = 1;
       break;
      case 3:
       if (height <= 0 || height > 2) {
        height=2;
       }
       if (width <= 0 || width > 2) {
        width=2;
       }
       blockCoefficientLimits[n]=1+CoefficientRank2[(height-1)*2+width-1];
       break;
      case 8:
       if (height <= 0 || height > 3) {
        height=3;
       }
       if (width<=0||width>3) {
        width=3;
       }
       blockCoefficientLimits[n]= 1+CoefficientRank3[(height-1)*3+width-1];
       break;
      case 15:
       if (height<=0||height>4) {
        height=4;
       }
       if (width<=0||width>4) {
        width=4;
       }
       blockCoefficientLimits[n]= 1+CoefficientRank4[(height-1)*4+width-1];
       break;
      case 24:
       if (height <= 0 || height > 5) {
        height=5;
       }
       if (width <= 0 || width > 5) {
        width=5;
       }
       blockCoefficientLimits[n]= 1+CoefficientRank5[(height-1)*5+ width-1];
       break;
      case 35:
       if (height <= 0 || height > 6) {
        height=6;
       }
       if (width <= 0 || width > 6) {
        width=6;
       }
       blockCoefficientLimits[n]= 1+CoefficientRank6[(height-1)*6+ width-1];
       break;
      case 48:
       if (height <= 0 || height > 7) {
        height=7;
       }
       if (width <= 0 || width > 7) {
        width=7;
       }
       blockCoefficientLimits[n]= 1+CoefficientRank7[(height-1)*7+ width-1];
       break;
      default:
       if (height <= 0 || height > 8) {
        height=8;
       }
       if (width <= 0 || width > 8) {
        width=8;
       }
       blockCoefficientLimits[n]= 1+CoefficientRank8[(height-1)*8+ width-1];
       break;
     }

    } else {
     blockCoefficientLimits[n]=0;
    }
   }

   savedBitCount = 0;
   savedBitBuffer = 0;
   dataExhausted = false;
   restartsToGo = restartInterval;
  }
  // A new scan starts at MCU row 0 with its last-row block count set.
  inputMcuRow = 0;
  UpdateMcuRowBlocks ( ) ;
  scanInProgress = true;
 }

 /// <summary>
 /// Skips bytes until 0xFF, swallows fill bytes, and ignores 0xFF 0x00 pairs, leaving the next real
 /// marker pending.
 /// </summary>
 private void NextMarker() {
  int marker;
  do {
   marker=inputStream.ReadUInt8();
   while(marker!=255) {
    marker=inputStream.ReadUInt8();
   }
   do {
    marker=inputStream.ReadUInt8();
   } while(marker==255);
  } while(marker==0);
  unreadMarker=marker;
 }

 /// <summary>
 /// Dispatches one MCU to the decoder chosen by StartInputPass; an unknown mode is reported and the
 /// MCU left untouched.
 /// </summary>
 private void DecodeMcu([ ArrayParam ] short[][] blocks) {
  switch(decodeMode) {
    case 1:
	  DecodeAcFirst ( blocks );
	  return;
    case 2:
     DecodeDcFirst ( blocks );
     return;
    case 3:
     DecodeSequential(blocks);
     return;
    case 4:
     DecodeAcRefine(blocks);
     return;
    case 5:
     DecodeDcRefine(blocks);
     return;
    case 6:
     DecodeSequentialReduced(blocks);
     return;
    default:
     TinmanException.ReportUnknownItem("Image_File_Reader_Jpeg_Huffman2.Decode","Decoder",decodeMode);
     return;
  }
 }

 /// <summary>
 /// Makes sure input has passed this MCU row in the output scan, then inverse-transforms every
 /// block of the row from the grids into the planes. The last MCU row holds only the remaining
 /// block rows.
 /// </summary>
 private void DecodeBufferedRow() {
  while (inputScanNumber<outputScanNumber||(inputScanNumber==outputScanNumber&&inputMcuRow<=outputMcuRow)) {
   ConsumeInput();
  }
  int lastRow = totalMcuRows - 1;
  for (int i = 0; i < componentCount; i++) {
   ComponentInfo component = components[i];
   if (component.IsSampled) {
    short[][][] rows = coefficientGrids[i].SliceRows(outputMcuRow*component.VerticalSampling, component.VerticalSampling);
    int rowCount;
    if (outputMcuRow<lastRow) {
     rowCount=component.VerticalSampling;
    } else {
     rowCount=component.BlocksPerLine%component.VerticalSampling;
     if (rowCount==0) {
      rowCount=component.VerticalSampling;
     }
    }
    int outputY = 0;
    for(int row = 0; row < rowCount; row++) {
	 int outputX = 0;
	 for(int col = 0; col < component.RunLength; col++) {
	  mcuWriter.DecodeBlock(component.DcTableId, rows[row][col],
	   componentPlanes[i], outputX, outputY);
	  outputX+=component.MaxHorizontalSampling;
	 }
	 outputY+=component.MaxVerticalSampling;
    }
   }
  }
  outputMcuRow++;
 }

 /// <summary>
 /// Planes are refilled once per MCU row; the converter consumes their rows, and after mcuHeight
 /// rows the next call decodes the next MCU row.
 /// </summary>
 private void ReadRow() {
  if (!planesFilled) {
   if (singlePass) {
    DecodeSinglePassRow();
   } else {
    DecodeBufferedRow();
   }
   planesFilled = true;
  }
  planeRow = colorConverter.ConvertRows(componentPlanes,planeRow,rowBuffer);
  if (planeRow>=mcuHeight) {
   planesFilled=false;
   planeRow=0;
  }
 }

 /// <summary>
 /// Entropy-decodes one MCU row and writes each block straight into its plane. The last MCU column
 /// writes only BitBuffer blocks across, and the last MCU row only block rows below
 /// PaddedBlocksPerLine. Blocks are zeroed first unless the scan carries DC alone, since decoders
 /// store only nonzero coefficients.
 /// </summary>
 private void DecodeSinglePassRow() {
  int lastColumn=mcusPerRow-1;
  int lastRow=totalMcuRows-1;
  for(int y=0;y<blockRowsPerMcuRow; y++) {
   for(int x = 0; x <= lastColumn; x++) {
    if (spectralLimit != 0) {
     for(int n=0;n<blocksInMcu;n++) {
      ArrayUtil.Fill(mcuBlocks[n], 0, mcuBlocks[n].Length);
     }
    }
    DecodeMcu(mcuBlocks);
    int blockIndex = 0;
    for(int c = 0; c < scanComponentCount; c++) {
	 ComponentInfo component = components[scanComponents[c]];
	 // Unsampled components still occupy their blocks in the MCU, so the index skips past them.
	 if (!component.IsSampled) {
	  blockIndex+=component.ComponentId;
	 } else {
	  int blockCount = (x < lastColumn) ? component.BitCount : component.BitBuffer;
	  int outputY = y * component.MaxVerticalSampling;
	  int startX = x * component.AcTableId;
	  for(int row = 0; row < component.PaddedBlocksPerColumn; row++) {
	   if (inputMcuRow < lastRow || y + row < component.PaddedBlocksPerLine) {
	    int outputX = startX;
	    for(int col = 0; col < blockCount; col++) {
	     mcuWriter.DecodeBlock(component.DcTableId, mcuBlocks[blockIndex + col],
	     componentPlanes[component.DcTableId], outputX, outputY);
	     outputX+=component.MaxHorizontalSampling;
	    }
	   }
	   blockIndex+=component.BitCount;
	   outputY+=component.MaxVerticalSampling;
	  }
	 }
	}
   }
  }
  outputMcuRow++;
  inputMcuRow++;
  if (inputMcuRow < totalMcuRows) {
   UpdateMcuRowBlocks ( ) ;
  } else {
   savedBitCount = 0;
   scanInProgress = false;
  }
 }

 /// <summary>
 /// BitMask[n] is 2^n - 1 for n 0 to 15, used to take n bits and to sign-extend n-bit values.
 /// </summary>
 private static readonly int[] BitMask = new int[]{0, 1, 3, 7, 15, 31, 63, 127, 255, 511, 1023, 2047, 4095, 8191, 16383, 32767};
 /// <summary>
 /// Zigzag position to row-major index in an 8-wide block. The 16 trailing 63s absorb a run of up
 /// to 15 past the band end, so an overshooting index lands on the last coefficient.
 /// </summary>
 private static readonly int[] ZigZag8 = new int[]{0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 7, 14, 21, 28, 35, 42, 49, 56, 57, 50, 43, 36, 29, 22, 15, 23, 30, 37, 44, 51, 58, 59, 52, 45, 38, 31, 39, 46, 53, 60, 61, 54, 47, 55, 62, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63};
 /// <summary>
 /// Reduced orders list the n*n positions of an n x n corner in 8-wide indices, with the same
 /// 16-entry padding: ZigZag2 is 0, 1, 8, 9.
 /// </summary>
 private static readonly int[] ZigZag2 = new int[]{0, 1, 8, 9, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63};
 private static readonly int[] ZigZag3 = new int[]{0, 1, 8, 16, 9, 2, 10, 17, 18, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63};
 private static readonly int[] ZigZag4 = new int[]{0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 25, 18, 11, 19, 26, 27, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63};
 private static readonly int[] ZigZag5 = new int[]{0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 12, 19, 26, 33, 34, 27, 20, 28, 35, 36, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63};
 private static readonly int[] ZigZag6 = new int[]{0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 41, 34, 27, 20, 13, 21, 28, 35, 42, 43, 36, 29, 37, 44, 45, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63};
 private static readonly int[] ZigZag7 = new int[]{0, 1, 8, 16, 9, 2, 3, 10, 17, 24, 32, 25, 18, 11, 4, 5, 12, 19, 26, 33, 40, 48, 41, 34, 27, 20, 13, 6, 14, 21, 28, 35, 42, 49, 50, 43, 36, 29, 22, 30, 37, 44, 51, 52, 45, 38, 46, 53, 54, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63, 63};
 /// <summary>
 /// For an n x n block in row-major order, each entry gives that coefficient's zigzag rank;
 /// StartInputPass reads the rank of a bottom-right corner.
 /// </summary>
 private static readonly int[] CoefficientRank2 = new int[]{0, 1, 2, 3};
 private static readonly int[] CoefficientRank3 = new int[]{0, 1, 5, 2, 4, 6, 3, 7, 8};
 private static readonly int[] CoefficientRank4 = new int[]{0, 1, 5, 6, 2, 4, 7, 12, 3, 8, 11, 13, 9, 10, 14, 15};
 private static readonly int[] CoefficientRank5 = new int[]{0, 1, 5, 6, 14, 2, 4, 7, 13, 15, 3, 8, 12, 16, 21, 9, 11, 17, 20, 22, 10, 18, 19, 23, 24};
 private static readonly int[] CoefficientRank6 = new int[]{0, 1, 5, 6, 14, 15, 2, 4, 7, 13, 16, 25, 3, 8, 12, 17, 24, 26, 9, 11, 18, 23, 27, 32, 10, 19, 22, 28, 31, 33, 20, 21, 29, 30, 34, 35};
 private static readonly int[] CoefficientRank7 = new int[]{0, 1, 5, 6, 14, 15, 27, 2, 4, 7, 13, 16, 26, 28, 3, 8, 12, 17, 25, 29, 38, 9, 11, 18, 24, 30, 37, 39, 10, 19, 23, 31, 36, 40, 45, 20, 22, 32, 35, 41, 44, 46, 21, 33, 34, 42, 43, 47, 48};
 private static readonly int[] CoefficientRank8 = new int[]{0, 1, 5, 6, 14, 15, 27, 28, 2, 4, 7, 13, 16, 26, 29, 42, 3, 8, 12, 17, 25, 30, 41, 43, 9, 11, 18, 24, 31, 40, 44, 53, 10, 19, 23, 32, 39, 45, 52, 54, 20, 22, 33, 38, 46, 51, 55, 60, 21, 34, 37, 47, 50, 56, 59, 61, 35, 36, 48, 49, 57, 58, 62, 63};
}
