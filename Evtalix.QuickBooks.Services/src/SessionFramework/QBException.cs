/*
 * Exception that holds only a message and rejects a null one.
 */
namespace Evtalix.QuickBooks.Services.SessionFramework {
    using System;
    
    public class QBException : System.Exception {
        
        /// <summary>
        /// Private, so every instance has to be built with a message.
        /// </summary>
        private QBException() {
        }
        
        public QBException(string sMsg) : 
                base(sMsg) {
            if ((sMsg == null)) {
                throw new System.ArgumentNullException("sMsg", "[NullGuard] sMsg is null.");
            }
        }
        
        /// <summary>
        /// Gives back just the message, leaving out the type name and stack trace that the default
        /// Exception text includes.
        /// </summary>
        public override string ToString() {
            string x = base.Message;
            if ((x != null)) {
                return x;
            }
            throw new System.InvalidOperationException("[NullGuard] Return value of method \'System.String Evtalix.QuickBooks.Services.SessionFramework.QBException::ToString()\' is null.");
        }
    }
}
