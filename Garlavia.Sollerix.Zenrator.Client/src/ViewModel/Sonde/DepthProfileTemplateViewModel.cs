/*
 * Wraps one depth profile template model so a dialog can edit it and save it through the template
 * repository. Each property setter writes straight into the shared model object, returns early
 * when the value is unchanged, and raises change notification, so edits reach the model before
 * Save runs. Save only adds templates the repository does not yet contain. Validation comes from
 * the model's IDataErrorInfo, and each lookup also asks WPF to re-check the save command.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde {
    public class DepthProfileTemplateViewModel : DialogViewModelBase, IDataErrorInfo {
        readonly DepthProfileTemplate _template;
        readonly DepthProfileTemplateRepository _templateRepository;

        bool _isSelected;
        RelayCommand _saveCommand;

        /// <summary>
        /// Both arguments are required, and a null for either throws ArgumentNullException. The
        /// logger comes from the global settings singleton, so that singleton must exist before any
        /// template dialog is built.
        /// </summary>
        public DepthProfileTemplateViewModel(DepthProfileTemplate template, DepthProfileTemplateRepository 
            templateRepository):base(Settings.GlobalSettings.Instance.ClientLogger ) {

            if (template == null) {
                throw new ArgumentNullException("template");
            }
            if (templateRepository == null) {
                throw new ArgumentNullException("templateRepository");
            }

            _template = template;
            _templateRepository = templateRepository;

        }

        public int WindowWidth { get { return 330; } }
        public int WindowHeight { get { return 250; } }


        public Int64 ID {
            get { return _template.ID; }
        }

        /// <summary>
        /// Doubles each underscore, so "deep_cast" becomes "deep__cast"; the TemplateName setter
        /// raises a change for this property as well, which keeps the two in step.
        /// </summary>
        public String TemplateNameEscaped{
            get { return _template.TemplateName.Replace("_", "__"); }
        }

        public String TemplateName {
            get { return _template.TemplateName; }
            set {
                if (value == _template.TemplateName)
                    return;

                _template.TemplateName = value;

                base.OnPropertyChanged("TemplateName");
                base.OnPropertyChanged("TemplateNameEscaped");
            }
        }

        public float DepthIncrement {
            get { return _template.DepthIncrement; }
            set {
                if (value == _template.DepthIncrement)
                    return;

                _template.DepthIncrement = value;
                base.OnPropertyChanged("DepthIncrement");
            }
        }

        public int SurfaceMeasurement {
            get { return _template.SurfaceMeasurement; }
            set {
                if (value == _template.SurfaceMeasurement)
                    return;

                _template.SurfaceMeasurement = value;
                base.OnPropertyChanged("SurfaceMeasurement");
            }
        }

        public int BottomMeasurement {
            get { return _template.BottomMeasurement; }
            set {
                if (value == _template.BottomMeasurement)
                    return;

                _template.BottomMeasurement = value;
                base.OnPropertyChanged("BottomMeasurement");
            }
        }

        public int UnitsIndex {
            get { return _template.UnitsIndex; }
            set {
                if (value == _template.UnitsIndex)
                    return;

                _template.UnitsIndex = value;
                base.OnPropertyChanged("UnitsIndex");
            }
        }

        public bool IsTopToBottom {
            get { return _template.IsTopToBottom; }
            set {
                if (value == _template.IsTopToBottom)
                    return;

                _template.IsTopToBottom = value;
                base.OnPropertyChanged("IsTopToBottom");
            }
        }

        public bool IsAutomatic {
            get { return _template.IsAutomatic; }
            set {
                if (value == _template.IsAutomatic)
                    return;

                _template.IsAutomatic = value;
                base.OnPropertyChanged("IsAutomatic");
            }
        }

        public bool IsAutoDepth {
            get { return _template.IsAutoDepth; }
            set {
                if (value == _template.IsAutoDepth)
                    return;

                _template.IsAutoDepth = value;
                base.OnPropertyChanged("IsAutoDepth");
            }
        }

        public int ManualDepth {
            get {
                // A null manual depth is shown as 0.
                return _template.ManualDepth == null ? 0 : (int)_template.ManualDepth;
            }
            set {
                // The int is compared with the nullable stored value, so when the model holds
                // null, setting 0 gives 0 == null, which is false; 0 is then stored and a change
                // is raised.
                if (value == _template.ManualDepth) 
                    return;

                _template.ManualDepth = value;
                base.OnPropertyChanged("ManualDepth");
            }
        }

        public bool UseStabilityCheck {
            get { return _template.UseStabilityCheck; }
            set {
                if (value == _template.UseStabilityCheck)
                    return;

                _template.UseStabilityCheck = value;
                base.OnPropertyChanged("UseStabilityCheck");
            }
        }

        /// <summary>
        /// Gets the dialog title: the "edit template" text if the template is already stored,
        /// otherwise the "new template" text.
        /// </summary>
        public override String DisplayName {
            get {
                // The title follows whether the repository already holds this model object, so it
                // switches after a new template is added.
                if (_templateRepository.ContainsTemplate(_template)) {
                    return ConfigFile.UIStrings.Monitoring_EditTemplate;
                } else {
                    return ConfigFile.UIStrings.Monitoring_NewTemplate;
                }
            }
        }

        /// <summary>
        /// Is this template selected in the TemplateList?
        /// </summary>
        public bool IsSelected {
            get { return _isSelected; }
            set {
                if (value == _isSelected)
                    return;
                _isSelected = value;
                base.OnPropertyChanged("IsSelected");
            }
        }


        public ICommand SaveCommand {
            get {
                if (_saveCommand == null) {
                    // Created once and cached; CanSave is its enable test, so the button stays
                    // disabled while the template is invalid.
                    _saveCommand = new RelayCommand(param => this.Save(), param => this.CanSave);
                }
                return _saveCommand;
            }
        }

        /// <summary>
        /// Save the template to the database, if valid
        /// </summary>
        public void Save() {

            // Direct callers bypass the command's enable test, so an invalid template makes this
            // throw rather than be stored.
            if (!_template.IsValid)
                throw new InvalidOperationException("Unable to save");

            // Templates already in the repository are not re-added; their edits were already
            // written into the model by the setters.
            if (this.IsNewTemplate) {
                _templateRepository.AddTemplate(_template);
            }
            // After AddTemplate, DisplayName now reads as the edit title, so bound views must be
            // told to refresh it.
            base.OnPropertyChanged("DisplayName");
        }

        bool IsNewTemplate {
            get { return !(_templateRepository.ContainsTemplate(_template)); }
        }

        bool CanSave {
            get { return _template.IsValid; }
        }

        /// <summary>
        /// Uses the same validity test that enables SaveCommand.
        /// </summary>
        protected override bool OnOk {
            get { return CanSave; }
        }

        #region IDataErrorInfo
        string IDataErrorInfo.Error {
            get { return (_template as IDataErrorInfo).Error; }
        }

        string IDataErrorInfo.this[string propertyName] {
            get {
                // The model must implement IDataErrorInfo; otherwise the as-cast yields null and
                // this lookup throws.
                string error = (_template as IDataErrorInfo)[propertyName];

                // for some reason we need to manually tell the save command to update
                CommandManager.InvalidateRequerySuggested();

                return error;
            }
        }
        #endregion

    }
}
