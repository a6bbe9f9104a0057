using Caliburn.Micro;

namespace Evtalix.Framework.Ui.Helpers
{
    /// <summary>
    /// Screen that the app's view models and the designers' placeholder steps derive from.
    /// </summary>
    public class ViewModelBase : Screen
    {
    }
}
