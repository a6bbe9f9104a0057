using System;

namespace EvbeVel.Exceptions
{
    /// <summary>The server answered 500; thrown by the request pipeline.</summary>
    [Serializable]
    public class InternalServerErrorException : EpClientException
    {
        public InternalServerErrorException(string message) : base(message) { }
    }
}
