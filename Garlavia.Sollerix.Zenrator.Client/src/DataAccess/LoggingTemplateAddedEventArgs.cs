using System;
using Garlavia.Sollerix.Zenrator.Client.Model;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Event arguments carrying the logging template that was added.
    /// </summary>
    public class LoggingTemplateAddedEventArgs : EventArgs
    {
        public LoggingTemplateAddedEventArgs(LogFileTemplate newLoggingTemplate)
        {
            NewLoggingTemplate = newLoggingTemplate;
        }

        public LogFileTemplate NewLoggingTemplate { get; private set; }
    }
}
