// Stand-in for Caliburn.Micro's window manager: shows a view model's view in a WPF window.
using System;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel);

        void ShowWindow(object rootModel);
    }

    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel)
        {
            return CreateWindow(rootModel, true).ShowDialog();
        }

        public virtual void ShowWindow(object rootModel)
        {
            CreateWindow(rootModel, false).Show();
        }

        /// <summary>
        /// The view, wrapped in a window unless it is one, gets the model as its DataContext; the
        /// model is activated now and closed with the window.
        /// </summary>
        protected virtual Window CreateWindow(object rootModel, bool isDialog)
        {
            var view = CreateView(rootModel);
            var window = view as Window;
            if (window == null)
            {
                window = new Window { Content = view, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner };
                if (rootModel is IScreen) window.SetBinding(Window.TitleProperty, new Binding("DisplayName"));
            }
            window.DataContext = rootModel;
            var owner = Application.Current?.MainWindow;
            if (isDialog && owner != null && owner != window && owner.IsLoaded) window.Owner = owner;
            (rootModel as IActivate)?.Activate();
            if (rootModel is IDeactivate deactivate) window.Closed += (s, e) => deactivate.Deactivate(true);
            return window;
        }

        /// <summary>
        /// A view model named "…ViewModel" has its view named "…View" in the same assembly, in the
        /// same namespace or with "ViewModels" in the namespace read as "Views". Base types are
        /// tried in turn, so a derived or proxy type finds the view of the class it extends.
        /// </summary>
        public static object CreateView(object rootModel)
        {
            for (var type = rootModel.GetType(); type != null; type = type.BaseType)
            {
                if (!type.Name.EndsWith("ViewModel")) continue;
                var name = type.FullName.Substring(0, type.FullName.Length - "Model".Length);
                var viewType = type.Assembly.GetType(name.Replace(".ViewModels.", ".Views.")) ?? type.Assembly.GetType(name);
                if (viewType != null) return Activator.CreateInstance(viewType);
            }
            throw new InvalidOperationException("No view found for " + rootModel.GetType().FullName + ".");
        }
    }
}
