/// <summary>
/// RFC1321 MD5 アルゴリズムに準拠した MD5 のハッシュ値を取得するための実装です
/// </summary>
internal sealed class Md5Digest : BlockProcessorBase {

  /// <summary>
  /// Chaining words A to D: Copy loads them, Calc adds each block's result into them, and the
  /// digest methods write them out low byte first.
  /// </summary>
  private int usWA;
  private int usWB;
  private int usWC;
  private int usWD;
  /// <summary>
  /// Bytes fed since Copy, padding included; its low six bits give the position in the current
  /// 64-byte block.
  /// </summary>
  private int cnbytes;
  /// <summary>
  /// Little-endian words of the block being filled by Add and read by Calc.
  /// </summary>
  private readonly int[] usMT;

  /// <summary>
  /// MD5 ハッシュ値のバイト サイズを取得します
  /// </summary>
  public override int Length {
    // Sixteen bytes, one per byte of the four 32-bit chaining words.
    get { return 16; }
  }

  #region Public Method(MD5 の実装)

  /// <summary>
  /// MD5 ハッシュ値を初期化します
  /// </summary>
  public override IByteStream Copy() {
    // Loads the RFC 1321 initial words as signed ints (1732584193 is 0x67452301) and returns this
    // same instance. The constructor leaves them zero, so Copy must run before hashing.
    usWA = 1732584193;
    usWB = -271733879;
    usWC = -1732584194;
    usWD = 271733878;
    cnbytes = 0;
    return this;
  }

  /// <summary>
  /// MD5 ハッシュ値を取得します
  /// </summary>
  /// <param name="dest">MD5 ハッシュ値を格納する array オブジェクト</param>
  /// <param name="offset">ハッシュ値を格納し始める位置</param>
  /// <returns>MD5 ハッシュ値</returns>
  public override sbyte[] ToByteArray(sbyte[] dest = null, int offset = 0) {
    // A null dest gets a new 16-byte array; a given one needs offset + 16 elements or the indexing
    // throws.
    var value = dest;
    if (value == null)
      value = new sbyte[16];

    // Padding feeds bytes through Add and changes the state, so Copy must run again before the
    // next hash.
    Padding();

    // Words go out low byte first: an A of 0x67452301 gives 01 23 45 67.
    value[offset++] = (sbyte)(usWA);
    value[offset++] = (sbyte)(usWA >> 8);
    value[offset++] = (sbyte)(usWA >> 16);
    value[offset++] = (sbyte)(usWA >> 24);
    value[offset++] = (sbyte)(usWB);
    value[offset++] = (sbyte)(usWB >> 8);
    value[offset++] = (sbyte)(usWB >> 16);
    value[offset++] = (sbyte)(usWB >> 24);
    value[offset++] = (sbyte)(usWC);
    value[offset++] = (sbyte)(usWC >> 8);
    value[offset++] = (sbyte)(usWC >> 16);
    value[offset++] = (sbyte)(usWC >> 24);
    value[offset++] = (sbyte)(usWD);
    value[offset++] = (sbyte)(usWD >> 8);
    value[offset++] = (sbyte)(usWD >> 16);
    value[offset] = (sbyte)(usWD >> 24);

    return value;
  }

  /// <summary>
  /// MD5 ハッシュ値を取得します
  /// </summary>
  /// <param name="dest">MD5 ハッシュ値を格納するバッファ</param>
  public override ByteBuffer ProcessBlock(ByteBuffer dest = null) {
    // A buffer with under 16 bytes remaining is disposed and replaced, so callers must use the
    // returned buffer.
    var value = dest;
    if (value == null)
      value = ByteBuffer.Allocate(16);
    else if (value.Remaining < 16) {
      value.Dispose();
      value = ByteBuffer.Allocate(16);
    }

    Padding();

    // The start is kept so SetWindow gets the offset and length of the 16 bytes written.
    var pos = value.Position;
    value.PutByte((sbyte)(usWA));
    value.PutByte((sbyte)(usWA >> 8));
    value.PutByte((sbyte)(usWA >> 16));
    value.PutByte((sbyte)(usWA >> 24));
    value.PutByte((sbyte)(usWB));
    value.PutByte((sbyte)(usWB >> 8));
    value.PutByte((sbyte)(usWB >> 16));
    value.PutByte((sbyte)(usWB >> 24));
    value.PutByte((sbyte)(usWC));
    value.PutByte((sbyte)(usWC >> 8));
    value.PutByte((sbyte)(usWC >> 16));
    value.PutByte((sbyte)(usWC >> 24));
    value.PutByte((sbyte)(usWD));
    value.PutByte((sbyte)(usWD >> 8));
    value.PutByte((sbyte)(usWD >> 16));
    value.PutByte((sbyte)(usWD >> 24));
    value.SetWindow(pos, 16);

    return value;
  }

  /// <summary>
  /// 指定した array オブジェクトの全要素のハッシュ値を累積的に取得します。
  /// </summary>
  /// <param name="src">ハッシュ値を計算する array オブジェクトを指定します</param>
  /// <param name="start">ハッシュ計算を開始する要素の先頭を 0 を基準に指定します</param>
  /// <param name="cb">要素数。-1 を指定すると、最後まで取得します</param>
  public override IByteStream UpdateBytes(sbyte[] src, int start = 0, int cb = -1) {
    // A negative cb means the rest of the array: 10 elements from start 3 hash seven bytes.
    if (cb < 0)
      cb = src.Length - start;
    while (cb-- > 0)
      Add(src[start++]);
    return this;
  }

  /// <summary>
  /// 指定した ByteBuffer オブジェクトの全要素のハッシュ値を累積的に取得します。
  /// </summary>
  public override IByteStream UpdateWith(ByteBuffer db) {
    // The count is read once from Remaining, then that many bytes are read one at a time.
    long n = db.Remaining;
    while (n-- > 0L)
      Add(db.ReadByte());
    return this;
  }

  #endregion

  #region Private Method

  /// <summary>
  /// 構築子
  /// </summary>
  internal Md5Digest() {
    // Only the block buffer is made here; the chaining words stay zero until Copy sets them.
    usMT = new int[16];
  }

  private void Padding() {
    // Captured before padding, since every Add increments cnbytes.
    long n2C = cnbytes * 8L;
    // -128 is the byte 0x80, a single 1 bit ending the message.
    Add((sbyte)(-128));
    // cnbytes already counts 0x80 here; the zeros leave exactly eight bytes before a 64-byte
    // boundary. A 3-byte message: cnbytes 4, (4+8)&63 = 12, 64-12 = 52 zeros, 4+52+8 = 64. With 56
    // bytes, 63 zeros give 128.
    int resbytes = 64 - (cnbytes + 8 & 64 - 1) & 64 - 1;
    while (resbytes-- > 0)
      Add((sbyte)0);
    // The 64-bit bit length follows low byte first; its last byte fills the block and triggers
    // Calc.
    Add((sbyte)(n2C));
    Add((sbyte)(n2C >> 8));
    Add((sbyte)(n2C >> 16));
    Add((sbyte)(n2C >> 24));
    Add((sbyte)(n2C >> 32));
    Add((sbyte)(n2C >> 40));
    Add((sbyte)(n2C >> 48));
    Add((sbyte)(n2C >> 56));
  }

  private void Add(sbyte v) {
    // Post-increment yields the old count, so index is 0 to 63 in the current block.
    var index = cnbytes++ & 64 - 1;
    // Byte i goes into word i >> 2 at shift 8 * (i & 3); masking with 0xff drops sbyte sign
    // extension, and case 0 assigns so the prior block's word is overwritten.
    switch (index & 0x03) {
      case 0: usMT[index >> 2] = (v & 0xff); break;
      case 1: usMT[index >> 2] |= (v & 0xff) << 8; break;
      case 2: usMT[index >> 2] |= (v & 0xff) << 16; break;
      case 3: usMT[index >> 2] |= (v & 0xff) << 24; if (index == 64 - 1) Calc(); break;
    }
  }

  private void Calc() {
    // Runs four rounds of 16 steps on local copies, relying on unchecked int arithmetic wrapping
    // modulo 2^32.
    int A = usWA;
    int B = usWB;
    int C = usWC;
    int D = usWD;

    // Round one: D ^ (B & (C ^ D)) picks C where B is 1 and D elsewhere; words 0 to 15 in order.
    // Since >> on int copies the sign bit, each rotate masks it: for 7, (A >> 25) & 0x7F keeps the
    // seven wrapped bits.
    A += (D ^ (B & (C ^ D))) + usMT[0] - 680876936;
    A = B + (A << 7 | (A >> 25) & 0x7F); // 7
    D += (C ^ (A & (B ^ C))) + usMT[1] - 389564586;
    D = A + (D << 12 | (D >> 20) & 0xFFF); // 12
    C += (B ^ (D & (A ^ B))) + usMT[2] + 606105819;
    C = D + (C << 17 | (C >> 15) & 0x1FFFF); // 17
    B += (A ^ (C & (D ^ A))) + usMT[3] - 1044525330;
    B = C + (B << 22 | (B >> 10) & 0x3FFFFF); // 22
    A += (D ^ (B & (C ^ D))) + usMT[4] - 176418897;
    A = B + (A << 7 | (A >> 25) & 0x7F); // 7
    D += (C ^ (A & (B ^ C))) + usMT[5] + 1200080426;
    D = A + (D << 12 | (D >> 20) & 0xFFF); // 12
    C += (B ^ (D & (A ^ B))) + usMT[6] - 1473231341;
    C = D + (C << 17 | (C >> 15) & 0x1FFFF); // 17
    B += (A ^ (C & (D ^ A))) + usMT[7] - 45705983;
    B = C + (B << 22 | (B >> 10) & 0x3FFFFF); // 22
    A += (D ^ (B & (C ^ D))) + usMT[8] + 1770035416;
    A = B + (A << 7 | (A >> 25) & 0x7F); // 7
    D += (C ^ (A & (B ^ C))) + usMT[9] - 1958414417;
    D = A + (D << 12 | (D >> 20) & 0xFFF); // 12
    C += (B ^ (D & (A ^ B))) + usMT[10] - 42063;
    C = D + (C << 17 | (C >> 15) & 0x1FFFF); // 17
    B += (A ^ (C & (D ^ A))) + usMT[11] - 1990404162;
    B = C + (B << 22 | (B >> 10) & 0x3FFFFF); //22
    A += (D ^ (B & (C ^ D))) + usMT[12] + 1804603682;
    A = B + (A << 7 | (A >> 25) & 0x7F); // 7
    D += (C ^ (A & (B ^ C))) + usMT[13] - 40341101;
    D = A + (D << 12 | (D >> 20) & 0xFFF); // 12
    C += (B ^ (D & (A ^ B))) + usMT[14] - 1502002290;
    C = D + (C << 17 | (C >> 15) & 0x1FFFF); // 17
    B += (A ^ (C & (D ^ A))) + usMT[15] + 1236535329;
    B = C + (B << 22 | (B >> 10) & 0x3FFFFF); // 22
    // Round two: C ^ (D & (B ^ C)) picks B where D is 1, else C; words from 1 in steps of 5 modulo
    // 16: 1, 6, 11, 0.
    A += (C ^ (D & (B ^ C))) + usMT[1] - 165796510;
    A = B + (A << 5 | (A >> 27) & 0x1F); // 5
    D += (B ^ (C & (A ^ B))) + usMT[6] - 1069501632;
    D = A + (D << 9 | (D >> 23) & 0x1FF); // 9
    C += (A ^ (B & (D ^ A))) + usMT[11] + 643717713;
    C = D + (C << 14 | (C >> 18) & 0x3FFF);
    B += (D ^ (A & (C ^ D))) + usMT[0] - 373897302;
    B = C + (B << 20 | (B >> 12) & 0xFFFFF); // 20
    A += (C ^ (D & (B ^ C))) + usMT[5] - 701558691;
    A = B + (A << 5 | (A >> 27) & 0x1F); // 5
    D += (B ^ (C & (A ^ B))) + usMT[10] + 38016083;
    D = A + (D << 9 | (D >> 23) & 0x1FF); // 9
    C += (A ^ (B & (D ^ A))) + usMT[15] - 660478335;
    C = D + (C << 14 | (C >> 18) & 0x3FFF); // 14
    B += (D ^ (A & (C ^ D))) + usMT[4] - 405537848;
    B = C + (B << 20 | (B >> 12) & 0xFFFFF); // 20
    A += (C ^ (D & (B ^ C))) + usMT[9] + 568446438;
    A = B + (A << 5 | (A >> 27) & 0x1F); // 5
    D += (B ^ (C & (A ^ B))) + usMT[14] - 1019803690;
    D = A + (D << 9 | (D >> 23) & 0x1FF); // 9
    C += (A ^ (B & (D ^ A))) + usMT[3] - 187363961;
    C = D + (C << 14 | (C >> 18) & 0x3FFF); // 14
    B += (D ^ (A & (C ^ D))) + usMT[8] + 1163531501;
    B = C + (B << 20 | (B >> 12) & 0xFFFFF); // 20
    A += (C ^ (D & (B ^ C))) + usMT[13] - 1444681467;
    A = B + (A << 5 | (A >> 27) & 0x1F); // 5
    D += (B ^ (C & (A ^ B))) + usMT[2] - 51403784;
    D = A + (D << 9 | (D >> 23) & 0x1FF); // 9
    C += (A ^ (B & (D ^ A))) + usMT[7] + 1735328473;
    C = D + (C << 14 | (C >> 18) & 0x3FFF); // 14
    B += (D ^ (A & (C ^ D))) + usMT[12] - 1926607734;
    B = C + (B << 20 | (B >> 12) & 0xFFFFF); // 20
    // Round three XORs the other three words; words from 5 in steps of 3: 5, 8, 11, 14, 1.
    A += (B ^ C ^ D) + usMT[5] - 378558;
    A = B + (A << 4 | (A >> 28) & 0x0F); // 4
    D += (A ^ B ^ C) + usMT[8] - 2022574463;
    D = A + (D << 11 | (D >> 21) & 0x7FF); // 11
    C += (D ^ A ^ B) + usMT[11] + 1839030562;
    C = D + (C << 16 | (C >> 16) & 0xFFFF); // 16
    B += (C ^ D ^ A) + usMT[14] - 35309556;
    B = C + (B << 23 | (B >> 9) & 0x7FFFFF); // 23
    A += (B ^ C ^ D) + usMT[1] - 1530992060;
    A = B + (A << 4 | (A >> 28) & 0x0F); // 4
    D += (A ^ B ^ C) + usMT[4] + 1272893353;
    D = A + (D << 11 | (D >> 21) & 0x7FF); // 11
    C += (D ^ A ^ B) + usMT[7] - 155497632;
    C = D + (C << 16 | (C >> 16) & 0xFFFF); // 16
    B += (C ^ D ^ A) + usMT[10] - 1094730640;
    B = C + (B << 23 | (B >> 9) & 0x7FFFFF); // 23
    A += (B ^ C ^ D) + usMT[13] + 681279174;
    A = B + (A << 4 | (A >> 28) & 0x0F); // 4
    D += (A ^ B ^ C) + usMT[0] - 358537222;
    D = A + (D << 11 | (D >> 21) & 0x7FF); // 11
    C += (D ^ A ^ B) + usMT[3] - 722521979;
    C = D + (C << 16 | (C >> 16) & 0xFFFF); // 16
    B += (C ^ D ^ A) + usMT[6] + 76029189;
    B = C + (B << 23 | (B >> 9) & 0x7FFFFF); // 23
    A += (B ^ C ^ D) + usMT[9] - 640364487;
    A = B + (A << 4 | (A >> 28) & 0x0F); // 4
    D += (A ^ B ^ C) + usMT[12] - 421815835;
    D = A + (D << 11 | (D >> 21) & 0x7FF); // 11
    C += (D ^ A ^ B) + usMT[15] + 530742520;
    C = D + (C << 16 | (C >> 16) & 0xFFFF); // 16
    B += (C ^ D ^ A) + usMT[2] - 995338651;
    B = C + (B << 23 | (B >> 9) & 0x7FFFFF); // 23
    // Round four uses C ^ (B | ~D); words from 0 in steps of 7: 0, 7, 14, 5.
    A += (C ^ (B | ~D)) + usMT[0] - 198630844;
    A = B + (A << 6 | (A >> 26) & 0x3F); // 6
    D += (B ^ (A | ~C)) + usMT[7] + 1126891415;
    D = A + (D << 10 | (D >> 22) & 0x3FF); // 10
    C += (A ^ (D | ~B)) + usMT[14] - 1416354905;
    C = D + (C << 15 | (C >> 17) & 0x7FFF); // 15
    B += (D ^ (C | ~A)) + usMT[5] - 57434055;
    B = C + (B << 21 | (B >> 11) & 0x1FFFFF); // 21
    A += (C ^ (B | ~D)) + usMT[12] + 1700485571;
    A = B + (A << 6 | (A >> 26) & 0x3F); // 6
    D += (B ^ (A | ~C)) + usMT[3] - 1894986606;
    D = A + (D << 10 | (D >> 22) & 0x3FF); // 10
    C += (A ^ (D | ~B)) + usMT[10] - 1051523;
    C = D + (C << 15 | (C >> 17) & 0x7FFF); // 15
    B += (D ^ (C | ~A)) + usMT[1] - 2054922799;
    B = C + (B << 21 | (B >> 11) & 0x1FFFFF); // 21
    A += (C ^ (B | ~D)) + usMT[8] + 1873313359;
    A = B + (A << 6 | (A >> 26) & 0x3F); // 6
    D += (B ^ (A | ~C)) + usMT[15] - 30611744;
    D = A + (D << 10 | (D >> 22) & 0x3FF); // 10
    C += (A ^ (D | ~B)) + usMT[6] - 1560198380;
    C = D + (C << 15 | (C >> 17) & 0x7FFF); // 15
    B += (D ^ (C | ~A)) + usMT[13] + 1309151649;
    B = C + (B << 21 | (B >> 11) & 0x1FFFFF); // 21
    A += (C ^ (B | ~D)) + usMT[4] - 145523070;
    A = B + (A << 6 | (A >> 26) & 0x3F); // 6
    D += (B ^ (A | ~C)) + usMT[11] - 1120210379;
    D = A + (D << 10 | (D >> 22) & 0x3FF); // 10
    C += (A ^ (D | ~B)) + usMT[2] + 718787259;
    C = D + (C << 15 | (C >> 17) & 0x7FFF); // 15
    B += (D ^ (C | ~A)) + usMT[9] - 343485551;
    B = C + (B << 21 | (B >> 11) & 0x1FFFFF); // 21
    // Adding back makes each block build on all earlier ones.
    usWA += A;
    usWB += B;
    usWC += C;
    usWD += D;
  }

  #endregion
}
