namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    using System;

    /// <summary>
    /// Communication Error Exception class
    /// </summary>
    public class CommErrorException : AlvoviaBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommErrorException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public CommErrorException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommErrorException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerEx">Tha inner exception.</param>
        public CommErrorException(string message, Exception innerEx)
            : base(message, innerEx)
        { }
    }
}
