using Evtalix.QuickBooks.Services.Properties;
using System;
using System.ComponentModel.DataAnnotations;

namespace Evtalix.QuickBooks.Services.Model
{
    public static class QBObjectExtension
    {
        /// <summary>
        /// Get default reason of an QBObject status
        /// </summary>
        /// <param name="status">object to get reason from</param>
        public static string GetDefaultStatusReason(this QBObjectStatus status)
        {
            // Each status maps to its own resource text; any value not listed falls through to the
            // Undefined text instead of throwing.
            if (status == QBObjectStatus.Exists)
                return Resources.QBObjectStatus_Exists;
            else if (status == QBObjectStatus.New)
                return Resources.QBObjectStatus_New;
            else if (status == QBObjectStatus.Created)
                return Resources.QBObjectStatus_Created;
            else if (status == QBObjectStatus.Canceled)
                return Resources.QBObjectStatus_Canceled;
            else if (status == QBObjectStatus.Skip)
                return Resources.QBObjectStatus_Skip;
            else if (status == QBObjectStatus.NotSupported)
                return Resources.QBObjectStatus_NotSupported;
            else if (status == QBObjectStatus.Successfully)
                return Resources.QBObjectStatus_Succesfully;
            else if (status == QBObjectStatus.Update)
                return Resources.QBObjectStatus_Update;
            else if (status == QBObjectStatus.Updated)
                return Resources.QBObjectStatus_Updated;
            else if (status == QBObjectStatus.Error)
                return Resources.QBObjectStatus_Error;
            else
                return Resources.QBObjectStatus_Undefined;
        }

        /// <summary>
        /// Escape QB name to keep valid name
        /// </summary>
        /// <param name="name">text to escape</param>
        public static string EscapeNameForQB(this string name)
        {
            // Replace runs before Trim, so a colon at either end is trimmed with the spaces, e.g.
            // " A:B: " gives "A B". A null name throws here.
            return name.Replace(':',' ').Trim();
        }
    }
}
