/*
 * Users step view code-behind; the constructor only loads its XAML layout.
 */
namespace Evtalix.QuickBooks.App.Views.Users
{
    public partial class EPUsersStepView
    {
        public EPUsersStepView()
        {
            InitializeComponent();
        }
    }
}
