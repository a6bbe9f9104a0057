/*
 * Exception that pairs a required message with an integer index, which callers read through
 * ErrorIndex.
 */
namespace Evtalix.QuickBooks.Services.SessionFramework {
    using System;
    
    public class QBResultException : System.Exception {
        
        private readonly int _index;
        
        /// <summary>
        /// Private, so every instance has to be built with both an index and a message.
        /// </summary>
        private QBResultException() {
        }
        
        public QBResultException(int index, string errorMsg) : 
                base(errorMsg) {
            if ((errorMsg == null)) {
                throw new System.ArgumentNullException("errorMsg", "[NullGuard] errorMsg is null.");
            }
            this._index = index;
        }
        
        public int ErrorIndex {
            get {
                return this._index;
            }
        }
    }
}
