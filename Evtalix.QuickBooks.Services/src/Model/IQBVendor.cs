namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// Vendor; kept among the session's employees, so it is an employee too.
    /// </summary>
    public interface IQBVendor : IQBEmployee
    {
    }
}
