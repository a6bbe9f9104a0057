namespace Evtalix.QuickBooks.Services.Model
{
    /// <summary>
    /// Other name; kept among the session's employees, so it is an employee too.
    /// </summary>
    public interface IQBOtherName : IQBEmployee
    {
    }
}
