/*
 * QuickBooks connection view code-behind; the constructor only loads its XAML.
 */
namespace Evtalix.QuickBooks.App.Views.Connection
{
    public partial class QBConnectionView
    {
        public QBConnectionView()
        {
            InitializeComponent();
        }
    }
}
