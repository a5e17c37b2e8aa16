namespace Garlavia.Sollerix.Zenrator.Client.MultiThreadedBinding
{
    using System;
    using System.Diagnostics;
    
    /// <summary>
    /// Defines a few overloads for raising delegates
    /// </summary>
    public static class EventHelper
    {
        /// <summary>
        /// To be used to create arguments for the event being raised.
        /// </summary>
        /// <typeparam name="T">An return type of some new <see cref="EventArgs"/></typeparam>
        /// <returns>An new instance of the <see cref="EventArgs"/> object</returns>
        public delegate
            T CreateEventArguments<T>()
            where T : EventArgs;

        /// <summary>
        /// Raises the given event handler with empty event arguments.
        /// </summary>
        /// <param name="handler">The event handler to raise.</param>
        /// <param name="sender">The event destination (can be null).</param>
        [DebuggerHidden]
        public static void Raise(EventHandler handler, object sender)
        {
            // The handler is the caller's copy of the event field. It cannot turn null between
            // this check and the call, even if another thread unsubscribes meanwhile.
            if (handler != null)
            {
                handler(sender, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the given event handler with the given event arguments.
        /// </summary>
        /// <param name="handler">The event handler to raise.</param>
        /// <param name="sender">The event destination (can be null).</param>
        /// <param name="e">Arguments describing the event.</param>
        [DebuggerHidden]
        public static void Raise(Delegate handler, object sender, EventArgs e)
        {
            if (handler != null)
            {
                // DynamicInvoke binds late. Arguments that don't fit the delegate's signature fail
                // only at run time, and exceptions thrown by a handler arrive wrapped in
                // TargetInvocationException.
                handler.DynamicInvoke(sender, e);
            }
        }

        /// <summary>
        /// Raises the given event handler with the given event arguments.
        /// </summary>
        /// <typeparam name="T">Type of the event arguments</typeparam>
        /// <param name="handler">The event handler to raise.</param>
        /// <param name="sender">The event destination (can be null).</param>
        /// <param name="e">Arguments describing the event.</param>
        [DebuggerHidden]
        public static void Raise<T>(EventHandler<T> handler, object sender, T e) where T : EventArgs
        {
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Raises the given event handler with the given event arguments creator method.
        /// </summary>
        /// <typeparam name="T">Type of the event arguments</typeparam>
        /// <param name="handler">The event handler to raise.</param>
        /// <param name="sender">The event destination (can be null).</param>
        /// <param name="createEventArguments">Method to create arguments describing the event.</param>
        [DebuggerHidden]
        public static void Raise<T>(EventHandler<T> handler, object sender, CreateEventArguments<T> createEventArguments) where T : EventArgs
        {
            // The creator is checked even when nobody is subscribed, so a null creator always
            // fails here.
            ArgumentHelper.AssertNotNull(createEventArguments, "createEventArguments");

            // The arguments are only built when there is a subscriber, so raising with no
            // subscribers allocates nothing.
            if (handler != null)
            {
                handler(sender, createEventArguments());
            }
        }
    }
}
