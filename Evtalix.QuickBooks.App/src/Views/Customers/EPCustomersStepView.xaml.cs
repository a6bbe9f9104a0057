/*
 * Customers step view code-behind; the constructor only loads its XAML.
 */
namespace Evtalix.QuickBooks.App.Views.Customers
{
    public partial class EPCustomersStepView
    {
        public EPCustomersStepView()
        {
            InitializeComponent();
        }
    }
}
