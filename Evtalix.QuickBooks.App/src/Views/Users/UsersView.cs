namespace Evtalix.QuickBooks.App.Views.Users
{
    /// <summary>
    /// The view of the UsersViewModel: the shared WizardView layout.
    /// </summary>
    public class UsersView : WizardView
    {
    }
}
