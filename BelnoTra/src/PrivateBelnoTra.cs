/*
 * Turns license strings into other strings and hashes text for a licensing scheme. GetLicInstCode
 * and InvertLicInstCode shift each character up or down by one, and in mode 1 interleave the
 * result with the reversed input. The RSA_* methods raise each character code to a fixed power
 * modulo a fixed number, write it as three digits, then swap pairs of digit positions; decoding
 * swaps first and then raises each three-digit group again. ComputeHash runs a SHA-1-style digest
 * built from byte-level Word arithmetic; the round constants and hash words live in instance
 * fields, so SHA1Init must run before each digest.
 */
using System;
using System.Text;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace BelnoTra
{
    /// <summary>
    /// Holds the shift transforms, the decoding and crypto-encoding routines, and the digest; the
    /// derived CryptoLicPrMgr adds RSA_Sign_Encode on top of this base.
    /// </summary>
    public class CryptoLicPbMgr
    {

        /// <summary>
        /// Binds kernel32's RtlMoveMemory under this name so that Length bytes can be copied from
        /// an int into a byte buffer.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "RtlMoveMemory", ExactSpelling = true, CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern void RtlMoveMemoryLongToByte(ref byte Destination, ref int Source, int Length);

        /// <summary>
        /// Picks which modulus and exponent each RSA_* method uses, so encoding and decoding must
        /// run with the same setting or the digits will not match up.
        /// </summary>
        public bool Legacy { get; set; }

        /// <summary>
        /// Shifts each character code by one, up at odd 1-based positions and down at even ones, or
        /// the reverse when Invert is set; "AB" gives "BA". Mode 1 first left-pads to 8 characters
        /// with '0', then doubles the length by interleaving. InvertLicInstCode undoes both steps.
        /// </summary>
        public string GetLicInstCode(string St, byte Mode = 0, bool Invert = false)
        {
            // Invert: Optional, invert checksum. Use only with SHA1.
            string GetLicInstCode_RetSt = "";
            short GetLicInstCode_i = 0;
            short GetLicInstCode_j = 0;
            short GetLicInstCode_TargetChr = 0;
            short GetLicInstCode_StLen = 0;
            string GetLicInstCode_Ret2St = "";

            // Mode 1 pads short input with '0' on the left, so "123" becomes "00000123"; longer
            // input is left as it is.
            if (Mode == 1)
            {
                while (St.Length < 8)
                    St = "0" + St;
            }

            // MidStmtStr overwrites characters in place using 1-based positions, so the result
            // starts as a string of spaces the same length as the input.
            GetLicInstCode_RetSt = Strings.Space(St.Length);
            for (GetLicInstCode_i = 1; GetLicInstCode_i <= St.Length; GetLicInstCode_i++)
            {
                if (GetLicInstCode_i % 2 == 0)
                {
                    if (Invert)
                        GetLicInstCode_j = 1;
                    else
                        GetLicInstCode_j = -1;
                }
                else
                {
                    if (Invert)
                        GetLicInstCode_j = -1;
                    else
                        GetLicInstCode_j = 1;
                }

                // A shift can leave the 0..255 range, for example code 0 shifted down gives -1;
                // such a character becomes a space, and that change cannot be undone.
                GetLicInstCode_TargetChr = (short)(Strings.Asc(St.Substring((GetLicInstCode_i - 1), 1)) + GetLicInstCode_j);
                if ((GetLicInstCode_TargetChr < 0) | (GetLicInstCode_TargetChr > 255))
                    GetLicInstCode_TargetChr = 32; // Strings.Asc(" ")

                StringType.MidStmtStr(ref GetLicInstCode_RetSt, (int)GetLicInstCode_i, 1, Convert.ToString(Strings.Chr((int)GetLicInstCode_TargetChr)));
            }

            if (Mode == 1)
            {
                // Builds a string twice as long: odd positions take the shifted characters and
                // even positions take the original input read backwards. "12345678" shifts to
                // "21436587", and interleaving that with "87654321" gives "2817463564538271".
                GetLicInstCode_Ret2St = Strings.Space(2 * GetLicInstCode_RetSt.Length);
                for (GetLicInstCode_i = 1; GetLicInstCode_i <= GetLicInstCode_RetSt.Length; GetLicInstCode_i++)
                {
                    StringType.MidStmtStr(ref GetLicInstCode_Ret2St, (2 * (GetLicInstCode_i - 1) + 1), 1, GetLicInstCode_RetSt.Substring((GetLicInstCode_i - 1), 1));
                }
                // Uses the padded St, so the reversed half also holds the leading zeros.
                GetLicInstCode_StLen = (short)St.Length;
                for (GetLicInstCode_i = 1; GetLicInstCode_i <= GetLicInstCode_StLen; GetLicInstCode_i++)
                {
                    StringType.MidStmtStr(ref GetLicInstCode_Ret2St, (2 * GetLicInstCode_i), 1, St.Substring((GetLicInstCode_StLen - GetLicInstCode_i + 1 - 1), 1));
                }

                GetLicInstCode_RetSt = GetLicInstCode_Ret2St;
            }

            return GetLicInstCode_RetSt;
        }

        /// <summary>
        /// Undoes GetLicInstCode. In mode 1 it keeps only the odd positions, which hold the shifted
        /// characters, then shifts the other way. "2817463564538271" gives "21436587" and then
        /// "12345678". The zero padding added by mode 1 stays in the result.
        /// </summary>
        public string InvertLicInstCode(string St, byte Mode = 0)
        {
            string InvertLicInstCode_NewSt = "";
            short InvertLicInstCode_i = 0;

            if (Mode == 1)
            {
                // Integer division halves the length, so an odd-length input loses its last
                // character.
                InvertLicInstCode_NewSt = Strings.Space(Convert.ToInt32(St.Length / 2));
                for (InvertLicInstCode_i = 1; InvertLicInstCode_i <= InvertLicInstCode_NewSt.Length; InvertLicInstCode_i++)
                {
                    StringType.MidStmtStr(ref InvertLicInstCode_NewSt, (int)InvertLicInstCode_i, 1, St.Substring((2 * (InvertLicInstCode_i - 1) + 1 - 1), 1));
                }
            }
            else
            {
                InvertLicInstCode_NewSt = St;
            }
            // Mode 0 is passed so no padding is added here, and Invert reverses the direction of
            // each position's shift.
            return GetLicInstCode(InvertLicInstCode_NewSt, 0, true);
        }

        /// <summary>
        /// Decodes the text written by RSA_Sign_Encode, which has three decimal digits per
        /// character. It first undoes the position swaps, then raises each three-digit group to a
        /// small power modulo the Legacy-chosen modulus. Any result outside 0..255 becomes a space.
        /// </summary>
        public string RSA_Sign_Decode(string St)
        {
            int x = 0, y = 0;
            string z = "";
            string pt = "";
            int ct = 0, pi = 0, CrLen = 0;
            CrLen = St.Length;
            // Swaps the character at each even 1-based position x up to half the length with the
            // one at length+1-x. For "abcdef" it swaps positions 2 and 5, giving "aecdbf". The
            // pairs never overlap, so running the same loop twice restores the input, and that is
            // why encode and decode share it.
            for (x = 2; x <= CrLen / 2; x += 2)
            {
                z = St.Substring(x - 1, 1);
                StringType.MidStmtStr(ref St, x, 1, St.Substring(CrLen + 1 - x - 1, 1));
                StringType.MidStmtStr(ref St, CrLen + 1 - x, 1, z);
            }

            int PtLen = 0;
            // Integer division ignores one or two digits left over at the end. short.Parse throws
            // a FormatException if a group is not numeric.
            PtLen = CrLen / 3;
            pt = Strings.Space(PtLen);
            short Pichr = 0;
            for (x = 1; x <= PtLen; x++)
            {
                ct = short.Parse(St.Substring(((x - 1) * 3 + 1 - 1), 3));
                if (Legacy)
                {
                    // Modular power by repeated multiplication, reducing after every step so the
                    // product stays small. With ct = 2 in the non-Legacy branch it gives 2, 4, 8,
                    // 16, 32, so pi = 32.
                    pi = 1;
                    for (y = 1; y <= 7; y++)
                    {
                        pi = Convert.ToInt32((pi * ct) % 323);
                    }
                }
                else
                {
                    pi = 1;
                    for (y = 1; y <= 5; y++)
                    {
                        pi = Convert.ToInt32((pi * ct) % 493);
                    }
                }
                Pichr = (short)(pi);
                if ((pi < 0) | (pi > 255))
                    Pichr = 32; // Strings.Asc(" ")

                StringType.MidStmtStr(ref pt, x, 1, Convert.ToString(Strings.Chr((int)Pichr)));
            }

            return pt;
        }

        /// <summary>
        /// Same swap-then-power structure as RSA_Sign_Decode, but with larger moduli and exponents.
        /// The non-Legacy branch does 517 multiplications per character. The product stays below
        /// the modulus squared, so it fits in an int.
        /// </summary>
        public string RSA_Crypto_Decode(string St)
        {
            int x = 0, y = 0;
            string z = "";
            string pt = "";
            int ct = 0, pi = 0, CrLen = 0;
            CrLen = St.Length;
            for (x = 2; x <= CrLen / 2; x += 2)
            {
                z = St.Substring(x - 1, 1);
                StringType.MidStmtStr(ref St, x, 1, St.Substring(CrLen + 1 - x - 1, 1));
                StringType.MidStmtStr(ref St, CrLen + 1 - x, 1, z);
            }

            int PtLen = 0;
            PtLen = CrLen / 3;
            pt = Strings.Space(PtLen);
            short Pichr = 0;
            for (x = 1; x <= PtLen; x++)
            {
                ct = short.Parse(St.Substring(((x - 1) * 3 + 1 - 1), 3));
                if (Legacy)
                {
                    pi = 1;
                    for (y = 1; y <= 61; y++)
                    {
                        pi = Convert.ToInt32((pi * ct) % 437);
                    }
                }
                else
                {
                    pi = 1;
                    for (y = 1; y <= 517; y++)
                    {
                        pi = Convert.ToInt32((pi * ct) % 899);
                    }
                }
                Pichr = (short)(pi);
                // Results can reach 898, above the byte range, and any such result is turned into
                // a space.
                if ((Pichr < 0) | (Pichr > 255))
                    Pichr = 32; // Strings.Asc(" ")

                StringType.MidStmtStr(ref pt, x, 1, Convert.ToString(Strings.Chr((int)Pichr)));
            }

            return pt;
        }


        /// <summary>
        /// Raises each character code to the 13th power modulo the Legacy-chosen modulus and writes
        /// it as three digits. It then applies the self-inverting position swap, so
        /// RSA_Crypto_Decode can swap first and then split into three-digit groups.
        /// </summary>
        public string RSA_Crypto_Encode(string St)
        {
            int x = 0, y = 0;
            string z = "";
            string pt = "";
            int ct = 0, pi = 0, PtLen = 0, CrLen = 0;
            PtLen = St.Length;
            pt = Strings.Space(3 * PtLen);
            for (x = 1; x <= PtLen; x++)
            {
                // Strings.Asc gives the ANSI code page value, not the raw UTF-16 code unit.
                pi = Strings.Asc(St.Substring((x - 1), 1));
                if (Legacy)
                {
                    ct = 1;
                    for (y = 1; y <= 13; y++)
                    {
                        ct = Convert.ToInt32((ct * pi) % 437);
                    }
                }
                else
                {
                    ct = 1;
                    for (y = 1; y <= 13; y++)
                    {
                        ct = Convert.ToInt32((ct * pi) % 899);
                    }
                }
                // Each residue is below 899, so the "000" format always fills exactly three digits
                // and keeps the group boundaries fixed; 7 becomes "007".
                StringType.MidStmtStr(ref pt, (3 * (x - 1) + 1), 3, Strings.Format(ct, "000"));
            }

            CrLen = pt.Length;
            // The swap runs on the digit string, after all the groups are written, so it mixes
            // digits across groups.
            for (x = 2; x <= CrLen / 2; x += 2)
            {
                z = pt.Substring(x - 1, 1);
                StringType.MidStmtStr(ref pt, x, 1, pt.Substring(CrLen + 1 - x - 1, 1));
                StringType.MidStmtStr(ref pt, CrLen + 1 - x, 1, z);
            }

            return pt;
        }

        /// <summary>
        /// Encodes the text as UTF-16 little-endian bytes, resets the digest state and runs
        /// SHA1GetDigest. It returns 40 uppercase hex characters, two per digest byte.
        /// </summary>
        public string ComputeHash(string SrcSt)
        {
            byte[] Path = null;
            byte[] dgst = null;
            int x = 0;
            string DgstTxt = "";

            Path = Encoding.Unicode.GetBytes(SrcSt);
            SHA1Init();
            dgst = SHA1GetDigest(ref Path);
            DgstTxt = "";
            for (x = 0; x <= 19; x++)
            {
                // Conversion.Hex leaves out the leading zero, so bytes below 16 get one added
                // here: 10 becomes "0A" and not "A".
                DgstTxt = DgstTxt + Convert.ToString(((dgst[x] < 16) ? "0" : "") + Conversion.Hex(dgst[x]));
            }

            return DgstTxt;
        }

        /// <summary>
        /// Keeps only the characters whose ANSI code is between 34 and 125 inclusive, so "a b\t"
        /// becomes "ab". Empty input returns an empty string.
        /// </summary>
        private string StripString(string St)
        {
            // Begin escape sequences, tabs, non-printing

            int x = 0;
            string ReplSt = "";
            string ch = "";

            ReplSt = "";
            for (x = 1; x <= St.Length; x++)
            {
                ch = St.Substring((x - 1), 1);
                if (Strings.Asc(ch) >= 34 & Strings.Asc(ch) <= 125)
                {
                    ReplSt = ReplSt + ch;
                }
            }

            return ReplSt;
        }

        #region SHA1

        /// <summary>
        /// Digest state shared by all hashing calls on this instance. H carries the running hash
        /// words and K the per-round constants; only H[0] to H[4] are used.
        /// </summary>
        private Word[] H = new Word[6];
        private Word[] K = new Word[80];
        
        /// <summary>
        /// Allocates each Word so its Bytes array exists, but leaves every value zero until
        /// SHA1Init fills them in.
        /// </summary>
        public CryptoLicPbMgr()
        {
            // Surrogate for Class_Initialize()
            int I = 0;
            for (I = 0; I <= 5; I++)
            {
                H[I] = new Word();
            }
            for (I = 0; I <= 79; I++)
            {
                K[I] = new Word();
            }

        }

        /// <summary>
        /// Loads the four round constants, one for each block of 20 rounds, and the five starting
        /// hash words. This must run before every SHA1GetDigest call, because the digest adds each
        /// block's result into H.
        /// </summary>
        private void SHA1Init()
        {
            // Initialize round constants
            int I = 0;

            for (I = 0; I <= 19; I++)
            {
                K[I].Bytes[0] = 90;
                K[I].Bytes[1] = 130;
                K[I].Bytes[2] = 121;
                K[I].Bytes[3] = 153;
            }
            for (I = 20; I <= 39; I++)
            {
                K[I].Bytes[0] = 110;
                K[I].Bytes[1] = 217;
                K[I].Bytes[2] = 235;
                K[I].Bytes[3] = 161;
            }
            for (I = 40; I <= 59; I++)
            {
                K[I].Bytes[0] = 143;
                K[I].Bytes[1] = 27;
                K[I].Bytes[2] = 188;
                K[I].Bytes[3] = 220;
            }
            for (I = 60; I <= 79; I++)
            {
                K[I].Bytes[0] = 202;
                K[I].Bytes[1] = 98;
                K[I].Bytes[2] = 193;
                K[I].Bytes[3] = 214;
            }

            // Initialize hash values
            H[0].Bytes[0] = 103;
            H[0].Bytes[1] = 69;
            H[0].Bytes[2] = 35;
            H[0].Bytes[3] = 1;
            H[1].Bytes[0] = 239;
            H[1].Bytes[1] = 205;
            H[1].Bytes[2] = 171;
            H[1].Bytes[3] = 137;
            H[2].Bytes[0] = 152;
            H[2].Bytes[1] = 186;
            H[2].Bytes[2] = 220;
            H[2].Bytes[3] = 254;
            H[3].Bytes[0] = 16;
            H[3].Bytes[1] = 50;
            H[3].Bytes[2] = 84;
            H[3].Bytes[3] = 118;
            H[4].Bytes[0] = 195;
            H[4].Bytes[1] = 210;
            H[4].Bytes[2] = 225;
            H[4].Bytes[3] = 240;
        }

        /// <summary>
        /// Pads Data, then processes it in 64-byte blocks, mixing each block into H over 80 rounds,
        /// and returns the 20 bytes of H. Data is passed by ref and is replaced by the padded copy.
        /// </summary>
        private byte[] SHA1GetDigest(ref byte[] Data)
        {
            // Returns message digest
            int L = 0;
            L = Data.Length - 1 + 1;

            int b = 0;
            int k = 0;
            int l = 0;

            // Chooses padding so the total is a multiple of 64 with at least 9 spare bytes for the
            // marker and the length field. L = 10 gives k = 54 and l = 64; L = 56 gives k = 72 and
            // l = 128; empty input gives l = 64.
            b = L % 64;
            k = 64 - b;
            if (k < 9)
                k += 64;

            l = L + k;

            // Array.Resize fills the new bytes with zero, so every padding byte not written below
            // stays zero.
            Array.Resize<byte>(ref Data, l);

            Data[L] = 1; // append '1'

            byte[] LLong = new byte[4]; // 4 bytes

            // The message length in bits fits an Int32 only while L is at most int.MaxValue / 8.
            Int32 ld = L * 8;

            LLong = BitConverter.GetBytes(ld);

            // Writes the four bytes of the bit length in reverse order of BitConverter's output.
            // On a little-endian platform that puts the most significant byte first at the end of
            // the data; the four bytes before it stay zero.
            Data[l - 4] = LLong[3];
            Data[l - 3] = LLong[2];
            Data[l - 2] = LLong[1];
            Data[l - 1] = LLong[0];

            Word A = new Word();
            Word B = new Word();
            Word C = new Word();
            Word D = new Word();
            Word E = new Word();
            Word Temp = new Word();
            Word[] W = new Word[80];

            int j = 0;
            for (j = 0; j <= 79; j++)
            {
                W[j] = new Word();
            }

            int t = 0;
            // t steps through each 64-byte block; l is always a multiple of 64, so t + 63 never
            // goes past the end.
            for (t = 0; t <= (l - 1); t += 64)
            {
                // Loads the block into W[0..15], four bytes per word, with the first data byte
                // going into Bytes[0].
                W[0].Bytes[0] = Data[t];
                W[0].Bytes[1] = Data[t + 1];
                W[0].Bytes[2] = Data[t + 2];
                W[0].Bytes[3] = Data[t + 3];
                W[1].Bytes[0] = Data[t + 4];
                W[1].Bytes[1] = Data[t + 5];
                W[1].Bytes[2] = Data[t + 6];
                W[1].Bytes[3] = Data[t + 7];
                W[2].Bytes[0] = Data[t + 8];
                W[2].Bytes[1] = Data[t + 9];
                W[2].Bytes[2] = Data[t + 10];
                W[2].Bytes[3] = Data[t + 11];
                W[3].Bytes[0] = Data[t + 12];
                W[3].Bytes[1] = Data[t + 13];
                W[3].Bytes[2] = Data[t + 14];
                W[3].Bytes[3] = Data[t + 15];
                W[4].Bytes[0] = Data[t + 16];
                W[4].Bytes[1] = Data[t + 17];
                W[4].Bytes[2] = Data[t + 18];
                W[4].Bytes[3] = Data[t + 19];
                W[5].Bytes[0] = Data[t + 20];
                W[5].Bytes[1] = Data[t + 21];
                W[5].Bytes[2] = Data[t + 22];
                W[5].Bytes[3] = Data[t + 23];
                W[6].Bytes[0] = Data[t + 24];
                W[6].Bytes[1] = Data[t + 25];
                W[6].Bytes[2] = Data[t + 26];
                W[6].Bytes[3] = Data[t + 27];
                W[7].Bytes[0] = Data[t + 28];
                W[7].Bytes[1] = Data[t + 29];
                W[7].Bytes[2] = Data[t + 30];
                W[7].Bytes[3] = Data[t + 31];
                W[8].Bytes[0] = Data[t + 32];
                W[8].Bytes[1] = Data[t + 33];
                W[8].Bytes[2] = Data[t + 34];
                W[8].Bytes[3] = Data[t + 35];
                W[9].Bytes[0] = Data[t + 36];
                W[9].Bytes[1] = Data[t + 37];
                W[9].Bytes[2] = Data[t + 38];
                W[9].Bytes[3] = Data[t + 39];
                W[10].Bytes[0] = Data[t + 40];
                W[10].Bytes[1] = Data[t + 41];
                W[10].Bytes[2] = Data[t + 42];
                W[10].Bytes[3] = Data[t + 43];
                W[11].Bytes[0] = Data[t + 44];
                W[11].Bytes[1] = Data[t + 45];
                W[11].Bytes[2] = Data[t + 46];
                W[11].Bytes[3] = Data[t + 47];
                W[12].Bytes[0] = Data[t + 48];
                W[12].Bytes[1] = Data[t + 49];
                W[12].Bytes[2] = Data[t + 50];
                W[12].Bytes[3] = Data[t + 51];
                W[13].Bytes[0] = Data[t + 52];
                W[13].Bytes[1] = Data[t + 53];
                W[13].Bytes[2] = Data[t + 54];
                W[13].Bytes[3] = Data[t + 55];
                W[14].Bytes[0] = Data[t + 56];
                W[14].Bytes[1] = Data[t + 57];
                W[14].Bytes[2] = Data[t + 58];
                W[14].Bytes[3] = Data[t + 59];
                W[15].Bytes[0] = Data[t + 60];
                W[15].Bytes[1] = Data[t + 61];
                W[15].Bytes[2] = Data[t + 62];
                W[15].Bytes[3] = Data[t + 63];

                int r = 0;
                // Each later schedule word is words r-3, r-8, r-14 and r-16 combined by XOR and
                // rotated left by 1. Each word is new, so earlier words are not changed.
                for (r = 16; r <= 79; r++)
                {
                    W[r] = OpS(OpXOR(OpXOR(OpXOR(W[r - 3], W[r - 8]), W[r - 14]), W[r - 16]), 1);
                }

                // Works on copies so H keeps the values from before this block until the additions
                // at the end.
                A.CopyFrom(H[0]);
                B.CopyFrom(H[1]);
                C.CopyFrom(H[2]);
                D.CopyFrom(H[3]);
                E.CopyFrom(H[4]);

                for (r = 0; r <= 79; r++)
                {
                    // Each round adds rotl(A,5), the round function of B, C and D, E, the schedule
                    // word and the round constant, with every addition wrapping in 32 bits.
                    Temp = OpAdd(OpAdd(OpAdd(OpAdd(OpS(A, 5), OpF(B, C, D, r)), E), W[r]), K[r]);
                    // CopyFrom overwrites in place, so the shift must go from E back up to A.
                    // Copying A into B first would lose B before it is rotated into C.
                    E.CopyFrom(D);
                    D.CopyFrom(C);
                    C.CopyFrom(OpS(B, 30));
                    B.CopyFrom(A);
                    A.CopyFrom(Temp);
                }

                // Adds the block's result into the running hash, so the next block and the
                // returned digest build on every block so far.
                H[0].CopyFrom(OpAdd(H[0], A));
                H[1].CopyFrom(OpAdd(H[1], B));
                H[2].CopyFrom(OpAdd(H[2], C));
                H[3].CopyFrom(OpAdd(H[3], D));
                H[4].CopyFrom(OpAdd(H[4], E));
            }

            // Writes out H[0] to H[4] in Bytes order, giving the 20-byte digest.
            return new byte[] { Convert.ToByte(H[0].Bytes[0]), Convert.ToByte(H[0].Bytes[1]), Convert.ToByte(H[0].Bytes[2]), Convert.ToByte(H[0].Bytes[3]),
                    Convert.ToByte(H[1].Bytes[0]), Convert.ToByte(H[1].Bytes[1]), Convert.ToByte(H[1].Bytes[2]), Convert.ToByte(H[1].Bytes[3]),
                    Convert.ToByte(H[2].Bytes[0]), Convert.ToByte(H[2].Bytes[1]), Convert.ToByte(H[2].Bytes[2]), Convert.ToByte(H[2].Bytes[3]),
                    Convert.ToByte(H[3].Bytes[0]), Convert.ToByte(H[3].Bytes[1]), Convert.ToByte(H[3].Bytes[2]), Convert.ToByte(H[3].Bytes[3]),
                    Convert.ToByte(H[4].Bytes[0]), Convert.ToByte(H[4].Bytes[1]), Convert.ToByte(H[4].Bytes[2]), Convert.ToByte(H[4].Bytes[3])};
        }

        /// <summary>
        /// Does the same work as ComputeHash: encodes to bytes, resets the state, digests, and
        /// formats two uppercase hex characters per byte.
        /// </summary>
        private string SHA1GetHexFromString(string Text, bool UseUnicode = true)
        {
            byte[] Digest = null;
            byte[] Path = null;

            if (UseUnicode)
                Path = System.Text.Encoding.Unicode.GetBytes(Text);
            else
                Path = System.Text.Encoding.Unicode.GetBytes(Text);

            SHA1Init();
            Digest = SHA1GetDigest(ref Path);

            int x = 0;
            string DgstTxt = "";
            for (x = 0; x <= 19; x++)
            {
                DgstTxt = DgstTxt + Convert.ToString(((Digest[x] < 16) ? "0" : "") + Conversion.Hex(Digest[x]));
            }

            return DgstTxt;
        }

        /// <summary>
        /// Bitwise AND of each byte pair; OpOR, OpXOR and OpNOT below work the same way and always
        /// return a new Word, leaving their inputs unchanged.
        /// </summary>
        private Word OpAND(Word WordX, Word WordY)
        {
            Word ret = new Word();
            ret.Bytes[0] = System.Convert.ToByte(WordX.Bytes[0] & WordY.Bytes[0]);
            ret.Bytes[1] = System.Convert.ToByte(WordX.Bytes[1] & WordY.Bytes[1]);
            ret.Bytes[2] = System.Convert.ToByte(WordX.Bytes[2] & WordY.Bytes[2]);
            ret.Bytes[3] = System.Convert.ToByte(WordX.Bytes[3] & WordY.Bytes[3]);
            return ret;
        }

        private Word OpOR(Word WordX, Word WordY)
        {
            Word ret = new Word();
            ret.Bytes[0] = System.Convert.ToByte(WordX.Bytes[0] | WordY.Bytes[0]);
            ret.Bytes[1] = System.Convert.ToByte(WordX.Bytes[1] | WordY.Bytes[1]);
            ret.Bytes[2] = System.Convert.ToByte(WordX.Bytes[2] | WordY.Bytes[2]);
            ret.Bytes[3] = System.Convert.ToByte(WordX.Bytes[3] | WordY.Bytes[3]);
            return ret;
        }

        private Word OpXOR(Word WordX, Word WordY)
        {
            Word ret = new Word();
            ret.Bytes[0] = System.Convert.ToByte(WordX.Bytes[0] ^ WordY.Bytes[0]);
            ret.Bytes[1] = System.Convert.ToByte(WordX.Bytes[1] ^ WordY.Bytes[1]);
            ret.Bytes[2] = System.Convert.ToByte(WordX.Bytes[2] ^ WordY.Bytes[2]);
            ret.Bytes[3] = System.Convert.ToByte(WordX.Bytes[3] ^ WordY.Bytes[3]);
            return ret;
        }

        private Word OpNOT(Word WordX)
        {
            Word ret = new Word();
            ret.Bytes[0] = (byte)~WordX.Bytes[0];
            ret.Bytes[1] = (byte)~WordX.Bytes[1];
            ret.Bytes[2] = (byte)~WordX.Bytes[2];
            ret.Bytes[3] = (byte)~WordX.Bytes[3];
            return ret;
        }

        /// <summary>
        /// Adds byte by byte from Bytes[0] upward, passing a carry of 0 or 1 to the next index. The
        /// carry out of Bytes[3] is dropped, so the sum wraps at 2^32.
        /// </summary>
        private Word OpAdd(Word WordX, Word WordY)
        {
            Word ret = new Word();
            int Carry = 0;
            ret.Bytes[0] = System.Convert.ToByte((WordX.Bytes[0] + WordY.Bytes[0]) % 256);
            Carry = System.Convert.ToByte((WordX.Bytes[0] + WordY.Bytes[0]) / 256);
            ret.Bytes[1] = System.Convert.ToByte((Carry + WordX.Bytes[1] + WordY.Bytes[1]) % 256);
            Carry = System.Convert.ToByte((Carry + WordX.Bytes[1] + WordY.Bytes[1]) / 256);
            ret.Bytes[2] = System.Convert.ToByte((Carry + WordX.Bytes[2] + WordY.Bytes[2]) % 256);
            Carry = System.Convert.ToByte((Carry + WordX.Bytes[2] + WordY.Bytes[2]) / 256);
            ret.Bytes[3] = System.Convert.ToByte((Carry + WordX.Bytes[3] + WordY.Bytes[3]) % 256);
            return ret;
        }

        // Left circular shift by Amount bits
        private Word OpS(Word WordX, int Amount)
        {
            Word s = new Word();
            byte temp = 0;
            // Works on a copy so the caller's Word is not changed.
            s.CopyFrom(WordX);

            // Each whole byte of rotation moves every byte to the next lower index and wraps
            // Bytes[0] round to Bytes[3]. An amount of 30 does three of these, then shifts the
            // remaining 6 bits.
            while (Amount >= 8)
            { // Shift whole bytes first
                temp = s.Bytes[0];
                s.Bytes[0] = s.Bytes[1];
                s.Bytes[1] = s.Bytes[2];
                s.Bytes[2] = s.Bytes[3];
                s.Bytes[3] = temp;
                Amount -= 8;
            }

            byte Left = 0;
            byte Right = 0;
            byte Increase = 0;

            // For a bit shift of n, Left masks the top n bits, Right masks the low 8-n bits, and
            // Increase is 2^n. For n = 1 these are 128, 127 and 2.
            if (Amount != 0)
            { // Shift bits now...
                if (Amount == 1)
                {
                    Left = 128;
                    Right = 127;
                    Increase = 2;
                }
                else if (Amount == 2)
                {
                    Left = 192;
                    Right = 63;
                    Increase = 4;
                }
                else if (Amount == 3)
                {
                    Left = 224;
                    Right = 31;
                    Increase = 8;
                }
                else if (Amount == 4)
                {
                    Left = 240;
                    Right = 15;
                    Increase = 16;
                }
                else if (Amount == 5)
                {
                    Left = 248;
                    Right = 7;
                    Increase = 32;
                }
                else if (Amount == 6)
                {
                    Left = 252;
                    Right = 3;
                    Increase = 64;
                }
                else if (Amount == 7)
                {
                    Left = 254;
                    Right = 1;
                    Increase = 128;
                }
            }

            if (Amount > 0)
            {
                // Each byte becomes its low bits times Increase plus the top bits of the next byte
                // moved down by dividing by Right + 1. Bytes[3] takes Bytes[0]'s top bits, saved
                // in temp first, so the shift wraps round.
                temp = System.Convert.ToByte((s.Bytes[0] & Left) / (Right + 1));
                s.Bytes[0] = System.Convert.ToByte(((s.Bytes[0] & Right) * Increase) + ((s.Bytes[1] & Left) / (Right + 1)));
                s.Bytes[1] = System.Convert.ToByte(((s.Bytes[1] & Right) * Increase) + ((s.Bytes[2] & Left) / (Right + 1)));
                s.Bytes[2] = System.Convert.ToByte(((s.Bytes[2] & Right) * Increase) + ((s.Bytes[3] & Left) / (Right + 1)));
                s.Bytes[3] = System.Convert.ToByte(((s.Bytes[3] & Right) * Increase) + temp);
            }
            return s;
        }

        // as described in paper
        private Word OpF(Word WordB, Word WordC, Word WordD, int T)
        {
            // Round function: rounds 0 to 19 take C's bits where B is 1 and D's bits where B is 0;
            // rounds 20 to 39 and 60 to 79 XOR all three; rounds 40 to 59 take the majority bit. A
            // T outside 0 to 79 returns zero.
            Word ret = new Word();
            if (0 <= T & T <= 19)
            {
                ret = OpOR(OpAND(WordB, WordC), OpAND(OpNOT(WordB), WordD));
            }
            else if (20 <= T & T <= 39)
            {
                ret = OpXOR(OpXOR(WordB, WordC), WordD);
            }
            else if (40 <= T & T <= 59)
            {
                ret = OpOR(OpOR(OpAND(WordB, WordC), OpAND(WordB, WordD)), OpAND(WordC, WordD));
            }
            else if (60 <= T & T <= 79)
            {
                ret = OpXOR(OpXOR(WordB, WordC), WordD);
            }
            return ret;
        }

        // Word is a 32-bit type (4 bytes of unsigned byte values (0-255))
        private class Word
        {
            /// <summary>
            /// Always four bytes, set up by Initialize. VBFixedArray(3) gives the Visual Basic
            /// upper bound of 3, which means four elements.
            /// </summary>
            [VBFixedArray(3)]
            public byte[] Bytes;

            public void Initialize()
            {
                // Initialize
                Bytes = new byte[4];
            }

            /// <summary>
            /// Allocates Bytes so every new Word starts at zero and can be written at once.
            /// </summary>
            public Word()
            {
                Initialize();
            }

            // Copy another Word's value into this Word
            public void CopyFrom(CryptoLicPbMgr.Word w)
            {
                // Copies the four values and not the array reference, so later changes to w do not
                // reach this Word.
                this.Bytes[0] = w.Bytes[0];
                this.Bytes[1] = w.Bytes[1];
                this.Bytes[2] = w.Bytes[2];
                this.Bytes[3] = w.Bytes[3];
            }
        }

        #endregion SHA1


    }

    /// <summary>
    /// Adds signature encoding to the base class, so this type can produce the text that
    /// RSA_Sign_Decode reads back.
    /// </summary>
    public class CryptoLicPrMgr : CryptoLicPbMgr
    {

        /// <summary>
        /// Raises each character code to a large power modulo the same modulus RSA_Sign_Decode uses
        /// for the same Legacy setting. It writes each result as three digits, then applies the
        /// shared position swap. The output is three times the input length.
        /// </summary>
        public string RSA_Sign_Encode(string St)
        {
            long x = 0, y = 0;
            string z = "";
            string ct = "";
            long ci = 0, pi = 0, ptlen = 0, CrLen = 0;
            ptlen = St.Length;
            ct = Strings.Space(System.Convert.ToInt32(3 * ptlen));
            for (x = 1; x <= ptlen; x++)
            {
                pi = Strings.Asc(St.Substring(((int)(x - 1)), 1));
                if (Legacy)
                {
                    // Multiplies and reduces on each step: the product is below 493 times the
                    // character code, so it fits the Int32 cast for ANSI codes. The 247 or 269
                    // steps run for every character.
                    ci = 1;
                    for (y = 1; y <= 247; y++)
                    {
                        ci = System.Convert.ToInt64(System.Convert.ToInt32(ci * pi) % 323);
                    }
                }
                else
                {
                    ci = 1;
                    for (y = 1; y <= 269; y++)
                    {
                        ci = System.Convert.ToInt64(System.Convert.ToInt32(ci * pi) % 493);
                    }
                }
                StringType.MidStmtStr(ref ct, System.Convert.ToInt32((3 * System.Convert.ToInt32((x - 1)) + 1)), 3, Strings.Format(ci, "000"));
            }

            CrLen = ct.Length;
            // Same self-inverting swap as in the base class, applied last so that
            // RSA_Sign_Decode's first step restores the digit groups.
            for (x = 2; x <= CrLen / 2; x += 2)
            {
                z = ct.Substring(((int)(x - 1)), 1);
                StringType.MidStmtStr(ref ct, (int)x, 1, ct.Substring((int)(System.Convert.ToInt32((CrLen + 1)) - x - 1), 1));
                StringType.MidStmtStr(ref ct, (int)(System.Convert.ToInt32((CrLen + 1)) - x), 1, z);
            }

            return ct;
        }

    }

}
