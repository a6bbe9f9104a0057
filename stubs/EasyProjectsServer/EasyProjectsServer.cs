// Stands in for the Easy Projects web service, written from the requests EvbeVel's EasyProjectsClient sends.
// Serves {root}rest/v1/{resource}[/{id}] as XML from a seed file held in memory (POST, PUT and DELETE change
// only that copy), plus {root}LoginPage.aspx. Every rest request must carry the cookie EPAuth =
// Base64(UTF-8 "user:password") of a login in the seed file, else 403. Unknown resources and ids get 404.
// GET on a collection applies the query option filter: "Name op value" joined by " and ", op one of
// eq ne gt ge lt le, value null, true, false, a number, 'text' or datetime'...'.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace EasyProjectsStandIn
{
    public class EasyProjectsServer : IDisposable
    {
        private const string RestPath = "rest/v1/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly Regex Condition = new Regex(
            @"\G\s*(\w+)\s+(eq|ne|gt|ge|lt|le)\s+(null|true|false|datetime'[^']*'|'(?:[^']|'')*'|-?\d+(?:\.\d+)?)\s*(and\b|$)");

        private readonly HttpListener _listener = new HttpListener();
        private readonly object _sync = new object();
        // resource name -> (key element name or null for a single entity, its rows)
        private readonly Dictionary<string, Resource> _resources = new Dictionary<string, Resource>();
        private readonly List<XElement> _logins;
        private Thread _thread;

        private class Resource
        {
            public string Key;
            public List<XElement> Rows;
        }

        public EasyProjectsServer(int port, string seedFile)
        {
            Root = new Uri(String.Format("http://127.0.0.1:{0}/", port));
            _listener.Prefixes.Add(Root.AbsoluteUri);
            var seed = XDocument.Load(seedFile).Root;
            _logins = seed.Element("Logins").Elements("Login").ToList();
            foreach (var resource in seed.Elements("Resource"))
                _resources[(string)resource.Attribute("Name")] = new Resource
                {
                    Key = (string)resource.Attribute("Key"),
                    Rows = resource.Elements().ToList()
                };
        }

        public Uri Root { get; private set; }

        /// <summary>A server on a port that was free a moment ago, already started.</summary>
        public static EasyProjectsServer StartOnFreePort(string seedFile)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new EasyProjectsServer(port, seedFile);
            server.Start();
            return server;
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true };
            _thread.Start();
        }

        public void Stop()
        {
            if (_listener.IsListening)
                _listener.Stop();
        }

        public void Dispose()
        {
            Stop();
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                int status;
                XElement body;
                lock (_sync)
                    status = Handle(context.Request, out body);
                response.StatusCode = status;
                // Each answer closes its connection, so no client keeps talking to a stopped server
                // whose port a new one may take.
                response.KeepAlive = false;
                if (body != null)
                {
                    var bytes = Encoding.UTF8.GetBytes(body.ToString(SaveOptions.DisableFormatting));
                    response.ContentType = "text/xml; charset=utf-8";
                    response.ContentLength64 = bytes.Length;
                    response.OutputStream.Write(bytes, 0, bytes.Length);
                }
                response.Close();
            }
            catch (ObjectDisposedException)
            {
                // The listener has answered this request itself (e.g. 411 for a POST without a length).
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                response.StatusCode = 500;
                response.Close();
            }
        }

        private int Handle(HttpListenerRequest request, out XElement body)
        {
            body = null;
            var path = request.Url.AbsolutePath.TrimStart('/');
            // The login page answers 200 with an empty html element and nothing else, so a request
            // for it only shows the server is reachable; the real page is one a user can sign in
            // on.
            if (request.HttpMethod == "GET" && path.Equals("LoginPage.aspx", StringComparison.OrdinalIgnoreCase))
            {
                body = new XElement("html");
                return 200;
            }
            if (!path.StartsWith(RestPath))
                return 404;
            var login = LoginOf(request);
            if (login == null)
                return 403;
            var parts = path.Substring(RestPath.Length).Split('/');
            var name = parts[0];
            var id = parts.Length > 1 ? Uri.UnescapeDataString(parts[1]) : null;
            if (name == "TryConnect" && request.HttpMethod == "POST")
                return 200;
            if (name == "CurrentUser" && request.HttpMethod == "GET")
            {
                var users = _resources["Users"];
                var user = users.Rows.First(row => (string)row.Element(users.Key) == (string)login.Attribute("UserId"));
                body = new XElement("CurrentUser", user.Elements());
                return 200;
            }
            Resource resource;
            if (!_resources.TryGetValue(name, out resource))
                return 404;
            if (resource.Key == null)
            {
                body = resource.Rows.FirstOrDefault();
                return request.HttpMethod == "GET" ? 200 : 405;
            }
            var found = id == null ? null : resource.Rows.FirstOrDefault(row => (string)row.Element(resource.Key) == id);
            switch (request.HttpMethod)
            {
                case "GET":
                    if (id == null)
                    {
                        var filter = request.QueryString["filter"];
                        var rows = resource.Rows.AsEnumerable();
                        if (!String.IsNullOrEmpty(filter))
                        {
                            var conditions = Parse(filter);
                            if (conditions == null)
                                return 400;
                            rows = rows.Where(row => conditions.All(condition => condition(row)));
                        }
                        body = new XElement(name, rows);
                        return 200;
                    }
                    body = found;
                    return found == null ? 404 : 200;
                case "POST":
                    if (id != null)
                        return 405;
                    var posted = Read(request);
                    var key = posted.Element(resource.Key);
                    if (key == null || (string)key == "" || (string)key == "0")
                    {
                        var next = resource.Rows.Select(row => (int?)(int)row.Element(resource.Key)).Max().GetValueOrDefault() + 1;
                        posted.SetElementValue(resource.Key, next);
                    }
                    resource.Rows.Add(posted);
                    body = posted;
                    return 201;
                case "PUT":
                    if (found == null)
                        return 404;
                    var put = Read(request);
                    put.SetElementValue(resource.Key, id);
                    resource.Rows[resource.Rows.IndexOf(found)] = put;
                    return 200;
                case "DELETE":
                    if (found == null)
                        return 404;
                    resource.Rows.Remove(found);
                    return 200;
            }
            return 405;
        }

        private XElement LoginOf(HttpListenerRequest request)
        {
            var cookie = request.Cookies["EPAuth"];
            if (cookie == null)
                return null;
            string credentials;
            try
            {
                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(cookie.Value));
            }
            catch (FormatException)
            {
                return null;
            }
            return _logins.FirstOrDefault(login =>
                (string)login.Attribute("UserName") + ":" + (string)login.Attribute("Password") == credentials);
        }

        private static XElement Read(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return XElement.Parse(reader.ReadToEnd());
        }

        /// <summary>The conditions of a filter, or null when it doesn't follow the syntax.</summary>
        private static List<Func<XElement, bool>> Parse(string filter)
        {
            var conditions = new List<Func<XElement, bool>>();
            var at = 0;
            while (at < filter.Length)
            {
                var match = Condition.Match(filter, at);
                if (!match.Success || match.Length == 0)
                    return null;
                at += match.Length;
                var field = match.Groups[1].Value;
                var op = match.Groups[2].Value;
                var literal = match.Groups[3].Value;
                conditions.Add(row => Compare(Value(row.Element(field)), op, literal));
            }
            return conditions;
        }

        private static string Value(XElement element)
        {
            if (element == null || (bool?)element.Attribute(Xsi + "nil") == true)
                return null;
            return element.Value;
        }

        private static bool Compare(string value, string op, string literal)
        {
            if (literal == "null" || value == null)
            {
                var same = (literal == "null") == (value == null);
                return op == "eq" ? same : op == "ne" && !same;
            }
            int order;
            if (literal == "true" || literal == "false")
                order = XmlConvert.ToBoolean(value).CompareTo(literal == "true");
            else if (literal.StartsWith("datetime'"))
                order = Date(value).CompareTo(Date(literal.Substring(9, literal.Length - 10)));
            else if (literal.StartsWith("'"))
                order = String.CompareOrdinal(value, literal.Substring(1, literal.Length - 2).Replace("''", "'"));
            else
                order = decimal.Parse(value, CultureInfo.InvariantCulture).CompareTo(decimal.Parse(literal, CultureInfo.InvariantCulture));
            switch (op)
            {
                case "eq": return order == 0;
                case "ne": return order != 0;
                case "gt": return order > 0;
                case "ge": return order >= 0;
                case "lt": return order < 0;
                default: return order <= 0;
            }
        }

        /// <summary>Wall-clock time: an offset the value may carry is dropped, not converted.</summary>
        private static DateTime Date(string text)
        {
            return DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).DateTime;
        }
    }
}
