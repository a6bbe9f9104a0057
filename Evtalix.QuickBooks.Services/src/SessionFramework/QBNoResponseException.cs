/*
 * Exception that pairs a required message with an integer index, which callers read through
 * ErrorIndex.
 */
namespace Evtalix.QuickBooks.Services.SessionFramework {
    using System;
    
    public class QBNoResponseException : System.Exception {
        
        /// <summary>
        /// Written only by the public constructor and read-only afterwards, so ErrorIndex is fixed
        /// for the life of the exception.
        /// </summary>
        private readonly int _index;
        
        private QBNoResponseException() {
        }
        
        public QBNoResponseException(int index, string errorMsg) : 
                base(errorMsg) {
            // A null message throws ArgumentNullException before the index is stored.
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
        
        /// <summary>
        /// Keeps the full base Exception text, unlike QBException, which returns only its message.
        /// </summary>
        public override string ToString() {
            string x = base.ToString();
            if ((x != null)) {
                return x;
            }
            throw new System.InvalidOperationException("[NullGuard] Return value of method \'System.String Evtalix.QuickBooks.Services.SessionFramework.QBNoResponseException::ToS" +
                    "tring()\' is null.");
        }
    }
}
