namespace Evtalix.QuickBooks.App.Views.Customers
{
    /// <summary>
    /// The view of the CustomersViewModel: the shared WizardView layout.
    /// </summary>
    public class CustomersView : WizardView
    {
    }
}
