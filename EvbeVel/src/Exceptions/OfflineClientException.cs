using System;

namespace EvbeVel.Exceptions
{
    /// <summary>A call was made before the client connected.</summary>
    [Serializable]
    public class OfflineClientException : EpClientException
    {
        public OfflineClientException() : base("The client is not connected to Easy Projects.") { }
    }
}
