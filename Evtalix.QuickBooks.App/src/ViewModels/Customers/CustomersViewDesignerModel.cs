/*
 * A designer-only subclass that fills the conductor with three placeholder screens and activates
 * the middle one, so the layout shows a selected step.
 */
using Evtalix.Framework.Ui.Helpers;
using ReactiveUI.Xaml;

namespace Evtalix.QuickBooks.App.ViewModels.Customers
{
    public class CustomersViewDesignerModel : CustomersViewModel
    {
        // ReSharper disable once UnusedMember.Global
        public CustomersViewDesignerModel()
        {
            Items.Add(new ViewModelBase { DisplayName = "Connection" });
            Items.Add(new ViewModelBase { DisplayName = "Data" });
            Items.Add(new ViewModelBase { DisplayName = "Preview" });

            ActivateItem(Items[1]);
        }
    }
}
