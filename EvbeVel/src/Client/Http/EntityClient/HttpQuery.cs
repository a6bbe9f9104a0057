/*
 * Implements IQueryable over one REST resource by acting as its own provider. Each Where it can
 * translate returns a new HttpQuery with a longer filter string, and enumerating sends one GET
 * with the stored options plus that filter. Every other operator, and every terminal call such as
 * Count or First, first enumerates the query and then replays the whole expression with LINQ to
 * Objects over the fetched list. Instances never change, so one query can serve as the base of
 * several others.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace EvbeVel.Client.Http.EntityClient
{
    public interface IHttpEntityQuery<T> : IQueryable<T>
    {
    }

    /// <summary>
    /// A query on one resource. Each Where becomes part of the query option "filter", which the server applies:
    /// conditions "Name op value" joined by " and ", where op is eq, ne, gt, ge, lt or le, Name is the
    /// property's XML element name and value is null, true, false, a number (invariant culture),
    /// 'text' (a quote doubled) or datetime'yyyy-MM-ddTHH:mm:ss' (wall-clock time, no offset).
    /// A predicate may compare properties of the entity with anything not depending on it (constants,
    /// captured variables), joined with &amp;&amp;. Any other operator runs in memory on what the server returned.
    /// E.g. Where(r =&gt; r.InternalRoleID == 3) asks for {resource}?filter=InternalRoleId%20eq%203.
    /// </summary>
    public class HttpQuery<T> : IHttpEntityQuery<T>, IQueryProvider
    {
        /// <summary>
        /// Comparison nodes the server can filter on; any other node type reaching Filter, such as
        /// || or a method call, throws NotSupportedException.
        /// </summary>
        private static readonly Dictionary<ExpressionType, string> Operators = new Dictionary<ExpressionType, string>
        {
            { ExpressionType.Equal, "eq" }, { ExpressionType.NotEqual, "ne" },
            { ExpressionType.GreaterThan, "gt" }, { ExpressionType.GreaterThanOrEqual, "ge" },
            { ExpressionType.LessThan, "lt" }, { ExpressionType.LessThanOrEqual, "le" }
        };
        /// <summary>
        /// Used when the entity property is on the right: 3 &lt; r.X has op "lt" and becomes "X gt
        /// 3".
        /// </summary>
        private static readonly Dictionary<string, string> Flipped = new Dictionary<string, string>
        {
            { "eq", "eq" }, { "ne", "ne" }, { "gt", "lt" }, { "ge", "le" }, { "lt", "gt" }, { "le", "ge" }
        };

        private readonly HttpEntityClient _client;
        private readonly string _resourcePath;
        /// <summary>
        /// May be null; it is copied, never modified, on each enumeration.
        /// </summary>
        private readonly HttpNameValueCollection _options;
        /// <summary>
        /// Null until the first Where; later Wheres append with " and ".
        /// </summary>
        private readonly string _filter;

        public HttpQuery(HttpEntityClient client, string resourcePath, HttpNameValueCollection options)
            : this(client, resourcePath, options, null)
        {
        }

        /// <summary>
        /// Each Where builds a new instance through here, so the query it was called on keeps its
        /// own filter.
        /// </summary>
        private HttpQuery(HttpEntityClient client, string resourcePath, HttpNameValueCollection options, string filter)
        {
            if (client == null) throw new ArgumentNullException("client");
            if (resourcePath == null) throw new ArgumentNullException("resourcePath");
            _client = client;
            _resourcePath = resourcePath;
            _options = options;
            _filter = filter;
            // CreateQuery compares a Where's source against this node by reference to tell whether
            // the Where was applied directly to this query.
            Expression = Expression.Constant(this);
        }

        public Expression Expression { get; private set; }
        public Type ElementType { get { return typeof(T); } }
        public IQueryProvider Provider { get { return this; } }

        /// <summary>
        /// Every enumeration sends a new GET and blocks until the whole response has been read.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            if (_client.CheckIfConnected != null)
                _client.CheckIfConnected();
            // A copy, so adding "filter" leaves the shared _options alone; Add throws if _options
            // already holds a "filter" key and a Where was applied.
            var options = new HttpNameValueCollection();
            if (_options != null)
                foreach (var option in _options)
                    options.Add(option.Key, option.Value);
            if (_filter != null)
                options.Add("filter", new[] { _filter });
            var uri = new Uri(_client.BaseAddress, _resourcePath + (options.Count == 0 ? "" : "?" + options));
            // ToList gathers every entity the observable yields, and Wait blocks and rethrows an
            // error it reports.
            return _client.GetAsync<T>(uri).ToList().Wait().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IQueryable<TElement> CreateQuery<TElement>(Expression expression)
        {
            var call = expression as MethodCallExpression;
            if (call != null && call.Method.DeclaringType == typeof(Queryable) && call.Method.Name == "Where"
                && call.Arguments[0] == Expression)
            {
                // Queryable.Where quotes its lambda, so the predicate sits inside a Quote node.
                var predicate = (LambdaExpression)((UnaryExpression)call.Arguments[1]).Operand;
                // The indexed overload, Where((r, i) => ...), has two parameters and is run in
                // memory instead.
                if (predicate.Parameters.Count == 1)
                {
                    // Captured variables are read here, when Where is called, not when the query
                    // is enumerated; an untranslatable predicate throws rather than falling back
                    // to memory.
                    var filter = Filter(predicate.Body);
                    return (IQueryable<TElement>)new HttpQuery<T>(_client, _resourcePath, _options,
                        _filter == null ? filter : _filter + " and " + filter);
                }
            }
            // Fetches with the current filter, then runs the whole expression over the list, e.g.
            // OrderBy or Select.
            return InMemory(expression, out var local).Provider.CreateQuery<TElement>(local);
        }

        public TResult Execute<TResult>(Expression expression)
        {
            // Terminal operators also download every matching entity first, so Count() transfers
            // them all.
            return InMemory(expression, out var local).Provider.Execute<TResult>(local);
        }

        public IQueryable CreateQuery(Expression expression)
        {
            throw new NotSupportedException();
        }

        public object Execute(Expression expression)
        {
            throw new NotSupportedException();
        }

        private IQueryable<T> InMemory(Expression expression, out Expression local)
        {
            var results = this.ToList().AsQueryable();
            // The replacement constant is typed IQueryable<T> so the Queryable method calls in the
            // tree still bind to it.
            local = new SourceReplacer(Expression, Expression.Constant(results, typeof(IQueryable<T>))).Visit(expression);
            return results;
        }

        private static string Filter(Expression expression)
        {
            if (expression.NodeType == ExpressionType.AndAlso)
            {
                var and = (BinaryExpression)expression;
                // E.g. r.A == 1 && r.B != null gives "A eq 1 and B ne null".
                return Filter(and.Left) + " and " + Filter(and.Right);
            }
            string op;
            var binary = expression as BinaryExpression;
            if (binary == null || !Operators.TryGetValue(binary.NodeType, out op))
                throw new NotSupportedException("The server can't filter on " + expression);
            // The left side is tried first; the side that is not a property is compiled by
            // Literal, so it must not use the lambda parameter.
            var name = PropertyName(binary.Left);
            if (name != null)
                return name + " " + op + " " + Literal(binary.Right);
            name = PropertyName(binary.Right);
            if (name != null)
                return name + " " + Flipped[op] + " " + Literal(binary.Left);
            throw new NotSupportedException("The server can't filter on " + expression);
        }

        private static string PropertyName(Expression expression)
        {
            // Strips casts such as the one C# puts around an enum property compared with an enum
            // value.
            while (expression.NodeType == ExpressionType.Convert)
                expression = ((UnaryExpression)expression).Operand;
            var member = expression as MemberExpression;
            // Only a direct property of the parameter counts; r.Owner.Name returns null.
            if (member == null || !(member.Expression is ParameterExpression))
                return null;
            // The XML element name keeps the filter in the wire's spelling, so RoleID is sent as
            // RoleId.
            var element = member.Member.GetCustomAttribute<XmlElementAttribute>();
            return element != null && !String.IsNullOrEmpty(element.ElementName) ? element.ElementName : member.Member.Name;
        }

        private static string Literal(Expression expression)
        {
            // Compiles and runs the expression on its own to get its current value.
            var value = Expression.Lambda(expression).Compile().DynamicInvoke();
            if (value == null)
                return "null";
            if (value is bool)
                return (bool)value ? "true" : "false";
            // The DateTime's Kind is ignored, so no offset is ever written.
            if (value is DateTime)
                return "datetime'" + ((DateTime)value).ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) + "'";
            // E.g. O'Neil is written 'O''Neil'.
            if (value is string)
                return "'" + ((string)value).Replace("'", "''") + "'";
            // Enums are sent as their number, e.g. RoleInternalType.LimitedAccessUser as 3.
            if (value is Enum)
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()));
            // Invariant culture keeps 1.5 as "1.5" whatever the machine's locale.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private class SourceReplacer : ExpressionVisitor
        {
            private readonly Expression _from;
            private readonly Expression _to;

            public SourceReplacer(Expression from, Expression to)
            {
                _from = from;
                _to = to;
            }

            public override Expression Visit(Expression node)
            {
                // Reference equality: only the exact node given as _from is swapped; its subtree
                // is not visited.
                return node == _from ? _to : base.Visit(node);
            }
        }
    }
}
