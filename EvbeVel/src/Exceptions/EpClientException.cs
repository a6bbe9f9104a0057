/*
 * Base exception for client errors with the four standard constructors; message and inner must be
 * non-null, and the protected constructor supports deserialization.
 */
using System;
using System.Runtime.Serialization;
using JetBrains.Annotations;

namespace EvbeVel.Exceptions
{
    [Serializable]
    public class EpClientException : Exception
    {
        public EpClientException() { }
        /// <summary>
        /// The null check runs after the base constructor has already received the message.
        /// </summary>
        public EpClientException([NotNull] string message) : base(message) { if (message == null)throw new ArgumentNullException("message"); }
        public EpClientException([NotNull] string message, [NotNull] Exception inner) : base(message, inner) { if (message == null)throw new ArgumentNullException("message");if (inner == null)throw new ArgumentNullException("inner"); }
        protected EpClientException([NotNull] SerializationInfo info,StreamingContext context) : base(info, context) { }
    }
}
