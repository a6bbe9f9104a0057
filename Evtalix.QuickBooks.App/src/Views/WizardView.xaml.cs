/*
 * Shared wizard layout that each wizard's view subclasses; the constructor loads its XAML.
 */
namespace Evtalix.QuickBooks.App.Views
{
    public partial class WizardView
    {
        public WizardView()
        {
            InitializeComponent();
        }
    }
}
