/*
 * License view code-behind; the constructor only loads its XAML layout.
 */
namespace Evtalix.Framework.Ui.Views.Common
{
    public partial class LicenseView
    {
        public LicenseView()
        {
            InitializeComponent();
        }
    }
}
