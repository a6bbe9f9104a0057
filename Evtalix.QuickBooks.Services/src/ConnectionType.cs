/*
 * Lists the ways a client can connect, numbered 0 to 4 to match ENConnectionType's values one for
 * one.
 */
namespace Evtalix.QuickBooks.Services {
    
    /// <summary>
    /// Connection types
    /// </summary>
    public enum ConnectionType {
        Unknown = 0,
        LocalQBD = 1,
        RemoteQBD = 2,
        LocalQBDLaunchUI = 3,
        RemoteQBOE = 4,
    }
}
