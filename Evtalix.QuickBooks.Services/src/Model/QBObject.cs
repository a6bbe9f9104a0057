namespace Evtalix.QuickBooks.Services.Model
{
    using System;
    using System.ComponentModel.DataAnnotations;
    using QBServices.Contracts;
    using QBServices.Responses;

    /// <summary>
    /// QBObject is a common set of attributes for all QuickBooks objects.
    /// </summary>
    [Serializable]
    public class QBObject : IQBObject
    {
        /// <summary>
        /// Starts as Undefined, so setting any other status the first time fills in its default
        /// reason.
        /// </summary>
        private QBObjectStatus _status = QBObjectStatus.Undefined;

        private string _fullName;
        private string _listId;
        private string _editSequence;
        private DateTime _timeCreated;
        private DateTime _timeModified;
        private Guid _externalGuid;
        private string _statusReason;

        /// <summary>
        /// FullName starts empty rather than null because its getter throws on null.
        /// </summary>
        public QBObject()
        {
            FullName = string.Empty;
        }

        /// <summary>
        /// Unique string identifier from Quickbooks. 
        /// </summary>
        /// <remarks>
        ///    FullName length must be between 0 and 32767 characters. The remaining characters are reserved for identifiers added internally by QuickBooks Point of Sale when QuickBooks Point of Sale has to break down the FullName string and “register” the individual names in its own separate tables.
        /// </remarks>
        public virtual string FullName
        {
            // The setter refuses null and the constructor sets an empty string, so this never
            // returns null.
            get
            {
                return _fullName ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String Evtalix.QuickBooks.Services.Model.QBObject::FullName()' is null.");
            }
            set
            {
                if (value == null) throw new ArgumentNullException("value", "[NullGuard] Cannot set the value of property 'System.String Evtalix.QuickBooks.Services.Model.QBObject::FullName()' to null.");

                _fullName = value;
            }
        }

        /// <summary>
        /// Unique string identifier from Quickbooks POS. Allows this item to be fetched later.
        /// </summary>
        public string ListId
        {
            get
            {
                return _listId;
            }
            set
            {
                _listId = value;
            }
        }

        /// <summary>
        /// QBObject edit sequence
        /// </summary>
        public string EditSequence
        {
            get
            {
                return _editSequence;
            }
            set
            {
                _editSequence = value;
            }
        }

        /// <summary>
        /// Type of object
        /// </summary>
        public virtual string Type
        {
            // Derived from the runtime class name with every "QB" removed, so a subclass named
            // QBCustomer gives "Customer". A "QB" elsewhere in the name is removed as well.
            get
            {
                // This follows the runtime type, so subclasses get their own name without
                // overriding.
                return GetType().Name.Replace("QB", "") ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String Evtalix.QuickBooks.Services.Model.QBObject::Type()' is null.");
            }
        }

        /// <summary>
        /// DateTime of when the object was created
        /// </summary>
        public DateTime TimeCreated
        {
            get
            {
                return _timeCreated;
            }

            set
            {
                _timeCreated = value;
            }
        }

        /// <summary>
        /// DateTime of when the object was last modified
        /// </summary>
        public DateTime TimeModified
        {
            get
            {
                return _timeModified;
            }

            set
            {
                _timeModified = value;
            }
        }

        /// <summary>
        /// GUID of external value. Used to mark records as having been imported from another system.
        /// </summary>
        public Guid ExternalGuid
        {
            get
            {
                return _externalGuid;
            }

            set
            {
                _externalGuid = value;
            }
        }

        /// <summary>
        /// Custom status set on response. NotProcessed, Success, Warning, Errors.
        /// </summary>
        public QBObjectStatus Status
        {
            get
            {
                return _status;
            }
            set
            {
                // Setting the same status again returns here, so a custom StatusReason is kept.
                if (_status == value) return;

                _status = value;
                // Any real change of status overwrites StatusReason with that status's default. To
                // keep a custom reason, set StatusReason after Status.
                StatusReason = _status.GetDefaultStatusReason();
            }
        }

        /// <summary>
        /// Reason for status when an error or warning status happens.   Error status reasons are fatal, 
        ///     while warning status reasons are sometimes informitive and sometimes indicate non-fatal concerns.
        /// </summary>
        public string StatusReason
        {
            get
            {
                return _statusReason;
            }
            set
            {
                _statusReason = value;
            }
        }

        /// <summary>
        /// Customer label for type
        /// </summary>
        public virtual string CustomerName
        {
            get
            {
                // The base class always returns empty. Subclasses override this to supply a label.
                return string.Empty;
            }
        }


        /// <summary>
        /// Object name; normally this is either the Name, FullName (or sometimes both).
        /// </summary>
        public string ObjectName
        {
            // Relies on ToString, which gives the type name unless a subclass overrides it. The
            // getter throws if an override returns null.
            get
            {
                return ToString() ?? throw new InvalidOperationException("[NullGuard] Return value of property 'System.String Evtalix.QuickBooks.Services.Model.QBObject::ObjectName()' is null.");
            }
        }

    }
}
