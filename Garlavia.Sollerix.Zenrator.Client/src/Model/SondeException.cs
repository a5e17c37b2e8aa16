/*
 * Carries a message and an ID and implements IDataErrorInfo so that it never reports an error:
 * Error and the indexer return null for every column, and IsValid is always true.
 */
using System.ComponentModel;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    internal class SondeException : IDataErrorInfo
    {
        public SondeException()
        {

        }

        #region IDataErrorInfo Members

        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get { return null; }
        }

        public bool IsValid 
        {
            get { return true; }
        }

        #endregion

        #region Properties
        public string Message { get; set; }
        public long ID { get; set; }
        
        #endregion
    }

    
}
