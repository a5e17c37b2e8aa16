using System;
using Garlavia.Sollerix.Zenrator.Client.Model;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Event arguments carrying the office that was added.
    /// </summary>
    public class OfficeAddedEventArgs : EventArgs
    {
        /// <summary>
        /// The office is held as passed; the event carries this reference to handlers.
        /// </summary>
        public OfficeAddedEventArgs(Office newOffice)
        {
            NewOffice = newOffice;
        }

        public Office NewOffice { get; private set; }
    }

    /// <summary>
    /// Event arguments carrying the ID of the office that was deleted.
    /// </summary>
    public class OfficeDeletedEventArgs : EventArgs
    {
        /// <summary>
        /// Only the ID is carried because the office no longer exists once this is raised.
        /// </summary>
        public OfficeDeletedEventArgs(long officeID)
        {
            OfficeID = officeID;
        }

        public long OfficeID { get; private set; }
    }
}
