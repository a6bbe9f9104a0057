/*
 * Shared finish-step layout that each wizard's FinishStepView subclasses; it loads XAML.
 */
namespace Evtalix.QuickBooks.App.Views
{
    public partial class FinishStepViewBase
    {
        public FinishStepViewBase()
        {
            InitializeComponent();
        }
    }
}
