namespace Evtalix.QuickBooks.App.Views.TimeEntries
{
    /// <summary>
    /// The view of the FinishStepViewModel: the shared FinishStepViewBase layout.
    /// </summary>
    public class FinishStepView : FinishStepViewBase
    {
    }
}
