/*
 * Reads, caches, creates and updates QuickBooks customers and jobs through the QBFC12 request
 * objects of a shared session. Customer queries come back as ICustomerRetList rows, and
 * GetCustomerJobsFromResponse turns them into QBCustomer models. Lookups by name search
 * Session.CustomerJobs, the session's in-memory list, not QuickBooks. When nothing matches, they
 * return an unsaved object with status New, which Create or CreateJob then sends as a CustomerAdd
 * request. Names are trimmed and transliterated with Unidecode both before lookup and before being
 * written. After DoRequestSafely runs, a status of Successfully is turned into Created or Updated,
 * and any other status is left as it is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evtalix.QuickBooks.Services.Extensions;
using Evtalix.QuickBooks.Services.Model;
using BinaryAnalysis.UnidecodeSharp;
using NLog;

namespace Evtalix.QuickBooks.Services.QBServices {
    /// <summary>
    /// Builds on QBService, using its GetDataList, GetDataCount and DoRequestSafely helpers and
    /// overriding its list filter so customer queries include inactive records.
    /// </summary>
    public class CustomerJobsService : QBService, ICustomerJobsService {
        /// <summary>
        /// Named after the full type name; only Create and Update write to it, at Debug level.
        /// </summary>
        private static readonly Logger AnotarLogger = LogManager.GetLogger(typeof(CustomerJobsService).FullName);

        public CustomerJobsService(IQBSession session)
            : base(session) {
        }

        /// <summary>
        /// Asks QuickBooks for the listed customer fields only, so anything not named here
        /// (AltPhone, for one) stays unset on the results. It returns one model per row, in
        /// response order, and an empty list when the response holds no customer list.
        /// </summary>
        public IList<IQBCustomer> GetCustomerJobs() {
            var response = GetDataList<QBFC12Lib.ICustomerQuery>("FullName", "CompanyName", "Phone", "Fax", "Notes", "IsActive", "Contact", "BillAddress", "ShipAddress", "CurrencyRef", "ExternalGUID", "ListID", "TimeCreated", "TimeModified", "JobDesc", "JobStartDate", "JobEndDate", "EditSequence");
            return (this.GetCustomerJobsFromResponse(response) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBCustomer> Evtalix.QuickBooks.Services.QBServices.CustomerJobsService::GetCustomerJobs()' is null."));
        }

        /// <summary>
        /// Runs the same query, then keeps only the first row for each Name and sorts by Name.
        /// Grouping uses default string equality, so it is case-sensitive, unlike CustomerComparer.
        /// For example, two rows named "Acme" become one (the one returned first), while "acme" and
        /// "Acme" both stay.
        /// </summary>
        public IList<IQBCustomer> GetCustomers() {
            var response = GetDataList<QBFC12Lib.ICustomerQuery>("FullName", "CompanyName", "Phone", "Fax", "Notes", "IsActive", "Contact", "BillAddress", "ShipAddress", "CurrencyRef", "ExternalGUID", "ListID", "TimeCreated", "TimeModified", "JobDesc", "JobStartDate", "JobEndDate", "EditSequence");
            return (this.GetCustomerJobsFromResponse(response).GroupBy(x => x.Name).Select(y => y.First()).OrderBy(c => c.Name).ToList() ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.Collections.Generic.IList`1<Evtalix.QuickBooks.Services.Model.IQBCustomer> Evtalix.QuickBooks.Services.QBServices.CustomerJobsService::GetCustomers()' is null."));
        }

        /// <summary>
        /// Counts customer query results without converting any rows.
        /// </summary>
        public int GetCountOfCustomerJobs() {
            return GetDataCount<QBFC12Lib.ICustomerQuery>();
        }

        /// <summary>
        /// Looks only in the session cache and never queries QuickBooks. The input is trimmed and
        /// transliterated, then compared ignoring case, so "  Café " becomes "Cafe" and matches a
        /// cached "CAFE". If several entries match, the first one wins. On no match it returns a
        /// fresh customer with status New whose Name and FullName are the normalized input; that
        /// customer is not added to the cache here.
        /// </summary>
        public IQBCustomer GetCustomer(string customerName) {
            if (customerName == null) throw new ArgumentNullException("customerName", "[NullGuard] customerName is null.");
            string name = Unidecoder.Unidecode(customerName.Trim());
            var customer = Session.CustomerJobs.FirstOrDefault(c => c.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            return (customer ?? new QBCustomer {
                            Status = QBObjectStatus.New,
                            FullName = name,
                            Name = name
                        } ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBCustomer Evtalix.QuickBooks.Services.QBServices.CustomerJobsService::GetCustomer(System.String)' is null."));
        }

        /// <summary>
        /// Calls Create only for a customer that GetCustomer could not find. Create then adds it to
        /// the cache, so a second call with the same name returns the cached object instead of
        /// sending another add.
        /// </summary>
        public IQBCustomer GetOrCreateCustomer(string customerName) {
            if (customerName == null) throw new ArgumentNullException("customerName", "[NullGuard] customerName is null.");
            var customer = GetCustomer(customerName);
            if (customer.Status == QBObjectStatus.New)
                Create(customer);
            return (customer ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBCustomer Evtalix.QuickBooks.Services.QBServices.CustomerJobsService::GetOrCreateCustomer(System.String)' is null."));
        }

        /// <summary>
        /// Sends a CustomerAdd request built from the model. Only non-null optional fields and the
        /// bill address are written; ship address, contact and currency are not sent.
        /// </summary>
        public void Create(IQBCustomer customer) {
            if (customer == null) throw new ArgumentNullException("customer", "[NullGuard] customer is null.");
            // Customers with any status other than New or Undefined (for example Exists or
            // Created) are skipped silently, which keeps repeated calls from adding duplicates.
            if (customer.Status != QBObjectStatus.New && customer.Status != QBObjectStatus.Undefined) return;
            AnotarLogger.Debug("Method: 'Void Create(IQBCustomer)'. Line: ~90. QB CreateCustomer {0}", customer.FullName);
            var request = Session.GetRequest();
            var customerRequest = request.AppendCustomerAddRq();
            // Normalizes the name the same way GetCustomer does, so the stored name matches later
            // lookups even if the model's Name was not normalized.
            customerRequest.Name.SetValue(Unidecoder.Unidecode(customer.Name.Trim()));
            if (customer.CompanyName != null)
                customerRequest.CompanyName.SetValue(customer.CompanyName);
            if (customer.Phone != null)
                customerRequest.Phone.SetValue(customer.Phone);
            if (customer.AltPhone != null)
                customerRequest.AltPhone.SetValue(customer.AltPhone);
            if (customer.Fax != null)
                customerRequest.Fax.SetValue(customer.Fax);
            if (customer.Notes != null)
                customerRequest.Notes.SetValue(customer.Notes);
            // Always sent, even when the model only carries its default value.
            customerRequest.IsActive.SetValue(customer.IsActive);
            if (customer.BillAddress != null) {
                if (customer.BillAddress.Country != null)
                    customerRequest.BillAddress.Country.SetValue(customer.BillAddress.Country);
                if (customer.BillAddress.City != null)
                    customerRequest.BillAddress.City.SetValue(customer.BillAddress.City);
                if (customer.BillAddress.State != null)
                    customerRequest.BillAddress.State.SetValue(customer.BillAddress.State);
                if (customer.BillAddress.PostalCode != null)
                    customerRequest.BillAddress.PostalCode.SetValue(customer.BillAddress.PostalCode);
                if (customer.BillAddress.Addr1 != null)
                    customerRequest.BillAddress.Addr1.SetValue(customer.BillAddress.Addr1);
                if (customer.BillAddress.Addr2 != null)
                    customerRequest.BillAddress.Addr2.SetValue(customer.BillAddress.Addr2);
                if (customer.BillAddress.Addr3 != null)
                    customerRequest.BillAddress.Addr3.SetValue(customer.BillAddress.Addr3);
                if (customer.BillAddress.Addr4 != null)
                    customerRequest.BillAddress.Addr4.SetValue(customer.BillAddress.Addr4);
                if (customer.BillAddress.Addr5 != null)
                    customerRequest.BillAddress.Addr5.SetValue(customer.BillAddress.Addr5);
            }
            // DoRequestSafely receives the customer so the request's outcome can be recorded on
            // its Status.
            DoRequestSafely(customer, request);
            // Successfully becomes Created. Any other status, such as a failure, is kept for the
            // caller to inspect.
            customer.Status = customer.Status == QBObjectStatus.Successfully ? QBObjectStatus.Created : customer.Status;
            // Added to the session cache whatever status the request left, so GetCustomer finds it
            // by name afterwards.
            Session.CustomerJobs.Add(customer);
        }

        /// <summary>
        /// Sends a CustomerMod request. Unlike Create, it has no status guard and sends neither the
        /// name nor IsActive.
        /// </summary>
        public void Update(IQBCustomer customer) {
            if (customer == null) throw new ArgumentNullException("customer", "[NullGuard] customer is null.");
            AnotarLogger.Debug("Method: 'Void Update(IQBCustomer)'. Line: ~152. QB UpdateCustomer {0}", customer.Name);
            var request = Session.GetRequest();
            var customerRequest = request.AppendCustomerModRq();
            if (customer.CompanyName != null)
                customerRequest.CompanyName.SetValue(customer.CompanyName);
            if (customer.Phone != null)
                customerRequest.Phone.SetValue(customer.Phone);
            if (customer.AltPhone != null)
                customerRequest.AltPhone.SetValue(customer.AltPhone);
            if (customer.Fax != null)
                customerRequest.Fax.SetValue(customer.Fax);
            // A null, empty or whitespace-only Notes value is left out of the request, whereas
            // Create only checks for null.
            if (!string.IsNullOrWhiteSpace(customer.Notes))
                customerRequest.Notes.SetValue(customer.Notes);
            if (customer.BillAddress != null) {
                if (customer.BillAddress.Country != null)
                    customerRequest.BillAddress.Country.SetValue(customer.BillAddress.Country);
                if (customer.BillAddress.City != null)
                    customerRequest.BillAddress.City.SetValue(customer.BillAddress.City);
                if (customer.BillAddress.State != null)
                    customerRequest.BillAddress.State.SetValue(customer.BillAddress.State);
                if (customer.BillAddress.PostalCode != null)
                    customerRequest.BillAddress.PostalCode.SetValue(customer.BillAddress.PostalCode);
                if (customer.BillAddress.Addr1 != null)
                    customerRequest.BillAddress.Addr1.SetValue(customer.BillAddress.Addr1);
                if (customer.BillAddress.Addr2 != null)
                    customerRequest.BillAddress.Addr2.SetValue(customer.BillAddress.Addr2);
                if (customer.BillAddress.Addr3 != null)
                    customerRequest.BillAddress.Addr3.SetValue(customer.BillAddress.Addr3);
                if (customer.BillAddress.Addr4 != null)
                    customerRequest.BillAddress.Addr4.SetValue(customer.BillAddress.Addr4);
                if (customer.BillAddress.Addr5 != null)
                    customerRequest.BillAddress.Addr5.SetValue(customer.BillAddress.Addr5);
            }
            // ListID and EditSequence identify the record and its revision. They are filled by
            // GetCustomerJobsFromResponse, so a customer built by GetCustomer for an unknown name
            // does not carry them.
            customerRequest.EditSequence.SetValue(customer.EditSequence);
            customerRequest.ListID.SetValue(customer.ListId);
            DoRequestSafely(customer, request);
            // Successfully becomes Updated; other statuses are kept.
            customer.Status = customer.Status == QBObjectStatus.Successfully ? QBObjectStatus.Updated : customer.Status;
        }

        /// <summary>
        /// Searches the cache for the entry whose Job.FullName matches the trimmed, transliterated
        /// input, ignoring case. SingleOrDefault throws InvalidOperationException if more than one
        /// entry matches. Queried top-level customers carry a job named after themselves, so
        /// GetJob("Acme") finds the customer "Acme".
        /// </summary>
        public IQBJob GetJob(string jobFullName) {
            if (jobFullName == null) throw new ArgumentNullException("jobFullName", "[NullGuard] jobFullName is null.");
            string name = Unidecoder.Unidecode(jobFullName.Trim());
            var customer = Session.CustomerJobs.SingleOrDefault(j =>
                                                                                     j.Job != null && j.Job.FullName != null && j.Job.FullName.Equals(name, StringComparison.InvariantCultureIgnoreCase));
            IQBJob result;
            // A cached job is returned with whatever status it holds, which is Exists for queried
            // rows.
            if (customer != null && customer.Job != null) {
                result = customer.Job;
            } else {
                // When nothing is cached, ParseJob fills a new job from the full name, and the job
                // is marked New.
                var job = new QBJob {
                    FullName = name
                }.ParseJob(name);
                job.Status = QBObjectStatus.New;
                // Replaces the parsed customer with the cached one when it exists, or with a New
                // customer from GetCustomer when it does not.
                if (job.Customer != null)
                    job.Customer = GetCustomer(job.Customer.Name);
                result = job;
            }
            return (result ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBJob Evtalix.QuickBooks.Services.QBServices.CustomerJobsService::GetJob(System.String)' is null."));
        }

        /// <summary>
        /// Any status other than Exists leads to CreateJob, including a cached job whose status is
        /// Created.
        /// </summary>
        public IQBJob GetOrCreateJob(string jobFullName) {
            if (jobFullName == null) throw new ArgumentNullException("jobFullName", "[NullGuard] jobFullName is null.");
            var job = GetJob(jobFullName);
            // The job GetJob returned is not reused. A second one is parsed from the name, which
            // is transliterated here but not trimmed, and its Customer is not resolved through
            // GetCustomer.
            if (job.Status != QBObjectStatus.Exists)
                job = CreateJob(new QBJob {Status = QBObjectStatus.New}.ParseJob(Unidecoder.Unidecode(jobFullName)));
            return (job ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBJob Evtalix.QuickBooks.Services.QBServices.CustomerJobsService::GetOrCreateJob(System.String)' is null."));
        }

        /// <summary>
        /// Jobs are added as customer records that have a parent. A job whose status is neither New
        /// nor Undefined is returned unchanged without any request.
        /// </summary>
        public IQBJob CreateJob(IQBJob job) {
            if (job == null) throw new ArgumentNullException("job", "[NullGuard] job is null.");
            if (job.Status != QBObjectStatus.New && job.Status != QBObjectStatus.Undefined) return job;
            var request = Session.GetRequest();
            var jobRequest = request.AppendCustomerAddRq();
            jobRequest.Name.SetValue(Unidecoder.Unidecode(job.Name.Trim()));
            // The dates are nullable, so each is unwrapped only when set.
            if (job.StartDate != null)
                jobRequest.JobStartDate.SetValue((DateTime)job.StartDate);
            if (job.EndDate != null)
                jobRequest.JobEndDate.SetValue((DateTime)job.EndDate);
            if (job.Description != null)
                jobRequest.JobDesc.SetValue(job.Description);
            // Uses the parent job's full name when Parent is set and otherwise the customer's
            // name, so at least one of the two must be non-null or this line throws. Unlike
            // Create, the new job is not added to the session cache.
            jobRequest.ParentRef.FullName.SetValue(job.Parent != null ? job.Parent.GetCurrentJobFullName() : job.Customer.Name);
            DoRequestSafely(job, request);
            // Successfully becomes Created; any other status is kept.
            job.Status = job.Status == QBObjectStatus.Successfully ? QBObjectStatus.Created : job.Status;
            return (job ?? throw new InvalidOperationException("[NullGuard] Return value of method 'Evtalix.QuickBooks.Services.Model.IQBJob Evtalix.QuickBooks.Services.QBServices.CustomerJobsService::CreateJob(Evtalix.QuickBooks.Services.Model.IQBJob)' is null."));
        }

        #region Response Management

        // ReSharper disable once FunctionComplexityOverflow
        private IList<IQBCustomer> GetCustomerJobsFromResponse(QBFC12Lib.IResponse response) {
            var jobs = new List<IQBCustomer>();
            // A response whose Detail is null or of another type yields an empty list, not an
            // error.
            if (!(response.Detail is QBFC12Lib.ICustomerRetList list)) return jobs;
            for (var index = 0; index < list.Count; index++) {
                // Every row read from QuickBooks starts as Exists, which GetOrCreateJob relies on
                // to skip creation.
                var qbCustomer = new QBCustomer {
                    Status = QBObjectStatus.Exists
                };
                var customerRet = list.GetAt(index);
                if (customerRet.ExternalGUID != null)
                    qbCustomer.ExternalGuid = Guid.Parse(customerRet.ExternalGUID.GetValue());
                if (customerRet.ListID != null)
                    qbCustomer.ListId = customerRet.ListID.GetValue();
                if (customerRet.EditSequence != null)
                    qbCustomer.EditSequence = customerRet.EditSequence.GetValue();
                if (customerRet.TimeCreated != null)
                    qbCustomer.TimeCreated = customerRet.TimeCreated.GetValue();
                if (customerRet.TimeModified != null)
                    qbCustomer.TimeModified = customerRet.TimeModified.GetValue();
                if (customerRet.FullName != null)
                    qbCustomer.ParseCustomerJobs(customerRet.FullName.GetValue());
            
                if (customerRet.CompanyName != null)
                    qbCustomer.CompanyName = customerRet.CompanyName.GetValue();
                if (customerRet.Fax != null)
                    qbCustomer.Fax = customerRet.Fax.GetValue();
                if (customerRet.Notes != null)
                    qbCustomer.Notes = customerRet.Notes.GetValue();
                if (customerRet.Phone != null)
                    qbCustomer.Phone = customerRet.Phone.GetValue();
                if (customerRet.AltPhone != null)
                    qbCustomer.AltPhone = customerRet.AltPhone.GetValue();
                if (customerRet.IsActive != null)
                    qbCustomer.IsActive = customerRet.IsActive.GetValue();
                if (customerRet.Contact != null)
                    qbCustomer.Contact = customerRet.Contact.GetValue();

                var billAddress = customerRet.BillAddress;
                if (billAddress != null) {
                    // Missing address parts become empty strings rather than null. If such a model
                    // is passed back to Create or Update, those parts pass the null checks and are
                    // sent as empty values.
                    qbCustomer.BillAddress = new QBAddress
                    {
                        Addr1 = billAddress.Addr1 != null ? billAddress.Addr1.GetValue() : string.Empty,
                        Addr2 = billAddress.Addr2 != null ? billAddress.Addr2.GetValue() : string.Empty,
                        Addr3 = billAddress.Addr3 != null ? billAddress.Addr3.GetValue() : string.Empty,
                        Addr4 = billAddress.Addr4 != null ? billAddress.Addr4.GetValue() : string.Empty,
                        Addr5 = billAddress.Addr5 != null ? billAddress.Addr5.GetValue() : string.Empty,
                        City = billAddress.City != null ? billAddress.City.GetValue() : string.Empty,
                        State = billAddress.State != null ? billAddress.State.GetValue() : string.Empty,
                        PostalCode = billAddress.PostalCode != null ? billAddress.PostalCode.GetValue() : string.Empty,
                        Country = billAddress.Country != null ? billAddress.Country.GetValue() : string.Empty,
                    };
                }

                var shipAddress = list.GetAt(index).ShipAddress;
                if (shipAddress != null) {
                    qbCustomer.ShipAddress = new QBAddress
                    {
                        Addr1 = shipAddress.Addr1 != null ? shipAddress.Addr1.GetValue() : string.Empty,
                        Addr2 = shipAddress.Addr2 != null ? shipAddress.Addr2.GetValue() : string.Empty,
                        Addr3 = shipAddress.Addr3 != null ? shipAddress.Addr3.GetValue() : string.Empty,
                        Addr4 = shipAddress.Addr4 != null ? shipAddress.Addr4.GetValue() : string.Empty,
                        Addr5 = shipAddress.Addr5 != null ? shipAddress.Addr5.GetValue() : string.Empty,
                        City = shipAddress.City != null ? shipAddress.City.GetValue() : string.Empty,
                        State = shipAddress.State != null ? shipAddress.State.GetValue() : string.Empty,
                        PostalCode = shipAddress.PostalCode != null ? shipAddress.PostalCode.GetValue() : string.Empty,
                        Country = shipAddress.Country != null ? shipAddress.Country.GetValue() : string.Empty,
                    };
                }

                // Only the currency's full name is kept, read from the same row fetched again by
                // index.
                if (customerRet.CurrencyRef != null) {
                    qbCustomer.Currency = list.GetAt(index).CurrencyRef.FullName.GetValue();
                }

                // Rows that already have a job get its description and dates. The description is
                // assigned twice with the same value.
                if (qbCustomer.Job != null) {
                    if (customerRet.JobDesc != null)
                        qbCustomer.Job.Description = customerRet.JobDesc.GetValue();
                    if (customerRet.JobDesc != null)
                        qbCustomer.Job.Description = customerRet.JobDesc.GetValue();
                    if (customerRet.JobStartDate != null)
                        qbCustomer.Job.StartDate = customerRet.JobStartDate.GetValue();
                    if (customerRet.JobEndDate != null)
                        qbCustomer.Job.EndDate = customerRet.JobEndDate.GetValue();
                } else {
                    // A row without a job is a top-level customer. It gets a job flagged as a
                    // customer job, named after the customer and pointing back to it, which is
                    // what lets GetJob find plain customers by name.
                    qbCustomer.Job = new QBJob(isCustomerJob: true)
                    {
                        Name = qbCustomer.Name,
                        FullName = qbCustomer.Name,
                        Customer = qbCustomer,
                        Status = QBObjectStatus.Exists
                    };
                }
                jobs.Add(qbCustomer);
            }
            return jobs;
        }

        #endregion

        #region Inner classes
        /// <summary>
        /// Equality and the hash both ignore case, in the invariant culture.
        /// </summary>
        public class CustomerComparer : IEqualityComparer<IQBCustomer> {
            /// <summary>
            /// Compares Name ignoring case in the invariant culture. Neither argument nor its Name
            /// may be null.
            /// </summary>
            public bool Equals(IQBCustomer x, IQBCustomer y) {
                return x.Name.Equals(y.Name, StringComparison.InvariantCultureIgnoreCase);
            }

            /// <summary>
            /// Hashes with the same case-insensitive comparer as Equals, so "ACME" and "acme" hash
            /// alike, as HashSet or Distinct require.
            /// </summary>
            public int GetHashCode(IQBCustomer obj) {
                return StringComparer.InvariantCultureIgnoreCase.GetHashCode(obj.Name);
            }
        }
        #endregion
        /// <summary>
        /// Sets ActiveStatus to "All" so customer queries return inactive records too. Any other
        /// query type makes the `as` cast yield null, and the filter is then skipped.
        /// </summary>
        public override void SetListFilter<T>(ref T query) {
            if (query == null) throw new ArgumentNullException("query", "[NullGuard] query is null.");
            var customerJobsQuery = query as QBFC12Lib.ICustomerQuery;
            customerJobsQuery?.ORCustomerListQuery.CustomerListFilter.ActiveStatus.SetAsString("All");
        }
    }
}
