/*
 * Fills the QuickBooks connection step with fixed sample values, an open session and all three
 * commands shown, without any services.
 */
namespace Evtalix.QuickBooks.App.ViewModels.Connection
{
    public class QBConnectionDesignViewModel : QBConnectionViewModel
    {
        public QBConnectionDesignViewModel()
        {
            QBVersion = "2013";
            QBEditions = "PRO";
            ShowConnectCommand = true;
            ShowDisconnectCommand = true;
            ShowNextCommand = true;
            IsSessionOpen = true;
        }
    }
}
