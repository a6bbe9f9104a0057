/*
 * Reads employee, vendor and other-name records from QuickBooks through QBFC queries and maps them
 * into model objects. It also adds or modifies those records with QBFC add and mod requests.
 * Public Create and Update route any IQBEmployee by runtime type to a private method for its kind.
 * That method builds one request from Session.GetRequest, passes it to DoRequestSafely, then turns
 * a Successfully status into Created or Updated. Session.Employees is a shared cache: GetEmployee
 * looks names up there and every create adds its object, so a later lookup by the same name finds
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.QuickBooks.Services.Model;
using NLog;
using QBFC12Lib;

namespace Evtalix.QuickBooks.Services.QBServices
{
    public class EmployeeService : QBService, IEmployeeService
    {
        /// <summary>
        /// Static NLog logger named after this class; the create and update methods write debug
        /// traces of the record name to it.
        /// </summary>
        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.Services.QBServices.EmployeeService");

        /// <summary>
        /// Rejects a null session; the base class receives the same session, and the methods here
        /// reach it through Session.
        /// </summary>
        public EmployeeService(IQBSession session) : base(session)
        {
            if(session == null)
                throw new ArgumentNullException(nameof(session), "[NullGuard] session is null.");
        }

        /// <summary>
        /// Runs three separate queries and concatenates their results in the order employees,
        /// vendors, other names. No de-duplication is done, so a name present in more than one list
        /// appears once per list.
        /// </summary>
        public IList<IQBEmployee> GetAll()
        {
            var retList = GetEmployees().ToList();
            retList.AddRange(from IQBEmployee vendors in GetVendors().OfType<IQBEmployee>() select vendors);
            retList.AddRange(from IQBEmployee otherNames in GetOtherNames().OfType<IQBEmployee>() select otherNames);
            return retList ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBEmployee> Evtalix.QuickBooks.Services.QBServices.EmployeeService::GetAll()' is null.");
        }

        /// <summary>
        /// Queries all employees for the listed fields and maps the response with
        /// GetEmployeesFromResponse, which returns an empty list when the response carries no
        /// employee list.
        /// </summary>
        public IList<IQBEmployee> GetEmployees()
        {
            var response = GetDataList<IEmployeeQuery>(new[] {
                "FirstName", "Name", "Email", "ExternalGUID", "ListID", "TimeCreated",
                "TimeModified", "EmployeePayrollInfo", "EditSequence"
            });
            return GetEmployeesFromResponse(response) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBEmployee> Evtalix.QuickBooks.Services.QBServices.EmployeeService::GetEmployees()' is null.");
        }

        /// <summary>
        /// Same pattern as GetEmployees for vendors; the vendor mapper marks every vendor as having
        /// payroll info.
        /// </summary>
        public IList<IQBVendor> GetVendors()
        {
            var response = GetDataList<IVendorQuery>(new[] {
                "FirstName", "Name", "Email", "ExternalGUID", "ListID", "TimeCreated",
                "TimeModified", "EmployeePayrollInfo", "EditSequence"
            });
            return GetVendorsFromResponse(response) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBVendor> Evtalix.QuickBooks.Services.QBServices.EmployeeService::GetVendors()' is null.");
        }

        /// <summary>
        /// Same pattern as GetEmployees for other names, whose mapper also marks every record as
        /// having payroll info.
        /// </summary>
        public IList<IQBOtherName> GetOtherNames()
        {
            var response = GetDataList<IOtherNameQuery>(new[] {
                "FirstName", "Name", "Email", "ExternalGUID", "ListID", "TimeCreated",
                "TimeModified", "EmployeePayrollInfo", "EditSequence"
            });
            return GetOtherNamesFromResponse(response) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBOtherName> Evtalix.QuickBooks.Services.QBServices.EmployeeService::GetOtherNames()' is null.");
        }

        /// <summary>
        /// Counts through GetDataCount for the query type without mapping any records; the two
        /// methods below do the same for vendors and other names.
        /// </summary>
        public int GetCountOfEmployees()
        {
            return GetDataCount<IEmployeeQuery>();
        }

        public int GetCountOfVendors()
        {
            return GetDataCount<IVendorQuery>();
        }

        public int GetCountOfOtherNames()
        {
            return GetDataCount<IOtherNameQuery>();
        }

        /// <summary>
        /// Trims the name and transliterates it to ASCII with Unidecode, so " José Pérez " becomes
        /// "Jose Perez". It then looks for a Session.Employees entry with that name, ignoring case
        /// under the invariant culture. On a miss it returns a new QBEmployee with status New and
        /// HasPayrollInfo true. That object is not cached or sent to QuickBooks here;
        /// GetOrCreateEmployee does both through Create.
        /// </summary>
        public IQBEmployee GetEmployee(string name)
        {
            if(name == null)
                throw new ArgumentNullException(nameof(name), "[NullGuard] name is null.");
            var newName = BinaryAnalysis.UnidecodeSharp.Unidecoder.Unidecode(name.Trim());
            var employee = (Session.Employees.FirstOrDefault(e => e.Name.Equals(newName, StringComparison.InvariantCultureIgnoreCase)))
                           ?? new QBEmployee
                           {
                               Name = newName,
                               Status = QBObjectStatus.New,
                               HasPayrollInfo = true
                           };
            return employee ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBEmployee Evtalix.QuickBooks.Services.QBServices.EmployeeService::GetEmployee(System.String)' is null.");
        }

        /// <summary>
        /// Routes by runtime type. The vendor test runs first and the other-name test second, so an
        /// object matching both interfaces takes the vendor path; anything else is sent as an
        /// employee.
        /// </summary>
        public void Create(IQBEmployee employee)
        {
            if(employee == null)
                throw new ArgumentNullException(nameof(employee), "[NullGuard] employee is null.");
            if(employee is IQBVendor)
                CreateVendor((IQBVendor)employee);
            else if(employee is IQBOtherName)
                CreateOtherName((IQBOtherName)employee);
            else
                CreateEmployee(employee);
        }

        /// <summary>
        /// Only objects with status New or Undefined are sent. Any other status, such as Exists or
        /// Created, returns without a request, so repeating the call on an object already created
        /// does nothing.
        /// </summary>
        private void CreateEmployee(IQBEmployee employee)
        {
            if (employee.Status != QBObjectStatus.New && employee.Status != QBObjectStatus.Undefined)
            {
                return;
            }
            AnotarLogger.Debug("Method: 'Void CreateEmployee(IQBEmployee)'. Line: ~111. QB CreateEmployee {0}", new object[] { employee.Name });
            var request = Session.GetRequest();
            var add = request.AppendEmployeeAddRq();

            // Splits the normalized name on single spaces: the first word is the first name, and
            // the rest, rejoined, is the last name. "Ana Maria Lopez" gives Ana and "Maria Lopez";
            // a one-word name sets only FirstName. Double spaces yield empty pieces, so "Ana
            // Lopez" builds " Lopez", which the Trim reduces to Lopez.
            var name = BinaryAnalysis.UnidecodeSharp.Unidecoder.Unidecode(employee.Name.Trim()).Split(' ');
            add.FirstName.SetValue(name[0].Trim());
            if(name.Length > 1)
            {
                var lastName = name[1];
                for(var i = 2; i < name.Length; i++)
                {
                    lastName += ' ' + name[i];
                }
                add.LastName.SetValue(lastName.Trim());
            }
            if(employee.Email != null)
                add.Email.SetValue(employee.Email);
            // When the model has payroll info and the request exposes the payroll block, the new
            // employee is set not to use time data to create paychecks.
            if(employee.HasPayrollInfo && add.EmployeePayrollInfo != null)
                add.EmployeePayrollInfo.UseTimeDataToCreatePaychecks.SetValue(ENUseTimeDataToCreatePaychecks.utdtcpDoNotUseTimeData);
            // DoRequestSafely sends the request, and the status it leaves on the object is read
            // next: Successfully becomes Created, and any other value is kept.
            DoRequestSafely(employee, request);
            employee.Status = (employee.Status == QBObjectStatus.Successfully) ? QBObjectStatus.Created : employee.Status;
            // The object joins the session cache whatever the outcome, so GetEmployee returns it
            // for the same name afterwards.
            Session.Employees.Add(employee);
        }

        /// <summary>
        /// Same steps as CreateEmployee with a vendor add request and no payroll setting; the
        /// vendor is also cached in Session.Employees.
        /// </summary>
        private void CreateVendor(IQBVendor vendor)
        {
            if (vendor.Status != QBObjectStatus.New && vendor.Status != QBObjectStatus.Undefined)
            {
                return;
            }
            AnotarLogger.Debug("Method: 'Void CreateVendor(IQBVendor)'. Line: ~149. QB CreateVendor {0}", new object[] { vendor.Name });
            var request = Session.GetRequest();
            var add = request.AppendVendorAddRq();

            var name = BinaryAnalysis.UnidecodeSharp.Unidecoder.Unidecode(vendor.Name.Trim()).Split(' ');
            add.FirstName.SetValue(name[0].Trim());
            if(name.Length > 1)
            {
                var lastName = name[1];
                for(var i = 2; i < name.Length; i++)
                {
                    lastName += ' ' + name[i];
                }
                add.LastName.SetValue(lastName.Trim());
            }
            if(vendor.Email != null)
                add.Email.SetValue(vendor.Email);
            DoRequestSafely(vendor, request);
            vendor.Status = (vendor.Status == QBObjectStatus.Successfully) ? QBObjectStatus.Created : vendor.Status;
            Session.Employees.Add(vendor);
        }

        /// <summary>
        /// Same steps as CreateVendor, but with an other-name add request.
        /// </summary>
        private void CreateOtherName(IQBOtherName otherName)
        {
            if (otherName.Status != QBObjectStatus.New && otherName.Status != QBObjectStatus.Undefined)
            {
                return;
            }
            AnotarLogger.Debug("Method: 'Void CreateOtherName(IQBOtherName)'. Line: ~184. QB CreateOtherName {0}", new object[] { otherName.Name });
            var request = Session.GetRequest();
            var add = request.AppendOtherNameAddRq();

            var name = BinaryAnalysis.UnidecodeSharp.Unidecoder.Unidecode(otherName.Name.Trim()).Split(' ');
            add.FirstName.SetValue(name[0].Trim());
            if(name.Length > 1)
            {
                var lastName = name[1];
                for(var i = 2; i < name.Length; i++)
                {
                    lastName += ' ' + name[i];
                }
                add.LastName.SetValue(lastName.Trim());
            }
            if(otherName.Email != null)
                add.Email.SetValue(otherName.Email);
            DoRequestSafely(otherName, request);
            otherName.Status = (otherName.Status == QBObjectStatus.Successfully) ? QBObjectStatus.Created : otherName.Status;
            Session.Employees.Add(otherName);
        }

        /// <summary>
        /// Returns the cached or newly built employee. Only a New object is passed to Create, so a
        /// name already in Session.Employees triggers no request. The returned object's status
        /// shows whether creation succeeded.
        /// </summary>
        public IQBEmployee GetOrCreateEmployee(string name)
        {
            if(name == null)
                throw new ArgumentNullException(nameof(name), "[NullGuard] name is null.");
            var e = GetEmployee(name);
            if(e.Status == QBObjectStatus.New)
                Create(e);
            return e ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBEmployee Evtalix.QuickBooks.Services.QBServices.EmployeeService::GetOrCreateEmployee(System.String)' is null.");
        }

        /// <summary>
        /// Routes by runtime type in the same order as Create. The mod methods have no status
        /// guard, so they send a request for any object.
        /// </summary>
        public void Update(IQBEmployee employee)
        {
            if(employee == null)
                throw new ArgumentNullException(nameof(employee), "[NullGuard] employee is null.");
            if(employee is IQBVendor)
                UpdateVendor((IQBVendor)employee);
            else if(employee is IQBOtherName)
                UpdateOtherName((IQBOtherName)employee);
            else
                UpdateEmployee(employee);
        }

        /// <summary>
        /// Changes only the email, matching the record by ListID. QuickBooks requires EditSequence
        /// to equal the record's current value, so the object should carry the values from its
        /// latest query.
        /// </summary>
        private void UpdateEmployee(IQBEmployee employee)
        {
            AnotarLogger.Debug("Method: 'Void UpdateEmployee(IQBEmployee)'. Line: ~242. QB UpdateEmployee {0}", new object[] { employee.Name });
            var request = Session.GetRequest();
            var add = request.AppendEmployeeModRq();

            add.Email.SetValue(employee.Email);
            add.EditSequence.SetValue(employee.EditSequence);
            add.ListID.SetValue(employee.ListId);
            DoRequestSafely(employee, request);
            // Successfully becomes Updated; any other status left by DoRequestSafely is kept.
            employee.Status = (employee.Status == QBObjectStatus.Successfully) ? QBObjectStatus.Updated : employee.Status;
        }

        /// <summary>
        /// Vendor counterpart of UpdateEmployee, sending only email, EditSequence and ListID.
        /// </summary>
        private void UpdateVendor(IQBVendor vendor)
        {
            AnotarLogger.Debug("Method: 'Void UpdateVendor(IQBVendor)'. Line: ~259. QB UpdateVendor {0}", new object[] { vendor.Name });
            var request = Session.GetRequest();
            var add = request.AppendVendorModRq();

            add.Email.SetValue(vendor.Email);
            add.EditSequence.SetValue(vendor.EditSequence);
            add.ListID.SetValue(vendor.ListId);
            DoRequestSafely(vendor, request);
            vendor.Status = (vendor.Status == QBObjectStatus.Successfully) ? QBObjectStatus.Updated : vendor.Status;
        }

        /// <summary>
        /// Other-name counterpart of UpdateEmployee, with the same three fields.
        /// </summary>
        private void UpdateOtherName(IQBOtherName otherName)
        {
            AnotarLogger.Debug("Method: 'Void UpdateOtherName(IQBOtherName)'. Line: ~276. QB UpdateOtherName {0}", new object[] { otherName.Name });
            var request = Session.GetRequest();
            var add = request.AppendOtherNameModRq();

            add.Email.SetValue(otherName.Email);
            add.EditSequence.SetValue(otherName.EditSequence);
            add.ListID.SetValue(otherName.ListId);
            DoRequestSafely(otherName, request);
            otherName.Status = (otherName.Status == QBObjectStatus.Successfully) ? QBObjectStatus.Updated : otherName.Status;
        }

        /// <summary>
        /// Maps an employee query response into QBEmployee objects marked Exists. If Detail is not
        /// an employee return list, the result is empty rather than null. Each field is copied only
        /// when its element is non-null, so fields the record lacks keep the model's defaults.
        /// </summary>
        private IList<IQBEmployee> GetEmployeesFromResponse(IResponse response)
        {
            var result = new List<IQBEmployee>();

            var returnList = response.Detail as IEmployeeRetList;
            if(returnList != null)
                for(var i = 0; i < returnList.Count; i++)
                {
                    var employee = new QBEmployee {
                        Status = QBObjectStatus.Exists
                    };
                    var ret = returnList.GetAt(i);

                    if(ret.Name != null)
                        employee.Name = ret.Name.GetValue();
                    if(ret.FirstName != null)
                        employee.FirstName = ret.FirstName.GetValue();
                    if(ret.Email != null)
                        employee.Email = ret.Email.GetValue();
                    // HasPayrollInfo follows whether the record has a payroll block, and the
                    // time-data flag and ClearEarnings are read only from inside that block.
                    // TimeTrackingService.Create cancels entries for employees where this flag is
                    // false.
                    var payrollInfo = ret.EmployeePayrollInfo;
                    employee.HasPayrollInfo = payrollInfo != null;
                    if(payrollInfo != null)
                    {
                        employee.HasPayrollInfo = true;
                        if(payrollInfo.IsUsingTimeDataToCreatePaychecks != null)
                            employee.IsUsingTimeDataToCreatePaychecks = payrollInfo.IsUsingTimeDataToCreatePaychecks.GetValue();
                        if(payrollInfo.OREarnings != null && payrollInfo.OREarnings.ClearEarnings != null)
                            employee.ClearEarnings = payrollInfo.OREarnings.ClearEarnings.GetValue();
                    }
                    // Guid.Parse throws FormatException on a value that is not a GUID, and the
                    // exception propagates out of the whole mapping.
                    if(ret.ExternalGUID != null)
                        employee.ExternalGuid = System.Guid.Parse(ret.ExternalGUID.GetValue());
                    if(ret.ListID != null)
                        employee.ListId = ret.ListID.GetValue();
                    if(ret.EditSequence != null)
                        employee.EditSequence = ret.EditSequence.GetValue();
                    if(ret.TimeCreated != null)
                        employee.TimeCreated = ret.TimeCreated.GetValue();
                    if(ret.TimeModified != null)
                        employee.TimeModified = ret.TimeModified.GetValue();
                    result.Add(employee);
                }

            return result;
        }

        /// <summary>
        /// Vendor form of GetEmployeesFromResponse. No payroll block is read; HasPayrollInfo is set
        /// true, so vendors pass the payroll check in TimeTrackingService.Create.
        /// </summary>
        private IList<IQBVendor> GetVendorsFromResponse(IResponse response)
        {
            var result = new List<IQBVendor>();

            var returnList = response.Detail as IVendorRetList;
            if(returnList != null)
                for(var i = 0; i < returnList.Count; i++)
                {
                    var employee = new QBVendor {
                        Status = QBObjectStatus.Exists
                    };
                    var ret = returnList.GetAt(i);

                    if(ret.Name != null)
                        employee.Name = ret.Name.GetValue();
                    if(ret.FirstName != null)
                        employee.FirstName = ret.FirstName.GetValue();
                    if(ret.Email != null)
                        employee.Email = ret.Email.GetValue();
                    employee.HasPayrollInfo = true;
                    if(ret.ExternalGUID != null)
                        employee.ExternalGuid = System.Guid.Parse(ret.ExternalGUID.GetValue());
                    if(ret.ListID != null)
                        employee.ListId = ret.ListID.GetValue();
                    if(ret.EditSequence != null)
                        employee.EditSequence = ret.EditSequence.GetValue();
                    if(ret.TimeCreated != null)
                        employee.TimeCreated = ret.TimeCreated.GetValue();
                    if(ret.TimeModified != null)
                        employee.TimeModified = ret.TimeModified.GetValue();
                    result.Add(employee);
                }

            return result;
        }

        /// <summary>
        /// Other-name form of the same mapping; it also sets HasPayrollInfo true for every record.
        /// </summary>
        private IList<IQBOtherName> GetOtherNamesFromResponse(IResponse response)
        {
            var result = new List<IQBOtherName>();

            var returnList = response.Detail as IOtherNameRetList;
            if(returnList != null)
                for(var i = 0; i < returnList.Count; i++)
                {
                    var employee = new QBOtherName {
                        Status = QBObjectStatus.Exists
                    };
                    var ret = returnList.GetAt(i);

                    if(ret.Name != null)
                        employee.Name = ret.Name.GetValue();
                    if(ret.FirstName != null)
                        employee.FirstName = ret.FirstName.GetValue();
                    if(ret.Email != null)
                        employee.Email = ret.Email.GetValue();
                    employee.HasPayrollInfo = true;
                    if(ret.ExternalGUID != null)
                        employee.ExternalGuid = System.Guid.Parse(ret.ExternalGUID.GetValue());
                    if(ret.ListID != null)
                        employee.ListId = ret.ListID.GetValue();
                    if(ret.EditSequence != null)
                        employee.EditSequence = ret.EditSequence.GetValue();
                    if(ret.TimeCreated != null)
                        employee.TimeCreated = ret.TimeCreated.GetValue();
                    if(ret.TimeModified != null)
                        employee.TimeModified = ret.TimeModified.GetValue();
                    result.Add(employee);
                }

            return result;
        }

        /// <summary>
        /// For an employee query, sets the list filter's active status to All so inactive employees
        /// are returned too. Vendor and other-name queries are not IEmployeeQuery, so the cast
        /// yields null and the null-conditional call leaves their filter unchanged.
        /// </summary>
        public override void SetListFilter<T>(ref T query)
        {
            if(query == null)
                throw new ArgumentNullException(nameof(query), "[NullGuard] query is null.");
            var requestQuery = query as IEmployeeQuery;
            requestQuery?.ORListQuery.ListFilter.ActiveStatus.SetAsString("All");
        }

        /// <summary>
        /// Compares by Name alone, ignoring case under the invariant culture. GetHashCode uses the
        /// same comparer, so items equal here hash alike in Distinct, HashSet or dictionaries. Both
        /// methods throw when a Name is null.
        /// </summary>
        public class EmployeeComparer : IEqualityComparer<IQBEmployee>
        {
            public bool Equals(IQBEmployee x, IQBEmployee y)
            {
                return x.Name.Equals(y.Name, StringComparison.InvariantCultureIgnoreCase);
            }

            public int GetHashCode(IQBEmployee obj)
            {
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.Name);
            }
        }
    }
}
