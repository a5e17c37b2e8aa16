namespace Garlavia.Sollerix.Zenrator.Client.MultiThreadedBinding
{
    using System;

    /// <summary>
    /// Checks of method arguments.
    /// </summary>
    public static class ArgumentHelper
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> when the argument is null.
        /// </summary>
        public static void AssertNotNull<T>(T argument, string argumentName) where T : class
        {
            if (argument == null)
                throw new ArgumentNullException(argumentName);
        }
    }
}
