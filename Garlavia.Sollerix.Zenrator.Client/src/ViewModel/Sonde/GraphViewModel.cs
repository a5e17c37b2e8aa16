/*
 * Gives the monitoring page a workspace that logs through the monitoring logger and takes the
 * monitoring navigation title; it adds no behaviour of its own.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Workspace of the sonde's graph page (MainSondeWorkspaceViewModel.ShowGraph).
    /// </summary>
    public class GraphViewModel : WorkspaceViewModel
    {
        public GraphViewModel()
            : base(GlobalSettings.Instance.MonitoringLogger)
        {
            DisplayName = UIStrings.NavBar_Monitoring;
        }
    }
}
