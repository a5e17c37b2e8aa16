/*
 * Event data telling whether a server exchange succeeded, plus a message that defaults to empty;
 * success is fixed at construction while Message stays settable.
 */
using System;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    public class UpdateServerCommunicationArgs : EventArgs
    {
        public UpdateServerCommunicationArgs(bool success)
        {
            _commSuccessful = success;
            Message = "";
        }

        public UpdateServerCommunicationArgs(bool success, string message)
        {
            _commSuccessful = success;
            Message = message;
        }

        private bool _commSuccessful;
        public bool CommunicationSuccessful { get { return _commSuccessful; } }
        public string Message { get; set; }
    }
}
