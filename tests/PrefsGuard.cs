using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// Every locator and expiry check reads and writes the stored prefs; one test at a time keeps the
// locator's own check and the test's check on the same stored values.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace evveNex.CALRAREX.Tests
{
    /// <summary>
    /// Puts the stored prefs file back as it was when the test run ends.
    /// </summary>
    static class PrefsGuard
    {
        static readonly string FilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".unity-playerprefs.json");

        [ModuleInitializer]
        internal static void Keep()
        {
            byte[] saved = File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : null;
            AppDomain.CurrentDomain.ProcessExit += (_, _) =>
            {
                if (saved == null) File.Delete(FilePath);
                else File.WriteAllBytes(FilePath, saved);
            };
        }
    }
}
