/*
 * Gives the file-loading workspace a view model with no members of its own, which only hands the
 * global log-file logger to its base class.
 */
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.Windows.Controls;
using Garlavia.Sollerix.Zenrator.Client.UserControls;


namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class LoadingFileViewModel : WorkspaceViewModel
    {
        public LoadingFileViewModel()
            : base(GlobalSettings.Instance.LogFileLogger)
        {
           
        }
    }
}
