/*
 * Holds the editable settings of a depth profile and the saved templates they can be filled from.
 * The constructor loads templates from the repository, sets defaults, and copies the first
 * template over them. SelectedTemplateChanged copies a chosen template in, and NewTemplate stores
 * the current values as a template after a naming dialog, then reloads and reselects it.
 * DepthProfileMonitoringViewModel reads units, increment, direction and capture mode from here.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Settings of a depth profile (DepthProfileSettingsView): taken from a saved template and
    /// editable before the profile starts, plus the file the captured data is saved to.
    /// </summary>
    public class DepthProfileSettingsViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Units of the depth reading; stored as its number in a template's UnitsIndex.
        /// </summary>
        public enum EDepthUnits
        {
            /// <summary>
            /// Meters is 0 and Feet is 1; changing this order would load saved UnitsIndex values as
            /// the other unit.
            /// </summary>
            Meters,
            Feet
        }

        private readonly DepthProfileTemplateRepository _templateRepository;
        private readonly IDialogService _dialogService;
        private readonly SaveDataCaptureViewModel _saveDataCaptureVM = new SaveDataCaptureViewModel();
        private ObservableCollection<DepthProfileTemplate> _templates;
        private RelayCommand _newTemplateCmd;

        public DepthProfileSettingsViewModel()
            : base(GlobalSettings.Instance.MonitoringLogger)
        {
            DisplayName = UIStrings.Monitoring_DepthProfile;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
            _templateRepository = new DepthProfileTemplateRepository(GlobalSettings.Instance.DefaultConnectionString);
            _templates = new ObservableCollection<DepthProfileTemplate>(_templateRepository.GetTemplates());
            // These defaults stay only when no template exists, because the first template, if
            // any, overrides them straight after.
            IsAutomatic = true;
            IsTopToBottom = true;
            IsAutoDepth = true;
            DepthIncrement = 1;
            // FirstOrDefault gives null on an empty list, and SelectedTemplateChanged then copies
            // nothing.
            SelectedTemplate = _templates.FirstOrDefault();
            SelectedTemplateChanged();
        }

        #region Properties

        public ObservableCollection<DepthProfileTemplate> Templates
        {
            get { return _templates; }
        }

        public DepthProfileTemplate SelectedTemplate { get; set; }

        public float DepthIncrement { get; set; }

        public int SurfaceMeasurement { get; set; }

        public int BottomMeasurement { get; set; }

        public bool IsTopToBottom { get; set; }

        public bool IsAutomatic { get; set; }

        public bool IsManual
        {
            get { return !IsAutomatic; }
            // There is no separate storage: setting IsManual true turns IsAutomatic false, and the
            // reverse.
            set { IsAutomatic = !value; }
        }

        public bool IsAutoDepth { get; set; }

        public int? ManualDepth { get; set; }

        public bool UseStabilityCheck { get; set; }

        public EDepthUnits Units { get; set; }

        public string DepthAndUnits
        {
            // For example, Feet gives the depth label followed by "(ft)".
            get { return string.Format("{0} ({1})", UIStrings.Monitoring_Depth, Units == EDepthUnits.Feet ? "ft" : "m"); }
        }

        /// <summary>
        /// File name, folder, user, office and location of the profile's log.
        /// </summary>
        public SaveDataCaptureViewModel SaveDataCaptureVM
        {
            get { return _saveDataCaptureVM; }
        }

        #endregion

        public ICommand NewTemplateCmd
        {
            get { return _newTemplateCmd ?? (_newTemplateCmd = new RelayCommand(param => NewTemplate())); }
        }

        /// <summary>
        /// Copies the chosen template into the settings.
        /// </summary>
        public void SelectedTemplateChanged()
        {
            DepthProfileTemplate t = SelectedTemplate;
            if (t != null)
            {
                DepthIncrement = t.DepthIncrement;
                SurfaceMeasurement = t.SurfaceMeasurement;
                BottomMeasurement = t.BottomMeasurement;
                IsTopToBottom = t.IsTopToBottom;
                IsAutomatic = t.IsAutomatic;
                IsAutoDepth = t.IsAutoDepth;
                ManualDepth = t.ManualDepth;
                UseStabilityCheck = t.UseStabilityCheck;
                // The stored integer is cast directly, so 1 becomes Feet and 0 becomes Meters.
                Units = (EDepthUnits)t.UnitsIndex;
            }
            // The empty name tells WPF bindings that every property changed, since the setters
            // above are auto-properties that notify nothing.
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Saves the current settings as a new template (after naming it) and selects it.
        /// </summary>
        private void NewTemplate()
        {
            // The template is built from the current values with id 0 and an empty name; the
            // naming happens in the dialog.
            DepthProfileTemplate t = DepthProfileTemplate.CreateDepthProfileTemplate(0, string.Empty, DepthIncrement,
                SurfaceMeasurement, BottomMeasurement, IsTopToBottom, IsAutomatic, IsAutoDepth, ManualDepth, UseStabilityCheck, Units);
            DepthProfileTemplateViewModel vm = new DepthProfileTemplateViewModel(t, _templateRepository);
            vm.DisplayName = UIStrings.Monitoring_NewTemplate;
            // Cancelling saves nothing and keeps the current selection.
            if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, vm) == true)
            {
                vm.Save();
                // The reload replaces the collection instance, so Templates must be raised
                // explicitly below.
                _templates = new ObservableCollection<DepthProfileTemplate>(_templateRepository.GetTemplates());
                // Reselection is by name; if the reloaded list has no match, the new template
                // object itself is selected.
                SelectedTemplate = _templates.FirstOrDefault(x => x.TemplateName == t.TemplateName) ?? t;
                OnPropertyChanged("Templates");
                // Copying the selected template back keeps the editable values equal to what was
                // stored.
                SelectedTemplateChanged();
            }
        }
    }
}
