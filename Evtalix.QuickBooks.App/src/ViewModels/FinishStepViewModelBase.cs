/*
 * Final wizard step shared by the imports: it shows the imported objects in Results and offers a
 * command back to the dashboard. The session constructor builds both commands and registers them
 * with the Notificator. Going to the dashboard disconnects the QuickBooks session first and then
 * publishes GoToDashboard through the event aggregator.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Evtalix.Framework.Ui.Helpers.Command;
using Evtalix.Model;
using Caliburn.Micro;
using Evtalix.QuickBooks.App.Helpers;
using Evtalix.QuickBooks.App.Navigation;
using Evtalix.QuickBooks.Services;
using Evtalix.QuickBooks.Services.Model;
using ReactiveUI;
using ReactiveUI.Xaml;
using NullGuard;


namespace Evtalix.QuickBooks.App.ViewModels
{
    public class FinishStepViewModelBase : StepViewModelBase
    {
        private readonly IQBSession _qbSession;
        private readonly IEventAggregator _eventAggregator;
        private IList<IQBObject> results;

        public virtual IList<IQBObject> Results
        {
            get { return this.results; }
            set
            {
                if (this.results == value)
                {
                    return;
                }
                this.results = value;
                this.NotifyOfPropertyChange("Results");
            }
        }

        private ReactiveCommand goToDashBoard;

        /// <summary>
        /// The setter rejects null, so once a command is set it can be replaced but not cleared.
        /// </summary>
        public virtual ReactiveCommand GoToDashBoardCommand
        {
            get { return this.goToDashBoard; }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (this.goToDashBoard == value)
                {
                    return;
                }
                this.goToDashBoard = value;
                this.NotifyOfPropertyChange("GoToDashBoardCommand");
            }
        }

        /// <summary>
        /// Leaves both services and both commands null.
        /// </summary>
        public FinishStepViewModelBase()
        {
        }

        public FinishStepViewModelBase(IEventAggregator eventAggregator, IQBSession qbSession)
        {
            if (eventAggregator == null)
            {
                throw new ArgumentNullException("eventAggregator");
            }
            if (qbSession == null)
            {
                throw new ArgumentNullException("qbSession");
            }
            var sw = System.Diagnostics.Stopwatch.StartNew();
            this._eventAggregator = eventAggregator;
            this._qbSession = qbSession;

            this.GoToDashBoardCommand = new ReactiveCommand();
            this.Notificator.RegisterCommand(this.GoToDashBoardCommand);
            // The session is disconnected before the dashboard event is published.
            this.GoToDashBoardCommand.Subscribe(o =>
            {
                this._qbSession.Disconnect();
                this._eventAggregator.Publish(new GoToDashboard());
            });

            // Next gets no action here, so executing it does nothing in this class; it is still
            // registered with the Notificator, like the dashboard command.
            NextCommand = new ReactiveAsyncCommand();
            Notificator.RegisterCommand(NextCommand);
            sw.Stop();
            System.Diagnostics.Debug.WriteLine("FinishStepViewModelBase.ctor " + sw.ElapsedMilliseconds + "ms");
        }
    }
}
