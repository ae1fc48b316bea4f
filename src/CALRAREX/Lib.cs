using evveNex.CALRAREX;

namespace 욜
{
    /// <summary>
    /// Accessors of the hidden strings that InfraredLocate reads, each over one EncodedStrings entry.
    /// </summary>
    internal static class Lib
    {
        internal static class n
        {
            internal static string 욜() => EncodedStrings.String0();
            internal static string 욽() => EncodedStrings.String1();
        }
    }
}
