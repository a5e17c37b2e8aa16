/*
 * Wraps one LogFileTemplate for an edit dialog and saves it through a LoggingTemplateRepository.
 * Most properties read and write the template directly, and raise a change notification only when
 * the new value differs, so the template object is the only store of the edited values. Whether
 * the template counts as new or existing is asked of the repository on every use. That answer
 * drives both the DisplayName caption and the choice between add and edit in Save. Validation
 * comes from the template's own IDataErrorInfo, and each error query re-triggers command requery,
 * so SaveCommand and OnOk follow the template's IsValid.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    using ConfigFile;
    using DataAccess;
    using Model;
    using Garlavia.Sollerix.HEPI;
    using Settings;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;

    /// <summary>
    /// Log file template, used with secondary log triggers
    /// </summary>
    public class LogFileTemplateViewModel : DialogViewModelBase, IDataErrorInfo
    {
        #region Declarations

        /// <summary>
        /// The wrapped model. Every property setter writes to it at once, before any Save, and
        /// nothing in this class undoes those writes if the dialog is cancelled.
        /// </summary>
        private readonly LogFileTemplate _template;
        /// <summary>
        /// Decides new versus existing through ContainsTemplate, and carries out add, edit and
        /// delete.
        /// </summary>
        private readonly LoggingTemplateRepository _templateRepository;

        /// <summary>
        /// Selection state held only in this view model, not in the template.
        /// </summary>
        private bool _isSelected;

        #endregion

        #region Constructor

        /// <summary>
        /// Both arguments are required, and a null throws ArgumentNullException before anything is
        /// stored. The base class receives the global client logger.
        /// </summary>
        public LogFileTemplateViewModel(LogFileTemplate template, LoggingTemplateRepository templateRepository) : base(GlobalSettings.Instance.ClientLogger)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }
            if (templateRepository == null)
            {
                throw new ArgumentNullException("templateRepository");
            }

            _template = template;
            _templateRepository = templateRepository;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Fixed dialog size of 400 by 250, returned as constants with no setter; WindowHeight
        /// works the same way.
        /// </summary>
        public int WindowWidth
        {
            get { return 400; }
        }

        public int WindowHeight
        {
            get { return 250; }
        }

        /// <summary>
        /// The database ID for this log template entry
        /// </summary>
        public long ID
        {
            get { return _template.ID; }
        }

        public string FileName
        {
            get { return _template.Name; }
            set
            {
                if (value == _template.Name)
                    return;

                _template.Name = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Returns null, not an empty list, when the template has no secondary triggers, so
        /// bindings must tolerate null. Otherwise the triggers are copied into a fresh array and
        /// then a new list, so adding or removing items on the result leaves the template's
        /// collection unchanged. No change notification is raised for this property.
        /// </summary>
        public List<SecondaryTrigger> Triggers
        {
            get
            {
                if (_template.SecondaryTriggers == null || _template.SecondaryTriggers.Count == 0)
                {
                    return null;
                }
                
                    SecondaryTrigger[] collTriggers = new SecondaryTrigger[_template.SecondaryTriggers.Count];
                    _template.SecondaryTriggers.CopyTo(collTriggers);

                return new List<SecondaryTrigger>(collTriggers);
            }
        }

        /// <summary>
        /// Warmup time in seconds
        /// </summary>
        public uint SensorWarmupTime
        {
            get { return _template.WarmUpTime; }
            set
            {
                if (value == _template.WarmUpTime)
                    return;

                _template.WarmUpTime = value;
                OnPropertyChanged("SensorWarmupTime");
            }
        }

        /// <summary>
        /// True only when the template has at least one secondary trigger. It is computed on each
        /// read and raises no notification of its own.
        /// </summary>
        public bool UsingSecondaryIntervalLogging
        {
            get
            {
                if (_template.SecondaryTriggers != null && _template.SecondaryTriggers.Count > 0)
                {
                    return true;
                }

                return false;
            }
        }

        public uint PrimaryInterval
        {
            get { return _template.PrimaryInterval; }
            set
            {
                if (value == _template.PrimaryInterval)
                    return;

                _template.PrimaryInterval = value;
                OnPropertyChanged("PrimaryInterval");
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _template.StartDate;
            }
            set
            {
                if (value == _template.StartDate)
                    return;

                _template.StartDate = value;
                OnPropertyChanged("StartDate");
            }
        }

        public DateTime EndDate
        {
            get
            {
                return _template.EndDate;
            }
            set
            {
                if (value == _template.EndDate)
                    return;

                _template.EndDate = value;
                OnPropertyChanged("EndDate");
            }
        }

        public uint SecondaryInterval
        {
            get { return _template.SecondaryInterval; }
            set
            {
                if (value == _template.SecondaryInterval) return;
                this._template.SecondaryInterval = value;
                OnPropertyChanged("SecondaryInterval");
            }
        }
        
        public string TemplateName
        {
            get { return _template.TemplateName; }
            set
            {
                if (value == _template.TemplateName)
                    return;

                _template.TemplateName = value;
                OnPropertyChanged("TemplateName");
            }
        }

        public string Username 
        {
            get { return _template.Username; }
            set
            {
                if (value == _template.Username)
                    return;

                _template.Username = value;
                OnPropertyChanged("Username");
            }
        }

        public string OfficeName
        {
            get { return _template.OfficeName; }
            set
            {
                if (value == _template.OfficeName)
                    return;

                _template.OfficeName = value;
                OnPropertyChanged("OfficeName");
            }
        }

        public string OfficeDetail
        {
            get { return _template.OfficeDetail; }
            set
            {
                if (value == _template.OfficeDetail)
                    return;

                _template.OfficeDetail = value;
                OnPropertyChanged("OfficeDetail");
            }
        }

        public string LocationName
        {
            get { return _template.LocationName; }
            set
            {
                if (value == _template.LocationName)
                    return;

                _template.LocationName = value;
                OnPropertyChanged("LocationName");
            }
        }

        public string LocationDetail
        {
            get { return _template.LocationDetail; }
            set
            {
                if (value == _template.LocationDetail)
                    return;

                _template.LocationDetail = value;
                OnPropertyChanged("LocationDetail");
            }
        }

        /// <summary>
        /// Asks the repository on every read: a template it already holds shows the edit caption,
        /// anything else shows the new-template caption. Save and Delete raise a change for this
        /// name because they can alter that answer.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (_templateRepository.ContainsTemplate(_template))
                {
                    return UIStrings.LogFileTemplate_EditLogFileTemplate;
                }
                    return UIStrings.LogFileTemplate_NewLogFileTemplate;
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (value == _isSelected)
                    return;

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
        #endregion

        #region Commands

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // Created lazily on first access. Its CanExecute reads CanSave, and WPF asks
                    // again whenever InvalidateRequerySuggested runs in the error indexer below.
                    _saveCommand = new RelayCommand(param => Save(), param => CanSave);
                }
                return _saveCommand;
            }
        }
        private RelayCommand _saveCommand;

        #endregion // Save Command

        #region Public Members

        /// <summary>
        /// Save new or edited data
        /// </summary>
        public void Save()
        {
            // Throws rather than returning false. SaveCommand never reaches this because its
            // CanExecute already checks IsValid, but direct callers must check validity first.
            if (!_template.IsValid)
            {
                throw new InvalidOperationException("Unable to save");
            }

            // A template not yet in the repository is added; an edited one is written back.
            if (IsNewTemplate)
            {
                _templateRepository.AddTemplate(_template);
            }
            else
            {
                _templateRepository.EditTemplate(_template);
            }

            // After AddTemplate the repository holds the template, so the caption switches from
            // the new text to the edit text.
            OnPropertyChanged("DisplayName");
        }

        /// <summary>
        /// Delete an existing template
        /// </summary>
        /// <param name="ID">template ID</param>
        public void Delete(Int64 ID)
        {
            // Deletes by the ID passed in, which need not be this template's ID. The caption is
            // refreshed because this template may no longer be in the repository.
            _templateRepository.DeleteTemplate(ID);
            OnPropertyChanged("DisplayName");
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// True when the template is not yet held by the repository
        /// </summary>
        private bool IsNewTemplate                                    
        {
            get{ return !_templateRepository.ContainsTemplate(_template); }
        }

        private bool CanSave
        {
            get { return _template.IsValid; }
        }
        #endregion

        #region Overrides with shortcuts

        /// <summary>
        /// Lets the dialog base accept OK only while the template is valid.
        /// </summary>
        protected override bool OnOk
        {
            get { return CanSave; }
        }

        #endregion

        #region IDataErrorInfo

        /// <summary>
        /// Object-level error text comes straight from the template's own IDataErrorInfo
        /// implementation.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get
            {
                return ((IDataErrorInfo)_template).Error;
            }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // Per-property error text is taken from the template unchanged; this class adds no
                // rules of its own.
                String s = ((IDataErrorInfo)_template)[propertyName];

                // Update the Save command's 'enable' status if the error occured in the boundObject.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                
                return s;
            }
        }

        #endregion
    }
}
