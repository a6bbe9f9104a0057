using System;

namespace EvbeVel.Exceptions
{
    /// <summary>The server answered 404; thrown by the request pipeline.</summary>
    [Serializable]
    public class ObjectNotFoundException : EpClientException
    {
        public ObjectNotFoundException(string message) : base(message) { }
    }
}
