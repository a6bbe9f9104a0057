/*
 * Defines the finish step as FinishStepViewModelBase with both dependencies required. The base
 * constructor runs before these null checks, so it receives a null argument before
 * ArgumentNullException is thrown here.
 */
using System;
using Evtalix.QuickBooks.Services;
using Caliburn.Micro;
using NullGuard;

namespace Evtalix.QuickBooks.App.ViewModels.TimeEntries
{
    public class FinishStepViewModel : FinishStepViewModelBase
    {
        public FinishStepViewModel([AllowNull] IEventAggregator eventAggregator, [AllowNull] IQBSession qbSession)
            : base(eventAggregator, qbSession)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator", "[NullGuard] eventAggregator is null.");
            }
            if (qbSession == null)
            {
                throw new ArgumentNullException("qbSession", "[NullGuard] qbSession is null.");
            }
        }
    }
}
