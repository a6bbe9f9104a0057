/*
 * Customer-import finish step; it checks its two arguments for null and leaves all behavior,
 * including the dashboard command, to FinishStepViewModelBase.
 */
using System;
using Evtalix.Framework.Ui.Helpers;
using Evtalix.Model;
using Caliburn.Micro;
using Evtalix.QuickBooks.Services;
using ReactiveUI;
using ReactiveUI.Xaml;


namespace Evtalix.QuickBooks.App.ViewModels.Customers
{
    public class FinishStepViewModel : FinishStepViewModelBase
    {
        public FinishStepViewModel(IEventAggregator eventAggregator, IQBSession qbSession)
            : base(eventAggregator, qbSession)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (qbSession == null)
            {
                throw new ArgumentNullException("qbSession");
            }
        }
    }
}
