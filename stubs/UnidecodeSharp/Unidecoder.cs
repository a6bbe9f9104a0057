// Stands in for BinaryAnalysis.UnidecodeSharp (not served here): its Unidecode() extension.
// AnyAscii 0.3.3, the served transliterator, targets netcoreapp3.0 only (it needs System.Text.Rune),
// so this folds Latin letters to ASCII itself: compatibility decomposition, combining marks dropped,
// and the letters that do not decompose mapped by the table below. Other characters stay as they are.
using System.Globalization;
using System.Text;

namespace BinaryAnalysis.UnidecodeSharp
{
    public static class Unidecoder
    {
        private const string Letters = "ßæÆøØœŒđĐłŁþÞðÐıĸ";
        private static readonly string[] Ascii = { "ss", "ae", "AE", "o", "O", "oe", "OE", "d", "D", "l", "L", "th", "TH", "d", "D", "i", "q" };

        public static string Unidecode(this string input)
        {
            var result = new StringBuilder(input.Length);
            foreach (var c in input.Normalize(NormalizationForm.FormKD))
            {
                var i = Letters.IndexOf(c);
                if (i >= 0) result.Append(Ascii[i]);
                else if (CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark) result.Append(c);
            }
            return result.ToString().Normalize(NormalizationForm.FormC);
        }
    }
}
