namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// The MonitoringTabChoicesEnum is used to determine which tab is currently active 
    /// </summary>
    public enum MonitoringTabChoicesEnum
    {
        /// <summary>
        /// RealTime is pinned to 0 so it matches the first tab index.
        /// </summary>
        RealTime = 0,
        DepthProfile
    }
}
