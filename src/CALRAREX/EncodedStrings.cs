/*
 * Supplies 35 fixed strings that are stored together as one byte array and decoded only on demand.
 * The static constructor restores the stored bytes in place by XOR-ing each one with its index and
 * 170. Each StringN accessor then maps to one fixed slice of that array. On its first call, Decode
 * turns the slice into UTF-8 text and stores it in Cache, and later calls return the cached
 * string. Callers need no setup, because the runtime runs the static constructor before any
 * accessor can read Data or Cache.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace evveNex.CALRAREX
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    internal class EncodedStrings
    { 
        /// <summary>
        /// Holds the restored bytes once the static constructor finishes, and Decode reads its
        /// slices by byte offset.
        /// </summary>
        internal static byte[] Data;
        /// <summary>
        /// Has one slot per accessor, keyed by the same index passed to Decode; a slot stays null
        /// until that accessor's first call.
        /// </summary>
        internal static string[] Cache;
        /// <summary>
        /// Offset and length count bytes, not characters, so a slice holding multibyte UTF-8 text
        /// yields fewer characters than its length. The decoded text is stored before it is
        /// returned, so the next call for the same index skips decoding.
        /// </summary>
        private static string Decode(int index, int offset, int length)
        {
            string text = Encoding.UTF8.GetString(Data, offset, length);
            Cache[index] = text;
            return text;
        }

        /// <summary>
        /// The slices sit end to end: each offset equals the previous offset plus its length. For
        /// example, String1 starts at 40 = 0 + 40 and String2 at 54 = 40 + 14. The last slice ends
        /// at 595 + 1 = 596. Changing one length means shifting every later offset.
        /// </summary>
        public static string String0() => Cache[0] ?? Decode(0, 0, 40);
        public static string String1() => Cache[1] ?? Decode(1, 40, 14);
        public static string String2() => Cache[2] ?? Decode(2, 54, 20);
        public static string String3() => Cache[3] ?? Decode(3, 74, 10);
        public static string String4() => Cache[4] ?? Decode(4, 84, 48);
        public static string String5() => Cache[5] ?? Decode(5, 132, 12);
        public static string String6() => Cache[6] ?? Decode(6, 144, 12);
        public static string String7() => Cache[7] ?? Decode(7, 156, 26);
        public static string String8() => Cache[8] ?? Decode(8, 182, 25);
        public static string String9() => Cache[9] ?? Decode(9, 207, 56);
        public static string String10() => Cache[10] ?? Decode(10, 263, 36);
        public static string String11() => Cache[11] ?? Decode(11, 299, 4);
        public static string String12() => Cache[12] ?? Decode(12, 303, 31);
        public static string String13() => Cache[13] ?? Decode(13, 334, 31);
        public static string String14() => Cache[14] ?? Decode(14, 365, 5);
        public static string String15() => Cache[15] ?? Decode(15, 370, 42);
        public static string String16() => Cache[16] ?? Decode(16, 412, 3);
        public static string String17() => Cache[17] ?? Decode(17, 415, 5);
        public static string String18() => Cache[18] ?? Decode(18, 420, 4);
        public static string String19() => Cache[19] ?? Decode(19, 424, 5);
        public static string String20() => Cache[20] ?? Decode(20, 429, 5);
        public static string String21() => Cache[21] ?? Decode(21, 434, 6);
        public static string String22() => Cache[22] ?? Decode(22, 440, 4);
        public static string String23() => Cache[23] ?? Decode(23, 444, 7);
        public static string String24() => Cache[24] ?? Decode(24, 451, 27);
        public static string String25() => Cache[25] ?? Decode(25, 478, 23);
        public static string String26() => Cache[26] ?? Decode(26, 501, 23);
        public static string String27() => Cache[27] ?? Decode(27, 524, 28);
        public static string String28() => Cache[28] ?? Decode(28, 552, 10);
        public static string String29() => Cache[29] ?? Decode(29, 562, 9);
        public static string String30() => Cache[30] ?? Decode(30, 571, 4);
        public static string String31() => Cache[31] ?? Decode(31, 575, 4);
        public static string String32() => Cache[32] ?? Decode(32, 579, 8);
        public static string String33() => Cache[33] ?? Decode(33, 587, 8);
        public static string String34() => Cache[34] ?? Decode(34, 595, 1);

        /// <summary>
        /// The runtime runs this once, before the first access to any member, so no accessor can
        /// ever see the unrestored bytes.
        /// </summary>
        static EncodedStrings()
        {  
            // Needs exactly 35 slots, one for each accessor from String0 through String34; a
            // smaller array would make the higher accessors throw.
            Cache = new string[35];
            Data = new byte[]{241, 226, 198, 207, 220, 206, 222, 200, 198, 239, 207, 194, 199, 211, 193, 248, 154, 242, 214, 208, 202, 159, 245, 211, 212, 193, 209, 195, 211, 211, 248, 218, 233, 234, 252, 236, 160, 161, 162, 173, 193, 226, 237, 228, 244, 230, 200, 234, 249, 250, 236, 240, 241, 241, 199, 230, 162, 238, 188, 177, 237, 166, 233, 185, 202, 144, 218, 148, 194, 207, 151, 222, 159, 190, 200, 154, 214, 154, 200, 197, 129, 202, 133, 208, 165, 215, 135, 205, 143, 223, 208, 138, 199, 138, 221, 217, 234, 227, 179, 251, 179, 227, 236, 182, 241, 190, 233, 237, 230, 239, 191, 241, 167, 247, 248, 162, 235, 162, 245, 241, 242, 251, 171, 231, 171, 251, 244, 174, 29, 86, 1, 116, 109, 78, 65, 72, 80, 66, 115, 72, 92, 66, 30, 5, 22, 27, 110, 92, 76, 75, 85, 94, 87, 64, 10, 17, 127, 89, 66, 84, 102, 98, 108, 41, 124, 106, 127, 101, 99, 115, 101, 33, 98, 110, 105, 96, 116, 104, 113, 118, 112, 108, 85, 115, 100, 114, 124, 120, 114, 55, 121, 116, 30, 25, 1, 17, 78, 11, 5, 0, 7, 13, 19, 8, 9, 9, 23, 62, 41, 24, 10, 28, 27, 17, 49, 28, 2, 46, 150, 209, 207, 145, 249, 219, 175, 195, 206, 161, 240, 231, 171, 195, 197, 165, 216, 225, 163, 247, 192, 127, 122, 61, 42, 54, 51, 127, 39, 109, 47, 115, 36, 62, 118, 127, 47, 100, 215, 135, 136, 210, 156, 210, 133, 246, 241, 192, 210, 196, 195, 201, 233, 196, 202, 230, 152, 92, 4, 43, 91, 41, 26, 86, 1, 62, 83, 14, 33, 93, 37, 13, 109, 1, 37, 105, 25, 61, 100, 14, 46, 239, 243, 235, 232, 96, 42, 33, 125, 54, 38, 123, 36, 16, 119, 3, 28, 119, 1, 55, 114, 38, 127, 14, 120, 97, 11, 86, 90, 153, 135, 155, 148, 148, 148, 130, 1, 85, 64, 30, 87, 65, 26, 71, 113, 24, 98, 127, 22, 102, 86, 17, 71, 96, 47, 68, 104, 44, 68, 111, 184, 168, 186, 183, 181, 179, 163, 183, 173, 189, 191, 183, 155, 182, 178, 176, 174, 134, 143, 243, 57, 68, 105, 50, 110, 115, 206, 147, 166, 9, 89, 70, 72, 89, 74, 3, 10, 1, 78, 66, 77, 66, 82, 79, 24, 221, 134, 178, 217, 177, 139, 218, 181, 188, 100, 82, 80, 114, 120, 110, 109, 103, 76, 99, 121, 104, 64, 111, 97, 98, 109, 80, 108, 108, 110, 126, 65, 124, 114, 115, 115, 106, 81, 106, 113, 127, 91, 118, 115, 112, 4, 31, 9, 60, 0, 6, 24, 20, 61, 42, 14, 7, 20, 6, 22, 0, 30, 55, 23, 26, 31, 11, 25, 34, 54, 22, 6, 24, 21, 18, 33, 27, 35, 63, 49, 22, 7, 33, 42, 63, 35, 49, 37, 37, 10, 40, 39, 36, 46, 62, 7, 21, 10, 10, 50, 52, 38, 42, 15, 24, 56, 49, 38, 52, 216, 206, 204, 229, 193, 204, 205, 217, 199, 252, 240, 245, 243, 201, 205, 209, 195, 228, 241, 215, 216, 205, 221, 207, 215, 215, 252, 222, 213, 214, 192, 208, 213, 221, 237, 251, 253, 230, 227, 227, 214, 192, 160, 209, 231, 244, 247, 201, 160, 187, 180, 185, 206, 254, 239, 238, 194, 169, 176, 189, 182, 197, 203, 185, 202, 189, 183, 189, 173, 207, 160, 130, 131, 135, 192, 181, 165, 199, 173, 139, 147, 143, 216, 150};
            // The XOR is done in int arithmetic, and the byte cast keeps only the low 8 bits, so
            // only the low byte of an index above 255 has any effect. XOR undoes itself, so
            // running this loop a second time would bring back the stored form.
            for (int i = 0; i < Data.Length; i++) Data[i] = (byte)(Data[i] ^ i ^ 170);
        }
    }

}
