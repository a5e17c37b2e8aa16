namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    /// <summary>
    /// Status rules
    /// </summary>
    public enum StatusEnum
    {
        /// <summary>
        /// Ordered by rising severity, so comparisons between states depend on this order.
        /// </summary>
        Good,
        Warning,
        Alarm
    }
}
