// Stand-in for Caliburn.Micro's View.Model attached property: shows a child view model's view in a ContentControl.
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class View
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(OnModelChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        /// <summary>
        /// The control's content becomes the model's view, found by the window manager's name rule,
        /// with the model as its DataContext; no model, no content.
        /// </summary>
        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = e.NewValue == null ? null : WindowManager.CreateView(e.NewValue);
            if (view is FrameworkElement element) element.DataContext = e.NewValue;
            ((ContentControl)d).Content = view;
        }
    }
}
