/*
 * Exposes the system's software and firmware version entries as a bindable collection. The
 * collection is read from the repository on first access and cached.
 */
using System.Collections.ObjectModel;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using log4net;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class ExternalDependenciesViewModel : WorkspaceViewModel
    {
        private ObservableCollection<ParameterViewModel> _allExternalDependencies;

        /** Constructor */
        public ExternalDependenciesViewModel() : base(GlobalSettings.Instance.SettingsLogger) { }

        /// <summary>
        /// Returns collection of all software and firmware versions
        /// </summary>
        public ObservableCollection<ParameterViewModel> AllExternalDependencies
        {
            get
            {
                // Filled once, on first read; later changes in the repository are not picked up by
                // this instance.
                if (_allExternalDependencies == null)
                {
                    //get the system version info
                    var versionCollection = ExternalDependencyRepository.GetSystemExternalDependecies();

                    // The repository result is copied into a new ObservableCollection, so views
                    // bind to this copy.
                    _allExternalDependencies = new ObservableCollection<ParameterViewModel>(versionCollection) ;
                }
                return _allExternalDependencies;

            }
        }
    }
}
