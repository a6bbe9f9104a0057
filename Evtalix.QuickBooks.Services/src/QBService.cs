/*
 * Wraps QuickBooks SDK (QBFC) requests for the list services derived from this class. A derived
 * service's query type T is appended to a fresh request from the session by reflection and handed
 * to the derived SetListFilter. List reads then limit the fields returned, while counts switch the
 * query to metadata only; the session runs the request in both cases. DoRequestSafely covers write
 * requests, turning the response status or any exception into the status of the object sent.
 * Errors while building or running list requests are logged and rethrown.
 */
using Evtalix.QuickBooks.Services.Model;
using QBFC12Lib;
using System;
using System.Linq;

using NLog;

namespace Evtalix.QuickBooks.Services
{
    public abstract class QBService : IQBService
    {
        /// <summary>
        /// Set only by the constructor, which stores null without checking; the Session getter is
        /// what throws in that case.
        /// </summary>
        private IQBSession session;
        /// <summary>
        /// Lets each derived service narrow its query; both request builders call it on the query
        /// right after appending it.
        /// </summary>
        public abstract void SetListFilter<T>(ref T query);

        protected QBService(IQBSession session)
        {
            this.Session = session;
        }
        public IQBSession Session
        {
            get
            {
                var value = this.session;
                // Any method that reads Session with no session stored fails here with
                // InvalidOperationException.
                if (value == null)
                {
                    throw new InvalidOperationException("[NullGuard] Return value of property 'Evtalix.QuickBooks.Services.IQBSession Evtalix.QuickBooks.Services.QBService::Session()' is null.");
                }
                return value;
            }
            private set
            {
                this.session = value;
            }
        }
        protected IResponse GetDataList<T>(params string[] select)
        {
            try
            {
                // Passing this applies the derived SetListFilter; select names the fields each
                // returned record should carry.
                var iMsgSetRequest = this.BuildGetListRequest<T>(this, select);
                return this.Session.DoRequest(ref iMsgSetRequest);
            }
            catch (Exception ex)
            {
                string text = string.Format("Exception occurred in 'IResponse GetDataList(String[])'.  select '{0}'", new object[]
				{
				    select
				});
                if (AnotarLogger.IsErrorEnabled)
                    AnotarLogger.ErrorException(text, ex);
                throw;
            }
        }
        protected int GetDataCount<T>()
        {
            var iMsgSetRequest = this.BuildGetCountRequest<T>(this);
            var response = this.Session.DoRequest(ref iMsgSetRequest);
            // Because the query was set to metadata only, the response carries the number of
            // matching records in retCount rather than the records.
            return response.retCount;
        }
        /// <summary>
        /// Appends the query on an empty request.
        /// </summary>
        /// <typeparam name="T">Query type (for example IItemQuery)</typeparam>
        /// <param name="requestMsgSet">The request message set.</param>
        /// <returns>returns query's instance</returns>
        public T AppendQuery<T>(ref IMsgSetRequest requestMsgSet)
        {
            if (requestMsgSet == null)
                throw new ArgumentNullException("requestMsgSet", "[NullGuard] requestMsgSet is null.");
            T t;
            try
            {
                // Finds the append method by return type alone: the first public IMsgSetRequest
                // method whose return type is T is invoked with no arguments. That adds the
                // matching query to requestMsgSet and returns it, so IAccountQuery yields the
                // account query now inside the request.
                var methods = typeof(IMsgSetRequest).GetMethods();
                var methodInfo = methods.FirstOrDefault((System.Reflection.MethodInfo m) => m.ReturnType == typeof(T));
                t = (T)methodInfo.Invoke(requestMsgSet, null);
            }
            catch (Exception ex)
            {
                string text = string.Format("Exception occurred in 'T AppendQuery(IMsgSetRequest&)'.  requestMsgSet '{0}'", new object[]
				{
				    requestMsgSet
				});
                if (AnotarLogger.IsErrorEnabled)
                    AnotarLogger.ErrorException(text, ex);
                throw;
            }
            if (t == null)
            {
                throw new InvalidOperationException("[NullGuard] Return value of method 'T Evtalix.QuickBooks.Services.QBService::AppendQuery(QBFC12Lib.IMsgSetRequest&)' is null.");
            }
            return t;
        }
        private IMsgSetRequest BuildGetCountRequest<T>(IQBService service)
        {
            try
            {
                var request = this.Session.GetRequest();
                var iTItemQuery = this.AppendQuery<T>(ref request);
                if (service != null)
                {
                    // A null service sends the query unfiltered.
                    service.SetListFilter<T>(ref iTItemQuery);
                }
                // metaData is read by late binding because T is only known at run time; a value
                // that is not an IQBENmetaDataType leaves the query as it was.
                var iQBENmetaDataType = iTItemQuery.GetType().InvokeMember("metaData", System.Reflection.BindingFlags.GetProperty, null, iTItemQuery, null) as IQBENmetaDataType;
                if (iQBENmetaDataType != null)
                {
                    iQBENmetaDataType.SetValue(ENmetaData.mdMetaDataOnly);
                }
                return request;
            }
            catch (Exception ex)
            {
                string text = string.Format("Exception occurred in 'IMsgSetRequest BuildGetCountRequest(IQBService)'.  service '{0}'", new object[]
				{
				    service
				});
                if (AnotarLogger.IsErrorEnabled)
                    AnotarLogger.ErrorException(text, ex);
                throw;
            }
        }
        protected IMsgSetRequest BuildGetListRequest<T>(IQBService service, params string[] includeReturnFields)
        {
            try
            {
                var request = this.Session.GetRequest();
                var iTItemQuery = this.AppendQuery<T>(ref request);
                if (service != null)
                {
                    service.SetListFilter<T>(ref iTItemQuery);
                }
                // Read by reflection for the same reason; each name is added, so an empty
                // includeReturnFields adds none.
                var iBSTRList = (IBSTRList)iTItemQuery.GetType().InvokeMember("IncludeRetElementList", System.Reflection.BindingFlags.GetProperty, null, iTItemQuery, null);
                for (int i = 0; i < includeReturnFields.Length; i++)
                {
                    iBSTRList.Add(includeReturnFields[i]);
                }
                return request;
            }
            catch (Exception ex)
            {
                string text = string.Format("Exception occurred in 'IMsgSetRequest BuildGetListRequest(IQBService, String[])'.  service '{0}' includeReturnFields '{1}'", new object[]
				{
				    service,
				    includeReturnFields
				});
                if (AnotarLogger.IsErrorEnabled)
                    AnotarLogger.ErrorException(text, ex);
                throw;
            }
        }

        /// <summary>
        /// Runs a write request without throwing. Status code 0 marks the object Successfully; any
        /// other code, or an exception from the session, marks it Error with the response or
        /// exception message as StatusReason. The object passed in is changed and returned.
        /// </summary>
        protected T DoRequestSafely<T>(T qbObject, IMsgSetRequest request) where T : IQBObject
        {
            try
            {
                IResponse response = Session.DoRequest(ref request);

                if (response.StatusCode == 0)
                {
                    qbObject.Status = QBObjectStatus.Successfully;
                }
                else
                {
                    qbObject.Status = QBObjectStatus.Error;
                    qbObject.StatusReason = response.StatusMessage;
                }
            }
            catch (Exception ex)
            {
                qbObject.Status = QBObjectStatus.Error;
                qbObject.StatusReason = ex.Message;
            }

            return qbObject;
        }

        private static Logger AnotarLogger = LogManager.GetLogger("Evtalix.QuickBooks.Services.QBService");
    }
}
