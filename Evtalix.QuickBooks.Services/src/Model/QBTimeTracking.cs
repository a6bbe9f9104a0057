/*
 * A time-entry model that raises PropertyChanged only on real changes, comparing strings ordinally
 * and objects by reference. It validates through a column-name indexer and an Error property.
 * Employee and Job reject null. Setting Job also notifies CustomerName, which is read through
 * Job.Customer. The only validation rule makes ItemService required when the entry is billable.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using JetBrains.Annotations;

namespace Evtalix.QuickBooks.Services.Model
{
    public class QBTimeTracking : QBObject, IQBTimeTracking
    {
        public QBTimeTracking()
        {
        }

        private string _notes;

        [NotNull]
        public string Notes
        {
            get { return _notes; }
            set
            {
                // Ordinal comparison means a change of letter case alone counts as a change and
                // raises the event.
                if (string.Equals(_notes, value, StringComparison.Ordinal)) return;
                _notes = value;
                OnPropertyChanged("Notes");
            }
        }

        private bool _isBillable;

        public bool IsBillable
        {
            get { return _isBillable; }
            set
            {
                if (_isBillable == value) return;
                _isBillable = value;
                // Billable status feeds the ItemService validation, so listeners bound to
                // "ItemService" are told as well as those bound to IsBillable.
                OnPropertyChanged("ItemService");
                OnPropertyChanged("IsBillable");
            }
        }

        private IQBEmployee _employee;

        [Required]
        [NotNull]
        public IQBEmployee Employee
        {
            get { return _employee; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                // Comparison is by reference, so an equal but distinct employee object still
                // replaces the value and raises the event.
                if (ReferenceEquals(_employee, value)) return;
                _employee = value;
                OnPropertyChanged("Employee");
            }
        }

        private IQBJob _job;

        [NotNull]
        [Required]
        public IQBJob Job
        {
            get { return _job; }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");

                if (ReferenceEquals(_job, value)) return;
                _job = value;
                // CustomerName is derived from Job, so its listeners have to refresh whenever Job
                // changes.
                OnPropertyChanged("CustomerName");
                OnPropertyChanged("Job");
            }
        }

        private IQBItem _itemService;

        public IQBItem ItemService
        {
            get { return _itemService; }
            set
            {
                if (ReferenceEquals(_itemService, value)) return;
                _itemService = value;
                OnPropertyChanged("Item");
                OnPropertyChanged("ItemService");

            }
        }

        private TimeSpan _duration;

        public TimeSpan Duration
        {
            get { return _duration; }
            set
            {
                if (_duration.Equals(value))
                    return;

                _duration = value;
                OnPropertyChanged("Duration");
            }
        }

        public override string ToString()
        {
            // TotalHours is fractional, so 90 minutes shows as 1.5 hours. A null Job gives an
            // empty prefix.
            return string.Format("{0} [{1}h]", Job != null ? Job.ToString() : "", Duration.TotalHours);
        }


        /// <summary>
        /// Reading the indexer also sets Error, so Error reflects the last column checked; checking
        /// any other column clears it.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // ItemService is required only for billable entries; a non-billable entry without
                // an item passes.
                if (columnName == "ItemService" && ItemService == null && IsBillable)
                {
                    Error = "The Item Service it's required field";
                    return Error;
                }
                Error = null;
                return null;
            }
        }

        string _error;

        public string  Error 
        {
            get { return _error; }
            // Error changes only as a side effect of reading the indexer.
            private set
            {
                if (string.Equals(_error, value, StringComparison.Ordinal)) return;
                _error = value;
                OnPropertyChanged("Error");
            }
        }

        public override string CustomerName
        {
            get
            {
                // Requires both Job and Job.Customer to be set; otherwise this getter throws.
                return Job.Customer.Name;
            }
        }

        #region [INotify property changed implementation]

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            // Copying the handler to a local keeps the null check and the call on the same
            // delegate, even if a subscriber detaches in between.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion [INotify property changed implementation]
    }
}
