/*
 * Holds session connection settings built on QBFC types, with a shared static default instance.
 * The string properties reject null when set, but a new instance leaves them null until they are
 * assigned. IsLaunchUI can be changed only through SetIsLaunchUI, which keeps ConnectionType in
 * step with it.
 */
using System;
using Evtalix.QuickBooks.Services.SessionFramework;
using QBFC12Lib;
using JetBrains.Annotations;

namespace Evtalix.QuickBooks.Services
{
    public class QBSettings : IQBSettings
    {
        /// <summary>
        /// Every caller of Default gets this single instance. Its setters are public, so a change
        /// made through Default is seen everywhere. It launches the UI, uses the local launch-UI
        /// connection type and sets a one-minute Timeout.
        /// </summary>
        private static readonly IQBSettings _defaultInstance = new QBSettings()
        {
            AppName = "Easy Projects To QuickBooks Connector",
            AppId = "APP_ID_PLACEHOLDER",
            IsLaunchUI = true,
            ConnectionType = ENConnectionType.ctLocalQBDLaunchUI,
            SessionMode = ENOpenMode.omDontCare,
            Edition = ENEdition.edUS,
            PersonalDataPref = ENPersonalDataPrefType.pdptRequired,
            UnattendedModePref = ENUnattendedModePrefType.umptOptional,
            QBFile = string.Empty,
            Timeout = TimeSpan.FromMinutes(1)
        };

        private string _appName;
        private string _appId;

        public static IQBSettings Default
        {
            get { return _defaultInstance; }
        }

        [NotNull]
        public string AppName
        {
            get { return _appName; }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _appName = value; 
            }
        }

        [NotNull]
        public string AppId
        {
            get { return _appId; }
            set 
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _appId = value; 
            }
        }

        /// <summary>
        /// The private setter is reachable inside the class, which is why the default instance's
        /// object initializer can assign it.
        /// </summary>
        public bool IsLaunchUI
        {
            get; private set;
        }

        public ENConnectionType ConnectionType
        {
            get; set;
        }

        public ENOpenMode SessionMode
        {
            get; set;
        }

        public ENEdition Edition
        {
            get; set;
        }

        public ENPersonalDataPrefType PersonalDataPref
        {
            get; set;
        }

        public ENUnattendedModePrefType UnattendedModePref
        {
            get; set;
        }

        private string _qbFile;

        [NotNull]
        public string QBFile
        {
            get { return _qbFile; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                _qbFile = value;
            }
        }

        public TimeSpan Timeout
        {
            get;
            set;
        }

        /// <summary>
        /// Passing true selects ctLocalQBDLaunchUI and false selects ctLocalQBD. A later direct
        /// write to ConnectionType is not reflected back into IsLaunchUI.
        /// </summary>
        public void SetIsLaunchUI(bool isLaunchUI)
        {
            IsLaunchUI = isLaunchUI;
            ConnectionType = isLaunchUI ? ENConnectionType.ctLocalQBDLaunchUI : ENConnectionType.ctLocalQBD;
        }
    }
}
