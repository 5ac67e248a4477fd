/*
 * Raises a big-endian byte string to a fixed exponent modulo a stored modulus, using Montgomery
 * arithmetic on 32-bit limbs. Transform first converts up to 79 input bytes into int limbs. ModPow
 * then moves the value into Montgomery form by shifting it left one limb per modulus limb and
 * reducing it with Mod. Next it runs left-to-right square-and-multiply through MontgomeryMultiply
 * and multiplies by one to leave Montgomery form. ToBytes writes the result as 78 bytes. Every
 * limb array keeps its most significant limb at index 0, and every helper reads limbs as unsigned.
 */
using System.Runtime.CompilerServices;

sealed class MontgomeryContext {
    /// <summary>
    /// Modulus limbs, most significant first. The constructor keeps the caller's array itself
    /// rather than a copy, so later changes to that array show up here.
    /// </summary>
    readonly int[] modulus;
    /// <summary>
    /// Holds -modulus^-1 mod 2^32 from ComputeInverse, or -1 when the modulus is empty or even.
    /// MontgomeryMultiply uses it to choose each reduction digit.
    /// </summary>
    readonly long inverse;

    /// <summary>
    /// Reads the value from a starting at lIdx and writes the 78-byte result into b starting at
    /// index 0, so b needs room for 78 bytes.
    /// </summary>
    public void Transform([ArrayParam] sbyte[] a, [ArrayParam] sbyte[] b, int lIdx=0){
        ToBytes(ModPow(ToLimbs(a,lIdx), modulus, inverse), b);
    }

    internal MontgomeryContext(int[] op){
        modulus = op;
        inverse = ComputeInverse(op);
    }

    /// <summary>
    /// Copies n limbs from op[a..] to p[b..]. It copies forward when the destination starts at or
    /// before the source and backward otherwise, which keeps overlapping ranges within one array
    /// intact.
    /// </summary>
    static void Copy([ArrayParam] int[] op, int a, [ArrayParam] int[] p, int b, int n){
        if(b<=a){
            while(n-->0) p[b++]=op[a++];
        } else {
            b+=n;
            a+=n;
            while(n-->0) p[--b]=op[--a];
        }
    }


    /// <summary>
    /// Compares magnitudes after skipping each array's leading zero limbs, so arrays of different
    /// lengths that hold the same value compare equal. Returns -1, 0 or 1.
    /// </summary>
    static int Compare(int[] op1, int[] op2){
        int so1 = 0, so2 = 0;
        while(so1 != op1.Length && op1[so1] == 0) so1++;
        while(so2 != op2.Length && op2[so2] == 0) so2++;

        return Compare(op1, so1, op2, so2);

    }

    static int Compare(int[] op1, int so1, int[] op2, int so2){
        // A longer significant part wins outright, which orders by magnitude only when both start
        // indices point at nonzero limbs. Equal lengths fall through to an unsigned scan from the
        // top limb down.
        int i = op1.Length-op2.Length-so1+so2;
        if (i!=0)
            return i>0 ? 1 : -1;
        for (; so1<op1.Length; so1++,so2++) {
            uint f=unchecked((uint)op1[so1]), m=unchecked((uint)op2[so2]);
            if (f!=m)
                return f>m ? 1 : -1;
        }
        return 0;
    }

    /// <summary>
    /// Returns k with n0 * k ≡ -1 (mod 2^32), where n0 is the modulus's least significant limb. For
    /// n0 = 3 the result is 0x55555555, since 3 * 0x55555555 = 0xFFFFFFFF.
    /// </summary>
    static long ComputeInverse(int[] op){
        if (op.Length==0 || (op[op.Length-1]&1)==0)
            return -1;
        // For odd n0, ~n0 | 1 equals -n0 mod 2^32. The loop is the extended Euclidean algorithm on
        // 2^32 and that value, with h tracking the coefficient of -n0, so h ends as its inverse.
        long o=(~op[op.Length-1])&0xffffffffL|1, k, h=1, l=0;
            for (long kf=0x100000000L; kf>0; ) {
                long m=o/kf, c=h-l*m;
                h=l; l=c; c=o-kf*m; o=kf; kf=c;
            }
            k=h;
            // The coefficient can come out negative, and adding 2^32 brings it into the range
            // 0..2^32-1.
            if (k<0)
                k+=0x100000000L;
        return k;
    }

    /// <summary>
    /// Packs the 79 bytes from op[lIdx..] into big-endian limbs after dropping leading zero bytes.
    /// Significant bytes 01 02 03 04 05 give {0x01, 0x02030405}, and an all-zero input gives an
    /// empty array.
    /// </summary>
    static int[] ToLimbs([ArrayParam] sbyte[] op, int lIdx) {
        int newSize;
        int so=79;
        int temp;
        int bitsLeftInFirstLimb;
        while(so>0 && op[lIdx++]==0)
            so--;
        // The scan's post-increment steps one past the first nonzero byte, so this steps back onto
        // it.
        lIdx--;
        newSize =  (so+3)/4;
        // Counts bytes for the first limb: so % 4, or a full 4 when that is 0, so that every later
        // limb fills exactly.
        bitsLeftInFirstLimb = so%4;
        if(bitsLeftInFirstLimb==0)
            bitsLeftInFirstLimb = 4;
        int[] op_conv = new int[newSize];
        temp = 0;
        int si = 0;
        while(so-- > 0) {
            temp <<= 8; temp |= op[lIdx++]&0xff;
            if(--bitsLeftInFirstLimb<=0) {
               op_conv[si++] = temp;
               bitsLeftInFirstLimb = 4; temp = 0;
            }
        }
        if(si<op_conv.Length) {
           op_conv[si] = temp;
        }
        return op_conv;
    }

    /// <summary>
    /// Counts significant bits of x read as unsigned. A negative x has its top bit set and reports
    /// 32, and 0 reports 0.
    /// </summary>
    static int BitLength(int x){
        if(x < 0)
            return 32;
        int n = 0;
        while(x != 0){
            x >>= 1;
            n++;
        }
        return n;
    }

    /// <summary>
    /// Every limb after the first nonzero one adds 32 bits, so {0, 1, 0} from si 0 gives 1*32 + 1 =
    /// 33. An all-zero range gives 0.
    /// </summary>
    static int BitLength(int[] op, int si) {
        for (int so=si; so<op.Length; so++){
                if (op[so] != 0) {
                    return (op.Length - so - 1) * 32 + BitLength(op[so]);
                }
        }
        return 0;
    }

    /// <summary>
    /// Raises o to the fixed exponent modulo p; om must be ComputeInverse(p). Returns a new array
    /// of p.Length limbs.
    /// </summary>
    static int[] ModPow(int[] o, int[] p, long om){
        // Shifting by p.Length limbs multiplies by R = 2^(32*p.Length), and Mod then reduces to
        // o*R mod p, the Montgomery form every multiply below expects.
        int[] a = ShiftLeft(o, p.Length << 5);
        Mod(a, p);
        a = StripLeadingZeros(a);
        // Scratch accumulator of p.Length+1 limbs, overwritten by each MontgomeryMultiply call.
        int[] o2 = new int[p.Length+1];
        int[] s;
        int bs;
        // Left-pads to p.Length limbs, because MontgomeryMultiply indexes both operands by the
        // modulus length.
        if(a.Length<p.Length){
            int[] zeroPad = new int[p.Length];
            Copy(a, 0, zeroPad, zeroPad.Length - a.Length, a.Length);
            a = zeroPad;
        }
        s = new int[p.Length];

        bs = 65537;
        int lhbs=0;
        // Shifts the exponent left until its highest set bit reaches the sign bit, counting the
        // shifts in lhbs. From then on, sign tests on bs read the exponent bits from the top down.
        while(bs>0){
            bs <<= 1;
            lhbs += 1;
        }

        // Starting s at the base accounts for the exponent's leading 1 bit, and the shift that
        // follows discards that bit.
        Copy(a, 0, s, 0, a.Length);
            bs <<= 1; lhbs += 1;
            // Squares once per remaining bit and multiplies by the base when that bit, now in the
            // sign position, is 1. For this exponent that means 16 squarings and then one
            // multiply, leaving lhbs at 32.
            while(bs!=0){
                MontgomeryMultiply(o2, s, s, p, om);
                lhbs += 1;

                if(bs<0) {
                    MontgomeryMultiply(o2, s, a, p, om);
                }

                bs <<= 1;
            }


        // The loop above stops as soon as no set bits remain, so each trailing zero bit still owes
        // one squaring. lhbs reaches 32 once every bit below the top one has been squared for.
        while(lhbs < 32){
            MontgomeryMultiply(o2, s, s, p, om);
            lhbs+=1;
        }
        for (int si = 0; si < a.Length; si++) {
            a[si] = 0;
        }
        // Multiplying by plain 1 divides by R once more, which takes s out of Montgomery form into
        // the ordinary residue.
        a[a.Length - 1] = 1;
        MontgomeryMultiply(o2, s, a, p, om);
        return s;
    }

    /// <summary>
    /// Sets op to op * so * R^-1 mod mo, where R = 2^(32*k), using o as the accumulator. op is
    /// written only at the end, so op and so may be the same array, as they are when squaring.
    /// </summary>
    static void MontgomeryMultiply(int[] o, [ArrayParam] int[] op, [ArrayParam] int[] so, int[] mo, long di){
        int k = mo.Length;
        long l = so[k-1]&0xffffffffL;
        // Initialize the result array to zeros.
        for (int i = 0; i < k + 1; i++) {
            o[i] = 0;
        }

        // Main loop
        for (int i = k; i > 0; i--) {
            long bh = op[i-1]&0xffffffffL;



            // Because di is -mo^-1 mod 2^32, this dj makes the lowest limb of o + bh*so + dj*mo
            // zero mod 2^32, so that limb can be dropped.
            long dj = ((o[k] & 0xffffffffL)
                            + ((bh*l)&0xffffffffL))
                                * di;
            dj = dj & 0xffffffffL;




            // Add a[j] * m to temp, from least significant digit to
            // most significant digit of m.
            long c = bh*l ;
            long d = dj*(mo[k-1]&0xffffffffL);
            // This sum is divisible by 2^32, so only its carries go into p and nothing is stored
            // for it.
            long nq = (o[k]&0xffffffffL)
                          + (c&0xffffffffL)
                          + (d&0xffffffffL);
            long p =  (c>>32 & 0xFFFFFFFFL)
                          + (d>>32 & 0xFFFFFFFFL)
                          + (nq>>32 & 0xFFFFFFFFL);

            for (int j = k-1; j > 0; j--) {
                c = bh*(so[j-1]&0xffffffffL);
                d = dj*(mo[j-1]&0xffffffffL);

                nq = (o[j]&0xffffffffL)
                     + (c&0xffffffffL)
                     + (d&0xffffffffL)
                     + (p&0xffffffffL);

                p = (p>>32 & 0xFFFFFFFFL)
                    + (c>>32 & 0xFFFFFFFFL)
                    + (d>>32 & 0xFFFFFFFFL)
                    + (nq>>32 & 0xFFFFFFFFL);


                // Storing at j+1 instead of j shifts the accumulator one limb toward the low end,
                // which performs the division by 2^32.
                o[j+1] = (int) nq;
            }
            // o[0] is the overflow limb. Folding it in and splitting off the carry keeps the
            // accumulator within k+1 limbs.
            p = p + (o[0]&0xffffffffL);
            o[1] = (int) p;
            o[0] = (int)(p >> 32 & 0xFFFFFFFFL);
        }



        // With both inputs below mo the result stays below 2*mo, so one conditional subtraction
        // brings it into range. The zero-skipping Compare is needed because o has an extra leading
        // limb.
        if (Compare(o, mo) >= 0) {
            Subtract(o, 0, mo);
        }

        // Move result from temp to answer array
        Copy(o, 1, op, 0, k);
    }

    static void Mod(int[] S, int[] I) {
        if (Compare(S,0, I,0) < 0)
            return;

        int i1=0;
        while(i1<S.Length && S[i1] == 0) i1++;
        int i2=0;
        while(i2<I.Length && I[i2] == 0) i2++;


        if (Compare(S, i1, I, i2) <= 0)
            return;

        // Left shift I by k bits to create I1, such that its most significant bit is aligned with S.
        // Now subtract I1 from S. Repeat while S >= I1.
        int ISig = BitLength(I, i2); // Calculate the most significant bit's index of I.
        int sSig = BitLength(S, i1); // Calculate the most significant bit's index of S.
        int k = sSig - ISig; // Difference in bit lengths.


        int[] I1;
        int resultIdx= 0;
        // Tracks I1's current bit length as I1 is shifted right.
        int sSigRunningCount=ISig;

        // Make I1 and set it to either I<<k or I.
        if (k > 0) {
            I1 = ShiftLeft(I, k);
            sSigRunningCount += k;
        } else {
            int len = I.Length - i2;
            I1 = new int[len];
            Copy(I, i2, I1, 0, len);
        }

        // Subtract while S is greater than I<<k.
        while(true){
            // Subtracts when I1 has fewer bits than S or is not larger than S. Subtract lines up
            // I1's limbs from resultIdx on with the last limbs of S.
            if((sSigRunningCount<sSig || Compare(S,i1,I1,resultIdx)>=0)){
                Subtract(S,resultIdx,I1);

                // Increment the counter until non zero encountered.
                while (S[i1]==0){
                    // S has reached zero, so nothing is left to reduce.
                    if(++i1==S.Length) {
                        return;
                    }
                }

                sSig = (32 * (S.Length - i1 - 1)) + BitLength(S[i1]);
                if(sSig <= ISig) {
                    if(sSig<ISig) {
                        return;
                    } else if (Compare(S,i1,I,i2)<=0) {
                        break;
                    }
                }
            }

            // k is how many bits I1 now exceeds S by. A gap below 2, including 0 when I1 was just
            // too large, uses a one-bit shift, and larger gaps shift by k at once.
            k = sSigRunningCount - sSig;
            // A one-bit gap is widened to two when I1's top limb, halved, still exceeds S's top
            // limb.
            if(k==1) {
                long x = I1[resultIdx]&0xffffffffL;
                    if((x>>1)>(S[i1]&0xffffffffL))
                        k +=1;
            }


            if(k<2) {
                ShiftRightOne(I1, resultIdx);
                sSigRunningCount -= 1;
            } else {
                ShiftRight(I1, resultIdx, k);
                sSigRunningCount -= k;
            }

            while (I1[resultIdx] == 0) resultIdx++;
        }
    }

    /// <summary>
    /// Returns a new array holding op shifted left by n bits. It grows by n/32 limbs, plus one more
    /// only when bits spill out of the top limb, so {0x80000001} shifted by 1 gives {0x1, 0x2}.
    /// </summary>
    static int[] ShiftLeft(int[] op, int n) {
        int rs = n >> 5;
        int r = n & 0x1f;
        int[] oo;

        if (r == 0) {
            oo = new int[op.Length+rs];
            Copy(op, 0, oo, 0, op.Length);
        } else {
            int so = 0;
            int j = 32 - r;
            // This path reads op[0], so op must not be empty.
            int ij = (int) ((op[0] & 0xffffffffL) >> j);

            if (ij!=0) {
                oo = new int[op.Length + rs+1];
                oo[so++] = ij;
            } else {
                oo = new int[op.Length + rs];
            }

            int mi = op[0];

            for (int i = 0; i < op.Length-1; i++){
                int v = op[i+1];
                oo[so++] = (mi<<r) | (int) ((v & 0xffffffffL) >> j);
                mi = v;
            }
            oo[so] = op[op.Length-1] << r;
        }
        return oo;
    }

    /// <summary>
    /// Shifts op[si..] right by sh bits in place without changing the array length. Bits shifted
    /// past the last limb are lost, and the vacated high limbs from si on become zero.
    /// </summary>
    static void ShiftRight(int[] op, int si, int sh) {
        int iu = (sh >> 5) + si;
        int ou = sh & 0x1F;

        // Moves whole limbs first. The remaining sh % 32 bits are then shifted so that each limb
        // takes the low bits of its more significant neighbour.
        if (iu != si) {
            int step = iu - si;
            for (int i = op.Length - 1; i >= iu; i--){
                op[i] = op[i - step];
            }
            // Set zeros
            for (int i = iu - 1; i >= si; i--) {
                op[i] = 0;
            }
        }

        if (ou == 0) {
            return;
        }

        int j = 32 - ou;
        int h = op[op.Length-1];

        for (int i = op.Length-1; i > iu; i--){
            int inp = op[i - 1];
            op[i] = (int)((h & 0xffffffffL) >> ou) | (inp << j);
            h = inp;
        }

        op[iu] = (int)((op[iu] & 0xffffffffL) >> ou);
    }

    /// <summary>
    /// Each limb from si on takes the low bit of the limb before it as its top bit, and op[si] gets
    /// a zero top bit.
    /// </summary>
    static void ShiftRightOne(int[] op, int si) {
        int i = op.Length;
        int x = op[i-1];

        i-=1;
        while (i > si) {
            int inp = op[i - 1];
            op[i] = (int)((x & 0xffffffffL) >> 1) | (inp<<31);
            x = inp;
            i-=1;
        }
        op[si] = (int)((op[si] & 0xffffffffL) >> 1);
    }

    /// <summary>
    /// Subtracts op from o in place, lining both up at their last limb and skipping op's limbs
    /// below index si. o must be at least op so that the final borrow is absorbed inside o.
    /// </summary>
    static void Subtract(int[] o, int si, int[] op) {
        int so = o.Length;
        int io = op.Length;
        int k = 0;

        do {
            long l=(o[so-=1]&0xffffffffL);
            l-=(op[io-=1]&0xffffffffL);
            l+=k;
            o[so] =  (int) l;
            // The arithmetic shift leaves the borrow for the next limb as 0 or -1.
            k = (int) (l>>32);
        } while (io>si);

        if (k==0)
            return;
        // A limb that was 0 wraps to -1 (0xFFFFFFFF) and passes the borrow on, and the first
        // nonzero limb absorbs it.
        do {
                so-=1;
                o[so]-=1;
        } while (o[so] == -1);
    }



    /// <summary>
    /// Writes op into p as exactly 78 big-endian bytes, left-padded with zeros. For example,
    /// {0x00012345, 0xAABBCCDD} is 49 bits, so b1 = 7 and p gets 71 zero bytes followed by 01 23 45
    /// AA BB CC DD.
    /// </summary>
    static void ToBytes(int[] op, [ArrayParam] sbyte[] p) {
        int i = 0;
        int pi = 0;

        while(true) {
            if (i >= op.Length) {
                for (int b = 0; b < 38+40; b++) {
                    p[pi++] = (sbyte) 0;
                }
                return;
            }
            if (op[i] != 0) {
                break;
            }
            i++;
        }

        int b1 = (((op.Length - i - 1) * 32) + BitLength(op[i]) + 7) >> 3;
        if (b1 > 38+40)
            b1 = 38+40;

        for (int j = b1; j < 38+40; j++) {
            p[pi++] = (sbyte) 0;
        }

        // b1 & 3 is the number of bytes a partly used leading limb fills. A full leading limb goes
        // through the loop below instead.
        int b2 = b1 & 3;
        switch(b2) {
            case 1: p[pi++] = (sbyte) op[i++]; break;
            case 2: p[pi++] =(sbyte) (op[i] >> 8);
                    p[pi++] = (sbyte) (op[i++]);
                    break;
            case 3: p[pi++] = (sbyte) (op[i] >> 16);
                    p[pi++] = (sbyte) (op[i] >> 8);
                    p[pi++] = (sbyte) (op[i++]);
                    break;
        }

        for(int j = i; j < op.Length; j++){
            p[pi++] = (sbyte) (op[j] >> 24);
            p[pi++] = (sbyte)(op[j] >> 16);
            p[pi++] = (sbyte)(op[j] >> 8);
            p[pi++] = (sbyte)(op[j]);
        }
    }

    /// <summary>
    /// Returns op itself when it has no leading zero limb, and otherwise a new shorter copy. An
    /// all-zero input becomes an empty array.
    /// </summary>
    static int[] StripLeadingZeros(int[] op) {
        int z = 0;
        while (z < op.Length && op[z] == 0) {
            z +=1;
        }
        if (z==0)
            return op;

        // Create new array and copy
        int[] temp = new int[op.Length-z];
        Copy(op, z, temp, 0, temp.Length);

        return temp;
    }
}
