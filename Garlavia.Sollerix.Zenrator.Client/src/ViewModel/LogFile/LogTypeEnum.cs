namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    /// <summary>
    ///VMenum of major data types of log file. Keep for fast query
    /// </summary>
    public enum LogTypeEnum
    {
        ManualLog,
        Discrete,
        Interval,
        DepthProfile
    }
}
