namespace Evtalix.QuickBooks.App.Views.Users
{
    /// <summary>
    /// The view of the FinishStepViewModel: the shared FinishStepViewBase layout.
    /// </summary>
    public class FinishStepView : FinishStepViewBase
    {
    }
}
