namespace Evtalix.QuickBooks.App.Views.TimeEntries
{
    /// <summary>
    /// The view of the TimeEntriesViewModel: the shared WizardView layout.
    /// </summary>
    public class TimeEntriesView : WizardView
    {
    }
}
