using System;
using System.Collections.Generic;
using System.Linq;

namespace EvbeVel.Client.Http.EntityClient
{
    /// <summary>Query options; <see cref="ToString"/> gives the query string, name=value pairs escaped and joined by '&amp;'.</summary>
    public class HttpNameValueCollection : Dictionary<string, string[]>
    {
        public override string ToString()
        {
            return String.Join("&", this.SelectMany(option => option.Value.Select(value =>
                Uri.EscapeDataString(option.Key) + "=" + Uri.EscapeDataString(value))));
        }
    }
}
