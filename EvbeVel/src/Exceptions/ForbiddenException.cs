using System;

namespace EvbeVel.Exceptions
{
    /// <summary>The server answered 403; thrown by the request pipeline.</summary>
    [Serializable]
    public class ForbiddenException : EpClientException
    {
        public ForbiddenException(string message) : base(message) { }
    }
}
