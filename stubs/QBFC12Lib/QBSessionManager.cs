// Stands in for QuickBooks itself, as QBFC12's QBSessionManager reaches it: a managed session manager
// that opens the company file named in BeginSession (a small XML file, see sample-company.xml), keeps
// that company in memory for the life of the process (one per file path, never written back) and
// answers the host, query, add and mod requests of a message set from the data it holds.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Linq;

namespace QBFC12Lib
{
    public class QBSessionManager : IQBAuthPreferences
    {
        private static readonly ConcurrentDictionary<string, Company> Companies = new ConcurrentDictionary<string, Company>();
        private Company _company;
        private string _companyFileName = string.Empty;
        private bool _connected;

        public IQBAuthPreferences QBAuthPreferences
        {
            get { return this; }
        }

        /// <summary>
        /// The preference is dropped in this stub, while QBFC passes it on to the authorization
        /// QuickBooks shows for the application.
        /// </summary>
        void IQBAuthPreferences.PutUnattendedModePref(ENUnattendedModePrefType unattendedModePref)
        {
        }

        void IQBAuthPreferences.PutPersonalDataPref(ENPersonalDataPrefType personalDataPref)
        {
        }

        /// <summary>
        /// Only a flag is set: appId, appName and connectionType are ignored and the call never
        /// fails, unlike QBFC, which reaches a running QuickBooks and throws when it can't.
        /// </summary>
        public void OpenConnection2(string appId, string appName, ENConnectionType connectionType)
        {
            _connected = true;
        }

        public void CloseConnection()
        {
            _company = null;
            _connected = false;
        }

        /// <summary>
        /// openMode is ignored. An empty path throws COMException in this stub, while QBFC takes an
        /// empty path to mean the company file already open in QuickBooks.
        /// </summary>
        public void BeginSession(string qbFile, ENOpenMode openMode)
        {
            if (!_connected) throw new COMException("A connection must be opened before a session can begin.");
            if (string.IsNullOrEmpty(qbFile) || !File.Exists(qbFile))
                throw new COMException("Could not open the company file \"" + qbFile + "\": it does not exist.");

            _companyFileName = Path.GetFullPath(qbFile);
            // Every session manager that opens the same full path gets the same Company object, so
            // adds and mods made through one are seen by the others until the process ends.
            _company = Companies.GetOrAdd(_companyFileName, Company.Load);
        }

        public void EndSession()
        {
            _company = null;
        }

        public string GetCurrentCompanyFileName()
        {
            return _companyFileName;
        }

        /// <summary>
        /// The country and qbXML version are ignored, and every request is answered the same way;
        /// real QBFC builds the message set for the country and version it is given.
        /// </summary>
        public IMsgSetRequest CreateMsgSetRequest(string country, short qbXMLMajorVersion, short qbXMLMinorVersion)
        {
            return new MsgSetRequest();
        }

        /// <summary>
        /// The OnError attribute is never read: every request in the set is answered even after one
        /// fails, whereas QBFC with roeStop stops at the first error.
        /// </summary>
        public IMsgSetResponse DoRequests(IMsgSetRequest request)
        {
            if (_company == null) throw new COMException("A session must begin before requests can be sent.");
            return _company.Answer(((MsgSetRequest)request).Requests);
        }
    }

    /// <summary>One company: its lists of records, loaded from the company file.</summary>
    internal sealed class Company
    {
        private static readonly string[] Entities = { "Customer", "Employee", "Vendor", "OtherName" };
        private readonly Dictionary<string, List<Record>> _lists = new[] { "Account", "ItemService", "TimeTracking" }.Concat(Entities)
            .ToDictionary(kind => kind, kind => new List<Record>());
        private int _lastId;

        public static Company Load(string path)
        {
            var company = new Company();
            foreach (var element in XDocument.Load(path).Root.Elements())
                company.Load(element, null);
            return company;
        }

        private void Load(XElement element, string parentFullName)
        {
            var record = Parse(element);
            if (parentFullName != null) record.Fields["ParentRef"] = Record.Ref(parentFullName);
            Insert(element.Name.LocalName, record);
            foreach (var child in element.Elements(element.Name))
                Load(child, record.Text("FullName"));
        }

        private static Record Parse(XElement element)
        {
            var record = new Record(false);
            foreach (var attribute in element.Attributes())
            {
                var name = attribute.Name.LocalName;
                record.Fields[name] = name.EndsWith("Ref") ? Record.Ref(attribute.Value) : (object)new Field(attribute.Value);
            }
            foreach (var child in element.Elements().Where(child => child.Name != element.Name))
                record.Fields[child.Name.LocalName] = Parse(child);
            return record;
        }

        private void Insert(string kind, Record record)
        {
            var now = DateTime.Now;
            record.Fields[kind == "TimeTracking" ? "TxnID" : "ListID"] = new Field((++_lastId).ToString("X8") + "-1000000000");
            record.Fields["EditSequence"] = new Field(now.Ticks.ToString(CultureInfo.InvariantCulture));
            if (!record.Fields.ContainsKey("TimeCreated")) record.Fields["TimeCreated"] = new Field(now);
            record.Fields["TimeModified"] = new Field(now);
            if (kind != "TimeTracking")
            {
                var parent = record.Text("ParentRef", "FullName");
                record.Fields["FullName"] = new Field(parent == null ? record.Text("Name") : parent + ":" + record.Text("Name"));
                if (!record.Fields.ContainsKey("IsActive")) record.Fields["IsActive"] = new Field(true);
            }
            _lists[kind].Add(record);
        }

        private Record Find(string kind, string fullName)
        {
            return _lists[kind].FirstOrDefault(r => string.Equals(r.Text("FullName"), fullName, StringComparison.OrdinalIgnoreCase));
        }

        public IMsgSetResponse Answer(IEnumerable<KeyValuePair<string, object>> requests)
        {
            lock (this)
            {
                return new MsgSetResponse(requests.Select(request => Answer(request.Key, request.Value)).ToList());
            }
        }

        private IResponse Answer(string type, object request)
        {
            try
            {
                if (type == "HostQuery")
                {
                    var host = new Record(false);
                    // The host answer holds only SupportedQBXMLVersionList, with 1.0 through 12.0;
                    // QuickBooks also fills in fields such as the product name and version.
                    host.Fields["SupportedQBXMLVersionList"] = new StringList(Enumerable.Range(1, 12).Select(v => v + ".0"));
                    return new Response(0, "Info", "Status OK", host, 1);
                }
                if (type.EndsWith("Query"))
                {
                    var kind = type.Substring(0, type.Length - 5);
                    // ItemQuery is answered from the service items alone, so it never returns
                    // other kinds of item, which QuickBooks' ItemQuery does.
                    return Query(kind == "Item" ? "ItemService" : kind, (Query)request);
                }
                return type.EndsWith("Add") ? Add(type.Substring(0, type.Length - 3), ((Record)request).Copy(null))
                                            : Mod(type.Substring(0, type.Length - 3), ((Record)request).Copy(null));
            }
            catch (RequestException ex)
            {
                return new Response(ex.Code, "Error", ex.Message, null, 0);
            }
        }

        private IResponse Query(string kind, Query query)
        {
            // ActiveStatus is the only filter read: any other filter a query sets, by name, date
            // or count, is ignored, unlike QuickBooks. Time tracking entries are not filtered by
            // status at all.
            var status = query.Text("ORListQuery", "ListFilter", "ActiveStatus") ?? query.Text("ORCustomerListQuery", "CustomerListFilter", "ActiveStatus")
                         ?? query.Text("ORAccountListQuery", "AccountListFilter", "ActiveStatus") ?? "ActiveOnly";
            var found = _lists[kind].Where(r => kind == "TimeTracking" || status == "All" || r.Bool("IsActive") == (status == "ActiveOnly")).ToList();
            if (found.Count == 0) return new Response(1, "Warn", "A query request did not find a matching object in QuickBooks", null, 0);

            var include = (StringList)query.IncludeRetElementList;
            var records = found.Select(r => r.Copy(include)).ToList();
            if (kind == "ItemService") records = records.Select(Record.ItemRet).ToList();
            var detail = Equals(query.Value("metaData"), ENmetaData.mdMetaDataOnly) ? null : new RetList(records);
            return new Response(0, "Info", "Status OK", detail, found.Count);
        }

        private IResponse Add(string kind, Record record)
        {
            if (kind == "Employee")
            {
                record.Fields["Name"] = new Field(string.Join(" ", new[] { record.Text("FirstName"), record.Text("LastName") }.Where(n => n != null)));
                var paychecks = record.Value("EmployeePayrollInfo", "UseTimeDataToCreatePaychecks");
                if (paychecks != null)
                    ((Record)record.Fields["EmployeePayrollInfo"]).Fields["IsUsingTimeDataToCreatePaychecks"] = new Field(Equals(paychecks, ENUseTimeDataToCreatePaychecks.utdtcpUseTimeData));
            }
            if (kind == "TimeTracking")
            {
                Require(record, kind, "EntityRef", "Duration");
                record.Fields["IsBillable"] = new Field(Equals(record.Value("BillableStatus"), ENBillableStatus.bsBillable));
            }
            else
            {
                Require(record, kind, "Name");
            }

            CheckRef(kind, record.Text("ParentRef", "FullName"), kind);
            CheckRef(kind, record.Text("ORSalesPurchase", "SalesOrPurchase", "AccountRef", "FullName"), "Account");
            CheckRef(kind, record.Text("EntityRef", "FullName"), "Employee", "Vendor", "OtherName");
            CheckRef(kind, record.Text("CustomerRef", "FullName"), "Customer");
            CheckRef(kind, record.Text("ItemServiceRef", "FullName"), "ItemService");

            if (kind != "TimeTracking")
            {
                var parent = record.Text("ParentRef", "FullName");
                var fullName = parent == null ? record.Text("Name") : parent + ":" + record.Text("Name");
                // Customers, employees, vendors and other names share one set of names.
                var lists = Entities.Contains(kind) ? Entities : new[] { kind };
                if (lists.Any(list => Find(list, fullName) != null))
                    throw new RequestException(3100, "The name \"" + fullName + "\" of the list element is already in use.");
            }

            Insert(kind, record);
            return new Response(0, "Info", "Status OK", record.Copy(null), 1);
        }

        private IResponse Mod(string kind, Record changes)
        {
            var listId = changes.Text("ListID");
            var record = _lists[kind].FirstOrDefault(r => r.Text("ListID") == listId);
            if (record == null)
                throw new RequestException(3000, "The given object ID \"" + listId + "\" in the field \"list id\" is invalid.");
            if (record.Text("EditSequence") != changes.Text("EditSequence"))
                throw new RequestException(3200, "The provided edit sequence \"" + changes.Text("EditSequence") + "\" is out-of-date.");

            changes.Fields.Remove("ListID");
            changes.Fields.Remove("EditSequence");
            record.Merge(changes);
            record.Fields["EditSequence"] = new Field(DateTime.Now.Ticks.ToString(CultureInfo.InvariantCulture));
            record.Fields["TimeModified"] = new Field(DateTime.Now);
            return new Response(0, "Info", "Status OK", record.Copy(null), 1);
        }

        private static void Require(Record record, string kind, params string[] names)
        {
            foreach (var name in names.Where(name => !record.Fields.ContainsKey(name) || (record.Fields[name] is Field field && string.IsNullOrWhiteSpace(field.GetValue()))))
                throw new RequestException(3000, "The " + kind + " request is missing the required element \"" + name + "\".");
        }

        private void CheckRef(string kind, string fullName, params string[] lists)
        {
            if (fullName != null && lists.All(list => Find(list, fullName) == null))
                throw new RequestException(3140, "There is an invalid reference to QuickBooks " + lists[0] + " \"" + fullName + "\" in the " + kind + ".");
        }
    }

    internal sealed class RequestException : Exception
    {
        public RequestException(int code, string message) : base(message)
        {
            Code = code;
        }

        public int Code { get; private set; }
    }

    internal sealed class MsgSetRequest : IMsgSetRequest, IAttributesRqSet
    {
        public readonly List<KeyValuePair<string, object>> Requests = new List<KeyValuePair<string, object>>();

        public IAttributesRqSet Attributes { get { return this; } }
        public ENRqOnError OnError { get; set; }

        private T Append<T>(string type, T request)
        {
            Requests.Add(new KeyValuePair<string, object>(type, request));
            return request;
        }

        public IHostQuery AppendHostQueryRq() { return Append("HostQuery", new Record(true)); }
        public IAccountAdd AppendAccountAddRq() { return Append("AccountAdd", new Record(true)); }
        public ICustomerAdd AppendCustomerAddRq() { return Append("CustomerAdd", new Record(true)); }
        public ICustomerMod AppendCustomerModRq() { return Append("CustomerMod", new Record(true)); }
        public IEmployeeAdd AppendEmployeeAddRq() { return Append("EmployeeAdd", new Record(true)); }
        public IEmployeeMod AppendEmployeeModRq() { return Append("EmployeeMod", new Record(true)); }
        public IVendorAdd AppendVendorAddRq() { return Append("VendorAdd", new Record(true)); }
        public IVendorMod AppendVendorModRq() { return Append("VendorMod", new Record(true)); }
        public IOtherNameAdd AppendOtherNameAddRq() { return Append("OtherNameAdd", new Record(true)); }
        public IOtherNameMod AppendOtherNameModRq() { return Append("OtherNameMod", new Record(true)); }
        public IItemServiceAdd AppendItemServiceAddRq() { return Append("ItemServiceAdd", new Record(true)); }
        public ITimeTrackingAdd AppendTimeTrackingAddRq() { return Append("TimeTrackingAdd", new Record(true)); }
        public IAccountQuery AppendAccountQueryRq() { return Append("AccountQuery", new AccountQuery()); }
        public ICustomerQuery AppendCustomerQueryRq() { return Append("CustomerQuery", new CustomerQuery()); }
        public IEmployeeQuery AppendEmployeeQueryRq() { return Append("EmployeeQuery", new EmployeeQuery()); }
        public IVendorQuery AppendVendorQueryRq() { return Append("VendorQuery", new VendorQuery()); }
        public IOtherNameQuery AppendOtherNameQueryRq() { return Append("OtherNameQuery", new OtherNameQuery()); }
        public IItemQuery AppendItemQueryRq() { return Append("ItemQuery", new ItemQuery()); }
        public ITimeTrackingQuery AppendTimeTrackingQueryRq() { return Append("TimeTrackingQuery", new TimeTrackingQuery()); }
    }

    /// <summary>A query: its filters, the elements to return and the metaData wanted, as public properties.</summary>
    internal class Query : Record
    {
        public Query() : base(true)
        {
            IncludeRetElementList = new StringList(Enumerable.Empty<string>());
        }

        public IBSTRList IncludeRetElementList { get; private set; }
        public IQBENmetaDataType metaData { get { return Get<IQBENmetaDataType>(); } }
    }

    internal sealed class AccountQuery : Query, IAccountQuery { }
    internal sealed class CustomerQuery : Query, ICustomerQuery { }
    internal sealed class EmployeeQuery : Query, IEmployeeQuery { }
    internal sealed class VendorQuery : Query, IVendorQuery { }
    internal sealed class OtherNameQuery : Query, IOtherNameQuery { }
    internal sealed class ItemQuery : Query, IItemQuery { }
    internal sealed class TimeTrackingQuery : Query, ITimeTrackingQuery { }

    /// <summary>
    /// Any request, returned record or part of one (address, reference, filter...), as named fields.
    /// A request grows the fields it is asked for; a returned record shows only those it holds.
    /// </summary>
    internal class Record : IHostQuery, IHostRet, IAccountAdd, IAccountRet, ICustomerAdd, ICustomerMod, ICustomerRet,
        IEmployeeAdd, IEmployeeMod, IEmployeeRet, IEmployeePayrollInfo, IOREarnings, IVendorAdd, IVendorMod, IVendorRet,
        IOtherNameAdd, IOtherNameMod, IOtherNameRet, IItemServiceAdd, IItemServiceRet, IORItemRet, IORSalesPurchase,
        ISalesOrPurchase, IORPrice, ITimeTrackingAdd, ITimeTrackingRet, IQBBaseRef, IAddress, IORListQuery, IListFilter,
        IORCustomerListQuery, ICustomerListFilter, IORAccountListQuery, IAccountListFilter
    {
        public readonly Dictionary<string, object> Fields = new Dictionary<string, object>();
        private readonly bool _grow;

        public Record(bool grow)
        {
            _grow = grow;
        }

        public static Record Ref(string fullName)
        {
            var reference = new Record(false);
            reference.Fields["FullName"] = new Field(fullName);
            return reference;
        }

        public static Record ItemRet(Record item)
        {
            var ret = new Record(false);
            ret.Fields["ItemServiceRet"] = item;
            return ret;
        }

        protected T Get<T>([CallerMemberName] string name = null) where T : class
        {
            object value;
            if (!Fields.TryGetValue(name, out value) && _grow)
                Fields[name] = value = typeof(IBasicPropertyType).IsAssignableFrom(typeof(T)) ? (object)new Field() : new Record(true);
            return value as T;
        }

        public object Value(params string[] path)
        {
            object node = this;
            foreach (var name in path)
            {
                object next = null;
                (node as Record)?.Fields.TryGetValue(name, out next);
                node = next;
            }
            return (node as Field)?.Value;
        }

        public string Text(params string[] path)
        {
            var value = Value(path);
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public bool Bool(string name)
        {
            return Convert.ToBoolean(Value(name), CultureInfo.InvariantCulture);
        }

        /// <summary>Copies the fields that were set; with an include list, only the named top-level elements.</summary>
        public Record Copy(ICollection<string> include)
        {
            var copy = new Record(false);
            foreach (var pair in Fields)
            {
                var record = pair.Value as Record;
                var keep = include == null || include.Count == 0 || include.Contains(pair.Key)
                           || (pair.Key.StartsWith("OR") && record != null && record.Fields.Keys.Any(include.Contains));
                if (!keep) continue;
                if (record != null) copy.Fields[pair.Key] = record.Copy(null);
                else if (!(pair.Value is Field field) || field.IsSet) copy.Fields[pair.Key] = pair.Value;
            }
            return copy;
        }

        /// <summary>Takes over the changed fields; a field set to null is cleared.</summary>
        public void Merge(Record changes)
        {
            foreach (var pair in changes.Fields)
            {
                object current;
                if (pair.Value is Record record && Fields.TryGetValue(pair.Key, out current) && current is Record target) target.Merge(record);
                else if (pair.Value is Field field && field.Value == null) Fields.Remove(pair.Key);
                else Fields[pair.Key] = pair.Value;
            }
        }

        public IBSTRList SupportedQBXMLVersionList { get { return Get<IBSTRList>(); } }
        public IQBIDType ListID { get { return Get<IQBIDType>(); } }
        public IQBDateTimeType TimeCreated { get { return Get<IQBDateTimeType>(); } }
        public IQBDateTimeType TimeModified { get { return Get<IQBDateTimeType>(); } }
        public IQBStringType EditSequence { get { return Get<IQBStringType>(); } }
        public IQBStringType Name { get { return Get<IQBStringType>(); } }
        public IQBStringType FullName { get { return Get<IQBStringType>(); } }
        public IQBBoolType IsActive { get { return Get<IQBBoolType>(); } }
        public IQBBaseRef ParentRef { get { return Get<IQBBaseRef>(); } }
        public IQBENAccountTypeType AccountType { get { return Get<IQBENAccountTypeType>(); } }
        public IQBBoolType IsTaxAccount { get { return Get<IQBBoolType>(); } }
        public IQBStringType AccountNumber { get { return Get<IQBStringType>(); } }
        public IQBStringType BankNumber { get { return Get<IQBStringType>(); } }
        public IQBStringType Desc { get { return Get<IQBStringType>(); } }
        public IQBAmountType Balance { get { return Get<IQBAmountType>(); } }
        public IQBAmountType TotalBalance { get { return Get<IQBAmountType>(); } }
        public IQBBaseRef CurrencyRef { get { return Get<IQBBaseRef>(); } }
        public IQBGUIDType ExternalGUID { get { return Get<IQBGUIDType>(); } }
        public IQBStringType CompanyName { get { return Get<IQBStringType>(); } }
        public IAddress BillAddress { get { return Get<IAddress>(); } }
        public IAddress ShipAddress { get { return Get<IAddress>(); } }
        public IQBStringType Phone { get { return Get<IQBStringType>(); } }
        public IQBStringType AltPhone { get { return Get<IQBStringType>(); } }
        public IQBStringType Fax { get { return Get<IQBStringType>(); } }
        public IQBStringType Contact { get { return Get<IQBStringType>(); } }
        public IQBStringType Notes { get { return Get<IQBStringType>(); } }
        public IQBStringType JobDesc { get { return Get<IQBStringType>(); } }
        public IQBDateType JobStartDate { get { return Get<IQBDateType>(); } }
        public IQBDateType JobEndDate { get { return Get<IQBDateType>(); } }
        public IQBStringType FirstName { get { return Get<IQBStringType>(); } }
        public IQBStringType LastName { get { return Get<IQBStringType>(); } }
        public IQBStringType Email { get { return Get<IQBStringType>(); } }
        public IEmployeePayrollInfo EmployeePayrollInfo { get { return Get<IEmployeePayrollInfo>(); } }
        public IQBENUseTimeDataToCreatePaychecksType UseTimeDataToCreatePaychecks { get { return Get<IQBENUseTimeDataToCreatePaychecksType>(); } }
        public IQBBoolType IsUsingTimeDataToCreatePaychecks { get { return Get<IQBBoolType>(); } }
        public IOREarnings OREarnings { get { return Get<IOREarnings>(); } }
        public IQBBoolType ClearEarnings { get { return Get<IQBBoolType>(); } }
        public IItemServiceRet ItemServiceRet { get { return Get<IItemServiceRet>(); } }
        public IORSalesPurchase ORSalesPurchase { get { return Get<IORSalesPurchase>(); } }
        public ISalesOrPurchase SalesOrPurchase { get { return Get<ISalesOrPurchase>(); } }
        public IORPrice ORPrice { get { return Get<IORPrice>(); } }
        public IQBPriceType Price { get { return Get<IQBPriceType>(); } }
        public IQBBaseRef AccountRef { get { return Get<IQBBaseRef>(); } }
        public IQBDateType TxnDate { get { return Get<IQBDateType>(); } }
        public IQBBaseRef EntityRef { get { return Get<IQBBaseRef>(); } }
        public IQBBaseRef CustomerRef { get { return Get<IQBBaseRef>(); } }
        public IQBBaseRef ItemServiceRef { get { return Get<IQBBaseRef>(); } }
        public IQBTimeIntervalType Duration { get { return Get<IQBTimeIntervalType>(); } }
        public IQBENBillableStatusType BillableStatus { get { return Get<IQBENBillableStatusType>(); } }
        public IQBBoolType IsBillable { get { return Get<IQBBoolType>(); } }
        public IQBStringType Addr1 { get { return Get<IQBStringType>(); } }
        public IQBStringType Addr2 { get { return Get<IQBStringType>(); } }
        public IQBStringType Addr3 { get { return Get<IQBStringType>(); } }
        public IQBStringType Addr4 { get { return Get<IQBStringType>(); } }
        public IQBStringType Addr5 { get { return Get<IQBStringType>(); } }
        public IQBStringType City { get { return Get<IQBStringType>(); } }
        public IQBStringType State { get { return Get<IQBStringType>(); } }
        public IQBStringType PostalCode { get { return Get<IQBStringType>(); } }
        public IQBStringType Country { get { return Get<IQBStringType>(); } }
        public IORListQuery ORListQuery { get { return Get<IORListQuery>(); } }
        public IListFilter ListFilter { get { return Get<IListFilter>(); } }
        public IORCustomerListQuery ORCustomerListQuery { get { return Get<IORCustomerListQuery>(); } }
        public ICustomerListFilter CustomerListFilter { get { return Get<ICustomerListFilter>(); } }
        public IORAccountListQuery ORAccountListQuery { get { return Get<IORAccountListQuery>(); } }
        public IAccountListFilter AccountListFilter { get { return Get<IAccountListFilter>(); } }
        public IQBENActiveStatusType ActiveStatus { get { return Get<IQBENActiveStatusType>(); } }
    }

    /// <summary>One value of any QBFC value type; values read from the company file are text until read.</summary>
    internal sealed class Field : IQBStringType, IQBIDType, IQBGUIDType, IQBBoolType, IQBDateType, IQBDateTimeType,
        IQBAmountType, IQBPriceType, IQBTimeIntervalType, IQBENAccountTypeType, IQBENActiveStatusType,
        IQBENBillableStatusType, IQBENUseTimeDataToCreatePaychecksType, IQBENmetaDataType
    {
        public Field()
        {
        }

        public Field(object value)
        {
            Set(value);
        }

        public object Value { get; private set; }
        public bool IsSet { get; private set; }

        private void Set(object value)
        {
            Value = value;
            IsSet = true;
        }

        public void SetValue(string val) { Set(val); }
        public void SetValue(bool val) { Set(val); }
        public void SetValue(DateTime val) { Set(val); }
        public void SetValue(double val) { Set(val); }
        public void SetValue(ENAccountType val) { Set(val); }
        public void SetValue(ENBillableStatus val) { Set(val); }
        public void SetValue(ENUseTimeDataToCreatePaychecks val) { Set(val); }
        public void SetValue(ENmetaData val) { Set(val); }
        public void SetAsString(string val) { Set(val); }
        public void SetValue(short hours, short minutes, short seconds, bool isNegative)
        {
            var duration = new TimeSpan(hours, minutes, seconds);
            Set(isNegative ? duration.Negate() : duration);
        }

        public string GetValue() { return Convert.ToString(Value, CultureInfo.InvariantCulture); }
        bool IQBBoolType.GetValue() { return Convert.ToBoolean(Value, CultureInfo.InvariantCulture); }
        DateTime IQBDateType.GetValue() { return Convert.ToDateTime(Value, CultureInfo.InvariantCulture); }
        DateTime IQBDateTimeType.GetValue() { return Convert.ToDateTime(Value, CultureInfo.InvariantCulture); }
        double IQBAmountType.GetValue() { return Convert.ToDouble(Value, CultureInfo.InvariantCulture); }
        double IQBPriceType.GetValue() { return Convert.ToDouble(Value, CultureInfo.InvariantCulture); }
        ENAccountType IQBENAccountTypeType.GetValue() { return (ENAccountType)Enum.Parse(typeof(ENAccountType), GetValue()); }

        public void GetValue(out short hours, out short minutes, out short seconds, out bool isNegative)
        {
            var duration = Value is string text ? XmlConvert.ToTimeSpan(text) : (TimeSpan)Value;
            isNegative = duration < TimeSpan.Zero;
            duration = duration.Duration();
            hours = (short)Math.Floor(duration.TotalHours);
            minutes = (short)duration.Minutes;
            seconds = (short)duration.Seconds;
        }
    }

    internal sealed class StringList : List<string>, IBSTRList
    {
        public StringList(IEnumerable<string> values) : base(values)
        {
        }

        public string GetAt(int index) { return this[index]; }
    }

    internal sealed class RetList : IAccountRetList, ICustomerRetList, IEmployeeRetList, IVendorRetList, IOtherNameRetList,
        IORItemRetList, ITimeTrackingRetList
    {
        private readonly List<Record> _records;

        public RetList(List<Record> records)
        {
            _records = records;
        }

        public int Count { get { return _records.Count; } }
        IAccountRet IAccountRetList.GetAt(int index) { return _records[index]; }
        ICustomerRet ICustomerRetList.GetAt(int index) { return _records[index]; }
        IEmployeeRet IEmployeeRetList.GetAt(int index) { return _records[index]; }
        IVendorRet IVendorRetList.GetAt(int index) { return _records[index]; }
        IOtherNameRet IOtherNameRetList.GetAt(int index) { return _records[index]; }
        IORItemRet IORItemRetList.GetAt(int index) { return _records[index]; }
        ITimeTrackingRet ITimeTrackingRetList.GetAt(int index) { return _records[index]; }
    }

    internal sealed class Response : IResponse
    {
        public Response(int statusCode, string statusSeverity, string statusMessage, IQBBase detail, int count)
        {
            StatusCode = statusCode;
            StatusSeverity = statusSeverity;
            StatusMessage = statusMessage;
            Detail = detail;
            retCount = count;
        }

        public int StatusCode { get; private set; }
        public string StatusSeverity { get; private set; }
        public string StatusMessage { get; private set; }
        public IQBBase Detail { get; private set; }
        public int retCount { get; private set; }
    }

    internal sealed class MsgSetResponse : IMsgSetResponse, IResponseList
    {
        private readonly List<IResponse> _responses;

        public MsgSetResponse(List<IResponse> responses)
        {
            _responses = responses;
        }

        public IResponseList ResponseList { get { return this; } }
        public int Count { get { return _responses.Count; } }
        public IResponse GetAt(int index) { return _responses[index]; }

        /// <summary>
        /// Only one status line per response, "code severity: message", is returned here, not the
        /// qbXML response document that QBFC's ToXMLString gives.
        /// </summary>
        public string ToXMLString()
        {
            return string.Join(Environment.NewLine, _responses.Select(r => r.StatusCode + " " + r.StatusSeverity + ": " + r.StatusMessage));
        }
    }
}
