using System;

namespace EvbeVel.Client
{
    public class EpClientSettings
    {
        /// <summary>The site root, ending with '/', e.g. http://127.0.0.1:8080/.</summary>
        public Uri EasyProjectsRoot { get; set; }
        public bool IgnoreSslErrors { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
    }
}
