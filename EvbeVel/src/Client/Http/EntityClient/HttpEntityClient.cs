/*
 * Wraps a ReactiveHttpClient to expose create, read, update and delete calls on REST resources as
 * observables, resolving each request URI from BaseAddress plus a resource path and optional id.
 * Requests ask for text/xml, and entities are sent as XML through GetObjectContent. Responses pass
 * through ReadContent, which this class leaves unimplemented, so a subclass must override it
 * before GetAsync and PostAsync can yield values. Query overloads turn options into an
 * HttpNameValueCollection and hand it, with this client, to HttpQuery.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Resources;
using Evtalix;

namespace EvbeVel.Client.Http.EntityClient
{
    /// <summary>
    /// Handles access REST services that access CLR types.
    /// </summary>
    /// <seealso cref="System.IDisposable" />
    public class HttpEntityClient : IDisposable
    {
        protected readonly ReactiveHttpClient Http;
        private bool _disposed;
        internal Action CheckIfConnected;

        /// <summary>
        /// Gets or sets the base address.
        /// </summary>
        /// <value>
        /// The base address.
        /// </value>
        public virtual Uri BaseAddress
        {
            get { return Http.BaseAddress; }
            set { Http.BaseAddress = value; }
        }

        public TimeSpan Timeout
        {
            get { return Http.Timeout; }
            set { Http.Timeout = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HttpEntityClient"/> class.
        /// </summary>
        public HttpEntityClient()
        {
            Http = new ReactiveHttpClient();
            // The text/xml Accept header pairs with the XmlMediaTypeFormatter used in
            // GetObjectContent, so both directions default to XML.
            Http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/xml"));
        }

        public HttpEntityClient(HttpMessageHandler handler)
        {
            if(handler == null) throw new ArgumentNullException("handler");
            Http = new ReactiveHttpClient(handler);
            Http.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("text/xml"));
        }

        #region CRUD operations

        public IObservable<T> GetAsync<T>(string resourcePath, string id = "")
        {
            if(resourcePath == null) throw new ArgumentNullException("resourcePath");
            // A null, empty or whitespace id adds no "/id" suffix, so "orders" with id "5" becomes
            // "orders/5" but with id "" stays "orders". Resolution follows Uri's relative rules,
            // so a BaseAddress without a trailing slash has its last segment replaced.
            var url = new Uri(BaseAddress,
                resourcePath + (String.IsNullOrWhiteSpace(id) ? "" : "/" + id));

            return GetAsync<T>(url);
        }

        public IObservable<T> GetAsync<T>(Uri uri)
        {
            if(uri == null) throw new ArgumentNullException("uri");

            // SelectMany flattens the observable returned by ReadContent into the result, so the
            // caller sees the parsed entities rather than the response.
            return Http.Get(uri)
                .SelectMany(resp => ReadContent<T>(resp.Content));
        }

        public IObservable<T> PostAsync<T>(string resourcePath, T entity)
        {
            if(resourcePath == null) throw new ArgumentNullException("resourcePath");
            if(entity == null) throw new ArgumentNullException("entity");
            var uri = new Uri(BaseAddress, resourcePath);

            return Http.Post(uri, GetObjectContent(uri, entity))
                .SelectMany(resp => ReadContent<T>(resp.Content));
        }

        public IObservable<Unit> PutAsync<T>(string resourcePath, string id, T entity)
        {
            if(resourcePath == null) throw new ArgumentNullException("resourcePath");
            if(id == null) throw new ArgumentNullException("id");
            if(entity == null) throw new ArgumentNullException("entity");
            // Unlike GetAsync, the id is always appended, so an empty id leaves a trailing slash.
            var uri = new Uri(BaseAddress, resourcePath + "/" + id);

            return Http.Put(uri, GetObjectContent(uri, entity))
                .Select(message => new Unit());
        }

        protected IObservable<Unit> DeleteAsync(string resourcePath, string id)
        {
            var uri = new Uri(BaseAddress, resourcePath + "/" + id);
            return Http.Delete(uri).Select(message => new Unit());
        }

        #endregion

        #region OData support
        public IHttpEntityQuery<T> Query<T>(string resourcePath)
        {
            if(resourcePath == null) throw new ArgumentNullException("resourcePath");
            // The cast selects the internal HttpNameValueCollection overload; without it, the
            // object overload would be chosen and would call GetType on null.
            return Query<T>(resourcePath, (HttpNameValueCollection)null);
        }

        protected IHttpEntityQuery<T> Query<T>(string resourcePath, object options)
        {
            var optionsDictionary = new HttpNameValueCollection();
            // Keeps only readable, non-indexer properties whose values are non-null, each stored
            // as its ToString text. For example, an anonymous object with top = 10 and a null
            // filter yields just "top" = "10".
            options.GetType()
                .GetProperties()
                .Where(x => x.CanRead && !x.IsSpecialName && x.GetGetMethod().GetParameters().Length == 0)
                .Select(x => new
                {
                    Name = x.Name,
                    Value = x.GetValue(options, null)
                })
                .Where(x => x.Value != null)
                .ForEach(x => optionsDictionary.Add(x.Name, new[] { x.Value.ToString() }));

            return Query<T>(resourcePath, optionsDictionary);
        }

        internal IHttpEntityQuery<T> Query<T>(string resourcePath, HttpNameValueCollection options)
        {
            // The options collection may be null when reached from the public overload.
            return new HttpQuery<T>(this, resourcePath, options);
        }
        #endregion

        protected virtual HttpContent GetObjectContent<T>(Uri uri, T entity)
        {
            // Virtual so a subclass can send another format; the default matches the text/xml
            // Accept header.
            return new ObjectContent<T>(entity, new XmlMediaTypeFormatter());
        }

        protected virtual IObservable<T> ReadContent<T>(HttpContent content)
        {
            throw new NotSupportedException();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag keeps Http from being disposed twice on repeated Dispose calls.
            if (!_disposed)
            {
                // Http is released only on the explicit path; during finalization it may already
                // have been finalized.
                if (disposing)
                {
                    Http.Dispose();
                }
            }

            _disposed = true;
        }

        ~HttpEntityClient()
        {
            // Passes false so the finalizer only marks the instance as disposed.
            Dispose(false);
        }
        #endregion
    }
}
