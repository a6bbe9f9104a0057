using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using EvbeVel.Client.Http.EntityClient;
using EvbeVel.Client.Sources;

namespace EvbeVel.Client.Http
{
    /// <summary>
    /// The entity client of <see cref="EasyProjectsClient"/>: every call goes to
    /// {BaseAddress}{ResourcePath}{resource name}[/{id}], the resource name coming from the convention.
    /// Entities travel as XML written by the XmlSerializer (elements may come in any order, unknown ones
    /// are skipped). Dates travel as the server's wall-clock time; the query writes them with no offset
    /// (see <see cref="HttpQuery{T}"/>), so they don't shift with the client's time zone.
    /// </summary>
    public class TimeZoneFixupClient : HttpEntityClient
    {
        private readonly EPResourceNameConvention _convention;

        public TimeZoneFixupClient(HttpMessageHandler handler, EPResourceNameConvention convention)
            : base(handler)
        {
            if (convention == null) throw new ArgumentNullException("convention");
            _convention = convention;
        }

        public string ResourcePath { get; set; }

        private string PathOf<T>()
        {
            return ResourcePath + _convention.GetResourceName(typeof(T));
        }

        public IObservable<T> GetAsync<T>(string id)
        {
            return GetAsync<T>(PathOf<T>(), id);
        }

        public IObservable<T> PostAsync<T>(T entity)
        {
            return PostAsync(PathOf<T>(), entity);
        }

        public IObservable<Unit> PutAsync<T>(string id, T entity)
        {
            return PutAsync(PathOf<T>(), id, entity);
        }

        public IObservable<Unit> DeleteAsync<T>(string id)
        {
            return DeleteAsync(PathOf<T>(), id);
        }

        public IHttpEntityQuery<T> Query<T>()
        {
            return Query<T>(PathOf<T>());
        }

        public Task<HttpResponseMessage> PostRawAsync<T>(T entity, string id)
        {
            var uri = new Uri(BaseAddress, PathOf<T>() + (String.IsNullOrWhiteSpace(id) ? "" : "/" + id));
            return Http.PostAsync(uri, GetObjectContent(uri, entity));
        }

        protected override HttpContent GetObjectContent<T>(Uri uri, T entity)
        {
            return new ObjectContent<T>(entity, new XmlMediaTypeFormatter { UseXmlSerializer = true });
        }

        /// <summary>An element named as T's XML root is one entity; any other root holds a list of them.</summary>
        protected override IObservable<T> ReadContent<T>(HttpContent content)
        {
            return content.ReadAsStringAsync().ToObservable().SelectMany(text =>
            {
                var root = XDocument.Parse(text).Root;
                var serializer = new XmlSerializer(typeof(T));
                var rootAttribute = (XmlRootAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(XmlRootAttribute));
                var elementName = rootAttribute != null && !String.IsNullOrEmpty(rootAttribute.ElementName) ? rootAttribute.ElementName : typeof(T).Name;
                var elements = root.Name.LocalName == elementName ? new[] { root } : root.Elements();
                return elements.Select(element => (T)serializer.Deserialize(element.CreateReader())).ToList();
            });
        }
    }
}
