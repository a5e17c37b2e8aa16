/*
 * Switches the tab's Workspace between one settings view model that lives as long as the tab and a
 * monitoring view model that is built on each start. StartDepthProfile builds the monitoring view
 * model from the settings, subscribes to its CreateNewLog event and makes it the workspace. That
 * event tears the monitoring view model down and puts the settings back. StartCmd is enabled only
 * while no monitoring view model exists, so at most one runs at a time. Disposal stops any
 * monitoring before it disposes the settings.
 */
using System;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// The depth profile tab (DepthProfileViewBase): first its settings, then, once started, the
    /// live profile; a new log returns to the settings.
    /// </summary>
    public class MainDepthProfileViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Each monitoring view model is built from this same instance, so settings edited before a
        /// start carry into that run and stay after it.
        /// </summary>
        private readonly DepthProfileSettingsViewModel _settings;
        /// <summary>
        /// Non-null only between StartDepthProfile and StopDepthProfile; StartCmd's CanExecute
        /// tests it.
        /// </summary>
        private DepthProfileMonitoringViewModel _monitoring;
        /// <summary>
        /// The constructor sets this field directly, not through the Workspace setter, so the
        /// settings are not activated and no change is raised while the object is being built.
        /// </summary>
        private WorkspaceViewModel _workspace;
        private RelayCommand _startCmd;

        public MainDepthProfileViewModel()
            : base(GlobalSettings.Instance.MonitoringLogger)
        {
            DisplayName = UIStrings.Monitoring_DepthProfile;
            _settings = new DepthProfileSettingsViewModel();
            _settings.ParentVM = this;
            _workspace = _settings;
        }

        public DepthProfileSettingsViewModel DepthProfileSettings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Null until a profile is started.
        /// </summary>
        public DepthProfileMonitoringViewModel DepthProfileMonitoring
        {
            get { return _monitoring; }
        }

        public WorkspaceViewModel Workspace
        {
            get { return _workspace; }
            // Activated runs on the new workspace before the change is raised, so the view bound
            // to Workspace gets an already activated view model.
            private set
            {
                _workspace = value;
                _workspace.Activated();
                OnPropertyChanged("Workspace");
            }
        }

        public ICommand StartCmd
        {
            get { return _startCmd ?? (_startCmd = new RelayCommand(param => StartDepthProfile(), param => _monitoring == null)); }
        }

        public override void Activated()
        {
            base.Activated();
            // Activation is passed on only to a running monitoring view model, not to the
            // settings.
            if (_monitoring != null)
            {
                _monitoring.Activated();
            }
        }

        private void StartDepthProfile()
        {
            UIServices.SetBusyState();
            _monitoring = new DepthProfileMonitoringViewModel(_settings);
            _monitoring.ParentVM = this;
            // Removed again in StopDepthProfile before disposal, so a disposed monitoring view
            // model no longer calls back into this tab.
            _monitoring.CreateNewLog += Monitoring_CreateNewLog;
            OnPropertyChanged("DepthProfileMonitoring");
            Workspace = _monitoring;
        }

        private void Monitoring_CreateNewLog(object sender, EventArgs e)
        {
            // Disposing and clearing _monitoring first re-enables StartCmd before the settings
            // view returns.
            StopDepthProfile();
            Workspace = _settings;
        }

        private void StopDepthProfile()
        {
            // The null check makes repeated calls harmless, for example OnDispose after a new log
            // has already stopped the profile.
            if (_monitoring != null)
            {
                _monitoring.CreateNewLog -= Monitoring_CreateNewLog;
                _monitoring.Dispose();
                _monitoring = null;
                OnPropertyChanged("DepthProfileMonitoring");
            }
        }

        protected override void OnDispose()
        {
            StopDepthProfile();
            _settings.Dispose();
            base.OnDispose();
        }
    }
}
