using System;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Handlers that catch AlvoviaBaseException also catch these parse failures.
    /// </summary>
    internal class ParseErrorException : AlvoviaBaseException
    {
        public ParseErrorException(string message)
            : base(message)
        { }

        public ParseErrorException(string message, Exception innerEx)
            : base(message, innerEx)
        { }
    }
}
