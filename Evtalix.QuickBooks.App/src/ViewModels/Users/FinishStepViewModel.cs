/*
 * Users finish step that passes the event aggregator and session straight to
 * FinishStepViewModelBase; its own null checks run only after the base constructor has already
 * received both.
 */
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.Services;
using Caliburn.Micro;
using System;

namespace Evtalix.QuickBooks.App.ViewModels.Users
{
	public class FinishStepViewModel : FinishStepViewModelBase
	{
		public FinishStepViewModel(IEventAggregator eventAggregator, IQBSession qbSession)
			: base(eventAggregator, qbSession)
		{
			if (eventAggregator == null)
			{
				throw new ArgumentNullException(nameof(eventAggregator));
			}
			if (qbSession == null)
			{
				throw new ArgumentNullException(nameof(qbSession));
			}
		}
	}
}
