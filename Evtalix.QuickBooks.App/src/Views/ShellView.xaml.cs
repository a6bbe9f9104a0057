/*
 * Shell view code-behind; the constructor only loads its XAML layout.
 */
namespace Evtalix.QuickBooks.App.Views
{
    public partial class ShellView
    {
        public ShellView()
        {
            InitializeComponent();
        }
    }
}
