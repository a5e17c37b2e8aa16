namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    using System;

    /// <summary>
    /// Alvovia Base Exception
    /// </summary>
    public class AlvoviaBaseException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AlvoviaBaseException"/> class.
        /// </summary>
        /// <param name="message">Exception message.</param>
        public AlvoviaBaseException(string message)
            : base(message)
        { }

        /// <summary>
        /// Initializes a new instance of the <see cref="AlvoviaBaseException"/> class. 
        /// </summary>
        /// <param name="message">Exception message.</param>
        /// <param name="innerEx">Tha inner exception.</param>
        public AlvoviaBaseException(string message, Exception innerEx)
            : base(message, innerEx)
        { }
    }
}
