/*
 * Reads the local QuickBooks installation from the registry to report its version year and
 * editions. Both public methods use one version key. That key is found only when the QuickBooks
 * key under HKLM has exactly one subkey; otherwise each method returns fixed text. Errors are
 * logged if error logging is enabled, then rethrown unchanged.
 */
using System.Linq;
using Microsoft.Win32;
using NLog;

namespace Evtalix.QuickBooks.Services
{
    public class QBInfoHelper
    {
        private static readonly Logger AnotarLogger = LogManager.GetLogger(typeof(QBInfoHelper).FullName);

        public static string GetQBVersion()
        {
            try
            {
                // The version code is the last segment of the key's full path. For example, a key
                // ending in "\23.0" gives "23.0", which maps to "2013".
                using(var registryKey = GetQBRegistryKey())
                    return registryKey != null ? GetQBVersionByCode(registryKey.Name.Split('\\').Last()) : "QB not installed";
            }
            catch(System.Exception ex)
            {
                if(AnotarLogger.IsErrorEnabled)
                    AnotarLogger.ErrorException("Exception occurred in 'String GetQBVersion()'. ", ex);
                throw;
            }
        }

        public static string GetQBEditions()
        {
            try
            {
                // Editions are the version key's subkey names in upper case, joined by ", ". For
                // example, subkeys "x" and "y" give "X, Y".
                using(var registryKey = GetQBRegistryKey())
                    return registryKey != null ? string.Join(", ", registryKey.GetSubKeyNames().Select(s => s.ToUpper())) : "Unknown";
            }
            catch(System.Exception ex)
            {
                if(AnotarLogger.IsErrorEnabled)
                    AnotarLogger.ErrorException("Exception occurred in 'String GetQBEditions()'. ", ex);
                throw;
            }
        }

        private static RegistryKey GetQBRegistryKey()
        {
            // The parent key is disposed here, and the subkey opened from it is returned for the
            // caller to dispose.
            using(var qbKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Intuit\QuickBooks"))
            {
                // With zero or several version subkeys, the result is null, which callers report
                // as not installed or unknown.
                return qbKey != null && qbKey.SubKeyCount == 1 ? qbKey.OpenSubKey(qbKey.GetSubKeyNames()[0]) : null;
            }
        }

        private static string GetQBVersionByCode(string code)
        {
            // A code without a matching case, such as "14.0", falls through and is returned
            // upper-cased as it is.
            switch(code.ToUpper())
            {
                case "23.0":
                    return "2013";

                case "22.0":
                    return "2012";

                case "21.0":
                    return "2011";

                case "20.0":
                    return "2010";

                case "19.0":
                    return "2009";

                case "18.0":
                    return "2008";

                case "17.0":
                    return "2007";

                case "16.0":
                    return "2006";

                case "15.0":
                    return "2005";

                case "13.0":
                    return "2004";

                case "12.0":
                    return "2003";

                case "10.0":
                    return "2002";

                case "9.0":
                    return "2001";

                case "8.0":
                    return "2000";

                case "7.0":
                    return "1999";
            }
            return code.ToUpper();
        }
    }
}
