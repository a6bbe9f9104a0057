/*
 * Converts an ENEdition value into its short code string.
 */
namespace Evtalix.QuickBooks.Services.SessionFramework {
    internal static class QBEditionExtension {
        public static readonly string[] codes = new string[] {
                "US",
                "CA",
                "UK"};
        
        public static string GetEditionString(this ENEdition ed) {
            // The enum value is used as an index into codes, so edCA (1) gives "CA".
            return codes[(int)(ed)];
        }
    }
}
