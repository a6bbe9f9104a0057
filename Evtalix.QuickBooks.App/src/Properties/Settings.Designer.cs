//------------------------------------------------------------------------------
// The class Visual Studio's settings designer generates from Settings.settings: every
// connection, QuickBooks and import setting, in user scope.
//------------------------------------------------------------------------------

namespace Evtalix.QuickBooks.App.Properties {
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string EasyProjectsRoot {
            get { return ((string)(this["EasyProjectsRoot"])); }
            set { this["EasyProjectsRoot"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string UserName {
            get { return ((string)(this["UserName"])); }
            set { this["UserName"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Password {
            get { return ((string)(this["Password"])); }
            set { this["Password"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IgnoreSslErrors {
            get { return ((bool)(this["IgnoreSslErrors"])); }
            set { this["IgnoreSslErrors"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool UseWindowsCredential {
            get { return ((bool)(this["UseWindowsCredential"])); }
            set { this["UseWindowsCredential"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string Company {
            get { return ((string)(this["Company"])); }
            set { this["Company"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDisplayCompletedProjects {
            get { return ((bool)(this["IsDisplayCompletedProjects"])); }
            set { this["IsDisplayCompletedProjects"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDisplayOnlyMyProjects {
            get { return ((bool)(this["IsDisplayOnlyMyProjects"])); }
            set { this["IsDisplayOnlyMyProjects"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDisplayCompletedTasks {
            get { return ((bool)(this["IsDisplayCompletedTasks"])); }
            set { this["IsDisplayCompletedTasks"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsDontImportTasksEndedAgo {
            get { return ((bool)(this["IsDontImportTasksEndedAgo"])); }
            set { this["IsDontImportTasksEndedAgo"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0")]
        public int DontImportTasksEndedDaysAgo {
            get { return ((int)(this["DontImportTasksEndedDaysAgo"])); }
            set { this["DontImportTasksEndedDaysAgo"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string QBFile {
            get { return ((string)(this["QBFile"])); }
            set { this["QBFile"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:01:00")]
        public System.TimeSpan QBTimeout {
            get { return ((System.TimeSpan)(this["QBTimeout"])); }
            set { this["QBTimeout"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TimeEntry_Import_DataRangeType {
            get { return ((string)(this["TimeEntry_Import_DataRangeType"])); }
            set { this["TimeEntry_Import_DataRangeType"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TimeEntry_Import_DataFrom {
            get { return ((string)(this["TimeEntry_Import_DataFrom"])); }
            set { this["TimeEntry_Import_DataFrom"] = value; }
        }
        
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string TimeEntry_Import_DataTo {
            get { return ((string)(this["TimeEntry_Import_DataTo"])); }
            set { this["TimeEntry_Import_DataTo"] = value; }
        }
    }
}
