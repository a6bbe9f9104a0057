/*
 * Time-entries preview step code-behind; the constructor only loads its XAML.
 */
namespace Evtalix.QuickBooks.App.Views.TimeEntries
{
    public partial class PreviewStepView
    {
        public PreviewStepView()
        {
            InitializeComponent();
        }
    }
}
