/*
 * Runs the monitoring page, which has two tabs: a realtime view and a depth profile view. Each tab
 * is created the first time its property is read and is then kept for the life of this object.
 * Activating the page turns live monitoring on in the global settings, then activates the base and
 * any tabs that exist. Disposing the page releases any created tabs before the base. A static
 * reference to the newest instance lets login status changes raise a property change on that page.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class MonitoringOverviewViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Every constructor call overwrites this, so it holds the most recently built instance.
        /// The static login methods do nothing while it is null.
        /// </summary>
        private static MonitoringOverviewViewModel _monitoringOverviewViewModel;

        private RealtimeViewModel _realtimeWorkspace;
        private MainDepthProfileViewModel _depthProfileWorkspace;
        private bool _depthProfileSelected = false;
        private int _selectedTab;

        public MonitoringOverviewViewModel()
            : base(Garlavia.Sollerix.Zenrator.Client.Settings.GlobalSettings.Instance.MonitoringLogger)
        {
            base.DisplayName = UIStrings.NavBar_Monitoring;
            _monitoringOverviewViewModel = this;
        }

        public override void Activated()
        {
            // This is set before base.Activated runs, so the base and the tabs already see live
            // monitoring switched on.
            Settings.GlobalSettings.Instance.LiveMonitoring = true;
            base.Activated();

            // Only already created tabs are activated; activation alone does not create one. A
            // running depth profile re-sends its parameter group, as another page may have set its own.
            if (_realtimeWorkspace != null)
            {
                _realtimeWorkspace.Activated();
            }
            if (_depthProfileWorkspace != null)
            {
                _depthProfileWorkspace.Activated();
            }
        }

        protected override void OnDispose()
        {
            // The fields are checked directly, because reading the lazy properties here would
            // create tabs only to dispose them.
            if (_realtimeWorkspace != null)
            {
                _realtimeWorkspace.Dispose();
            }
            if (_depthProfileWorkspace != null)
            {
                _depthProfileWorkspace.Dispose();
            }

            base.OnDispose();
        }

        public override bool PromptOnExit 
        {
            get
            {
                // Only tabs that already exist are asked, and the depth profile tab also needs a
                // non-null monitoring model. A value assigned through the setter is passed to the
                // base but is not read here.
                if (_realtimeWorkspace != null && _realtimeWorkspace.DataCaptureVM.PromptOnExit)
                {
                    return true;
                }
                if (_depthProfileWorkspace != null && _depthProfileWorkspace.DepthProfileMonitoring != null && _depthProfileWorkspace.DepthProfileMonitoring.DataCaptureVM.PromptOnExit)
                {
                    return true;
                }

                return false;
            }
            set
            {
                base.PromptOnExit = value;
            }
             
        }

        public RealtimeViewModel RealtimeWorkspace
        {
            get
            {   // lazy init
                if (_realtimeWorkspace == null)
                {
                    _realtimeWorkspace = new RealtimeViewModel();
                }
                return _realtimeWorkspace;
            }
        }

        public MainDepthProfileViewModel DepthProfileWorkspace
        {
            get
            {   // lazy init
                if (_depthProfileWorkspace == null)
                {
                    _depthProfileWorkspace = new MainDepthProfileViewModel();
                }
                return _depthProfileWorkspace;
            }
        }

        public bool DepthProfileSelected
        {
            get 
            { 
                return _depthProfileSelected; 
            }

            set
            {
                _depthProfileSelected = value;
            }            
        }

        public int SelectedTab
        {
            get { return _selectedTab; }

            set
            {
                // The index is cast to the enum, and a value matching neither case leaves
                // DepthProfileSelected unchanged. The busy state is set on every assignment, even
                // when the same index is assigned again.
                _selectedTab = value;
                Garlavia.Sollerix.Zenrator.Client.Settings.UIServices.SetBusyState();
                switch ((MonitoringTabChoicesEnum)_selectedTab)
                {
                    case MonitoringTabChoicesEnum.RealTime:
                        DepthProfileSelected = false;
                        break;
                    case MonitoringTabChoicesEnum.DepthProfile: 
                        DepthProfileSelected = true;
                        break;                   
                }
            }

        }

        public static void OnLoginStatusChanged(object sender, EventArgs e)
        {
            UpdateLoginProperties();
        }

        public static void UpdateLoginProperties()
        {
            if (_monitoringOverviewViewModel != null)
            {
                // Bindings on "DataCaptureVM" for this page are told to re-read it after each
                // login status change.
                _monitoringOverviewViewModel.OnPropertyChanged("DataCaptureVM");
            }
        }
    }
}
