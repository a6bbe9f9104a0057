/*
 * Builds the program's object graph by hand. The event aggregator, QuickBooks session, both
 * settings managers and the Easy Projects connection are created once and handed to every view
 * model, so the three import sections share the same connections and messages. Dialog view models
 * are created on demand through Caliburn's IoC.GetInstance, and the shell receives the toolbar,
 * footer, dashboard and the three sections.
 */
using System;
using System.Collections.Generic;
using Caliburn.Micro;
using Caliburn.Micro.Extras;
using Evtalix.Framework.Common;
using Evtalix.Framework.Ui.ViewModels.Common;
using Evtalix.QuickBooks.App.Properties;
using Evtalix.QuickBooks.App.ViewModels;
using Evtalix.QuickBooks.App.ViewModels.Connection;
using Evtalix.QuickBooks.App.ViewModels.Customers;
using Evtalix.QuickBooks.App.ViewModels.TimeEntries;
using Evtalix.QuickBooks.App.ViewModels.Users;
using Evtalix.QuickBooks.Services;
using Evtalix.Services;

namespace Evtalix.QuickBooks.App
{
    /// <summary>
    /// Creates the program's classes and joins them; the start shows the shell it returns.
    /// </summary>
    public static class AppBootstrapper
    {
        public static ShellViewModel CreateShell(IWindowManager windowManager, ILicenseService licenseService)
        {
            // A message published by one view model reaches the others only because each holds
            // this same instance.
            var events = new EventAggregator();
            var qbSession = new QBSession(QBSettings.Default);
            var settingsManager = new SettingsManager();
            var qbSettingsManager = new QBSettingsManager();
            var connection = new EasyProjectsConnection(settingsManager);
            var messageService = new MessageService();
            var softwareService = new SoftwareService();

            var dialogs = new Dictionary<Type, Func<object>>
            {
                { typeof(AboutViewModel), () => new AboutViewModel(softwareService) },
                { typeof(HelpViewModel), () => new HelpViewModel() },
                { typeof(LicenseViewModel), () => new LicenseViewModel(licenseService) },
                { typeof(ReportABugViewModel), () => new ReportABugViewModel() }
            };
            // Each call creates a new dialog view model; asking for a type missing from the
            // dictionary throws KeyNotFoundException.
            IoC.GetInstance = type => dialogs[type]();

            // Each section gets its own connection view models, but they all wrap the same
            // connection and qbSession, so connecting in one section connects every section.
            var timeEntries = new TimeEntriesViewModel(events)
            {
                EPConnectionViewModel = new EPConnectionViewModel(connection, events, settingsManager),
                QBConnectionViewModel = new QBConnectionViewModel(qbSession, events, qbSettingsManager),
                EPTreeViewStepViewModel = new EPTreeViewStepViewModel(connection, qbSession, events, licenseService, qbSettingsManager),
                PreviewStepViewModel = new PreviewStepViewModel(qbSession, messageService, events),
                FinishStepViewModel = new ViewModels.TimeEntries.FinishStepViewModel(events, qbSession),
                NotificationsViewModel = new NotificationsViewModel()
            };
            // Built the same way as the time-entries section, with a users step in place of the
            // tree and preview steps.
            var users = new UsersViewModel(connection, qbSession, events)
            {
                EPConnectionViewModel = new EPConnectionViewModel(connection, events, settingsManager),
                QBConnectionViewModel = new QBConnectionViewModel(qbSession, events, qbSettingsManager),
                EPUsersStepViewModel = new EPUsersStepViewModel(connection, qbSession, messageService, events, licenseService),
                FinishStepViewModel = new ViewModels.Users.FinishStepViewModel(events, qbSession),
                NotificationsViewModel = new NotificationsViewModel()
            };
            // Like the users section, with a customers step.
            var customers = new CustomersViewModel(connection, qbSession, messageService, events)
            {
                EPConnectionViewModel = new EPConnectionViewModel(connection, events, settingsManager),
                QBConnectionViewModel = new QBConnectionViewModel(qbSession, events, qbSettingsManager),
                EPCustomersStepViewModel = new EPCustomersStepViewModel(connection, qbSession, messageService, events, licenseService),
                FinishStepViewModel = new ViewModels.Customers.FinishStepViewModel(events, qbSession),
                NotificationsViewModel = new NotificationsViewModel()
            };

            // The sections are passed in the order time entries, users, customers.
            return new ShellViewModel(events,
                new ToolbarViewModel(events, windowManager),
                new FooterViewModel(softwareService),
                new DashboardViewModel(events, licenseService, windowManager),
                timeEntries, users, customers);
        }
    }
}
