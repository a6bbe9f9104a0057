using System.Windows;
using Evtalix.QuickBooks.App.ViewModels.Connection;

namespace Evtalix.QuickBooks.App.Views.Connection
{
    public partial class EPConnectionView
    {
        public EPConnectionView()
        {
            InitializeComponent();
        }

        // A PasswordBox cannot be bound: the stored password is shown once loaded, and each change is written back.
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            PasswordBox.Password = (DataContext as EPConnectionViewModel)?.Password ?? string.Empty;
        }

        private void OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is EPConnectionViewModel model) model.Password = PasswordBox.Password;
        }
    }
}
