namespace Evtalix.QuickBooks.App.Views.TimeEntries
{
    public partial class EPTreeViewStepView
    {
        public EPTreeViewStepView()
        {
            InitializeComponent();
        }
    }
}
