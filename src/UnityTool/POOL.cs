/*
 * Names entries of EncodedStrings: each method returns one entry and reads it through
 * EncodedStrings on every call, since nothing is cached in this class. The expiry test uses three
 * of them as PlayerPrefs keys. PlayerPrefs here keep their values between runs, so a method must
 * keep returning the same entry for stored values to be found again.
 */
using evveNex.CALRAREX;

namespace evveNex.UnityTool
{
    /// <summary>
    /// Accessors of the hidden strings, each over one EncodedStrings entry.
    /// </summary>
    internal static class POOL
    {
        internal static string SZttcN9Gi7q() => EncodedStrings.String8();
        internal static string YWtJNLvfGPQE() => EncodedStrings.String11();
        internal static string el8J6HlMzo7c() => EncodedStrings.String12();
        internal static string _0LH9WjG7hsR9() => EncodedStrings.String13();
        internal static string OIB8ijSOCx8t() => EncodedStrings.String14();
        internal static string HFt14dbzdsoV() => EncodedStrings.String15();
        internal static string UMjgJBSr26iq() => EncodedStrings.String16();
        internal static string CbxT90mb9rNf() => EncodedStrings.String17();
        internal static string Ye2Ve5zvHGEC() => EncodedStrings.String18();
        internal static string mmKoOGGOLn4U() => EncodedStrings.String19();
        internal static string cb14XlCBZGaD() => EncodedStrings.String20();
        internal static string kMvQBW64cbbR() => EncodedStrings.String21();
        internal static string OARgYd0uLLtt() => EncodedStrings.String22();
        internal static string f8Pb8U05WuCS() => EncodedStrings.String23();
        internal static string SBpA07tvS4Wq() => EncodedStrings.String24();
        /// <summary>
        /// ExpiryTests reads the stored int code under this key. Under the next two keys it reads
        /// the last-run and first-run dates, each passed to DateTime.Parse. PlayerPrefs gives an
        /// empty string for a missing key, and DateTime.Parse rejects an empty string.
        /// </summary>
        internal static string OoP6eNOmiyuS() => EncodedStrings.String25();
        internal static string qIY3SUg0KUxu() => EncodedStrings.String26();
        internal static string Fh5FQOOGe0uO() => EncodedStrings.String27();
        internal static string pX2Hm8xxjT0U() => EncodedStrings.String28();
        internal static string WCTyNJhIcihs() => EncodedStrings.String29();
        internal static string rvpGOSAFgBMw() => EncodedStrings.String30();
        internal static string PquZrWITk10u() => EncodedStrings.String31();
        internal static string EvxSWdBBfFGf() => EncodedStrings.String32();
        internal static string sYQYUzqoJNzA() => EncodedStrings.String33();
        internal static string fCInaQ1Rnl9M() => EncodedStrings.String34();
    }
}
