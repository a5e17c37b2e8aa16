/*
 * Shows the stored depth-profile and logging templates in two lists and deletes the selected ones
 * after the user confirms. Each list is loaded from its repository on first read and then cached.
 * Each delete command is enabled only while something in its list is selected. It asks through the
 * dialog service with the selected names and, on confirmation, deletes from the repository and
 * then drops the matching view models from the cached collection so the view updates.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Sonde;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class TemplatesPopupViewModel : DialogViewModelBase
    {
        #region Instance Variables
        private RelayCommand _deleteDepthProfileCommand;
        private RelayCommand _deleteLogSettingsCommand;
        private readonly DepthProfileTemplateRepository _depthProfileTemplateRepository;
        private readonly LoggingTemplateRepository _loggingTemplateRepository;
        private readonly IDialogService _dialogService;


        private ObservableCollection<DepthProfileTemplateViewModel> _allDepthProfileTemplates;
        private ObservableCollection<LogFileTemplateViewModel> _allLogSettingsTemplates;
        #endregion

        public TemplatesPopupViewModel() : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = Garlavia.Sollerix.Zenrator.Client.ConfigFile.UIStrings.Templates_Templates;

            _dialogService = ServiceLocator.Resolve<IDialogService>();

            _depthProfileTemplateRepository = new DepthProfileTemplateRepository(GlobalSettings.Instance.DefaultConnectionString);
            _loggingTemplateRepository = new LoggingTemplateRepository(GlobalSettings.Instance.DefaultConnectionString);
        }
        public int WindowWidth
        {
            get { return 370; }
        }
        public int WindowHeight
        {
            get { return 350; }
        }
        /// <summary>
        /// Loaded only on the first read, and later reads return the cached collection. Templates
        /// added to the repository elsewhere appear only in a new instance of this view model.
        /// </summary>
        public ObservableCollection<DepthProfileTemplateViewModel> AllDepthProfileTemplates
        {
            get
            {
                    if (_allDepthProfileTemplates == null)
                    {
                        List<Model.DepthProfileTemplate> templates = _depthProfileTemplateRepository.GetTemplates();
                        List<DepthProfileTemplateViewModel> DepthProfileTempViewModel =
                                            templates.Select(c => new DepthProfileTemplateViewModel(c, _depthProfileTemplateRepository)).ToList();
                        _allDepthProfileTemplates = new ObservableCollection<DepthProfileTemplateViewModel>(DepthProfileTempViewModel);
                    }
                    return _allDepthProfileTemplates;
            }
        }
        /// <summary>
        /// Cached the same way as the depth-profile list, with each item built around the logging
        /// repository.
        /// </summary>
        public ObservableCollection<LogFileTemplateViewModel> AllLogSettingsTemplates
        {
            get
            {
                    if (_allLogSettingsTemplates == null)
                    {
                        List<Model.LogFileTemplate> templates = _loggingTemplateRepository.GetTemplates();
                        List<LogFileTemplateViewModel> logTemplateViewModels =
                                            templates.Select(c => new LogFileTemplateViewModel(c, _loggingTemplateRepository)).ToList();
                        _allLogSettingsTemplates = new ObservableCollection<LogFileTemplateViewModel>(logTemplateViewModels);
                    }
                    return _allLogSettingsTemplates;
            }
        }

        /// <summary>
        /// Joins the selected names with ", " for the prompt, e.g. selecting "Lake" and "River"
        /// gives "Lake, River". The counter i only decides whether a separator is needed, and with
        /// nothing selected the name list is empty.
        /// </summary>
        public void DeleteDepthProfileCheck()
        {
            string dialogText = string.Empty;

            int i = 0;
            foreach (DepthProfileTemplateViewModel depthTemplate in AllDepthProfileTemplates)
            {
                if (depthTemplate.IsSelected)
                {
                    if (i == 0)
                        dialogText = dialogText + depthTemplate.TemplateName;
                    else
                        dialogText = dialogText + ", " + depthTemplate.TemplateName;

                    i++;
                }
            }


            var vm = new ConfirmPopupViewModel();

            vm.DisplayName = ConfigFile.UIStrings.DeleteConfirmationPopup_DeleteConfirmation;

            vm.Message = string.Format(ConfigFile.UIStrings.DeleteConfirmationPopup_VerifyErase, dialogText);

            var result = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, vm);
            // Only a true result leads to deletion; any other answer leaves the templates and
            // their selection unchanged.
            if (result.Value)
            {
                DeleteDepthProfile();
            }
        }

        /// <summary>
        /// Snapshots the selected IDs and view models first, because removing from the collection
        /// while enumerating it would throw. All repository deletes finish before any item leaves
        /// the list, so if one delete throws, earlier rows are already gone from the store while
        /// every item is still listed.
        /// </summary>
        public void DeleteDepthProfile()
        {
            List<long> selectedTemplateIDs = new List<long>();
            List<DepthProfileTemplateViewModel> selectedDepthTemplates = new List<DepthProfileTemplateViewModel>();

            foreach (DepthProfileTemplateViewModel depthTemplate in AllDepthProfileTemplates)
            {
                if (depthTemplate.IsSelected)
                {
                    selectedTemplateIDs.Add(depthTemplate.ID);
                    selectedDepthTemplates.Add(depthTemplate);
                }
            }


            foreach (long templateID in selectedTemplateIDs)
            {
                _depthProfileTemplateRepository.DeleteTemplate(templateID);
            }

            foreach (DepthProfileTemplateViewModel depthTemplate in selectedDepthTemplates)
            {
                // Removing from the ObservableCollection raises the change that drops the row from
                // the bound list.
                AllDepthProfileTemplates.Remove(depthTemplate);
            }
        }

        /// <summary>
        /// Builds the same confirmation prompt as the depth-profile check, from the selected
        /// logging templates.
        /// </summary>
        public void DeleteLogSettingsCheck()
        {
            string dialogText = string.Empty;

            int i = 0;
            foreach (LogFileTemplateViewModel LogTemplate in AllLogSettingsTemplates)
            {
                if (LogTemplate.IsSelected)
                {
                    if (i == 0)
                        dialogText = dialogText + LogTemplate.TemplateName;
                    else
                        dialogText = dialogText + ", " + LogTemplate.TemplateName;

                    i++;
                }
            }


            var vm = new ConfirmPopupViewModel();

            vm.DisplayName = ConfigFile.UIStrings.DeleteConfirmationPopup_DeleteConfirmation;

            vm.Message = string.Format(ConfigFile.UIStrings.DeleteConfirmationPopup_VerifyErase, dialogText);

            var result = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, vm);
            if (result.Value)
            {
                DeleteLogSettings();
            }
        }

        /// <summary>
        /// Deletes and removes one template at a time from a snapshot of the selection. If a delete
        /// fails partway, the templates already handled have left both the store and the list.
        /// </summary>
        public void DeleteLogSettings()
        {
            List<LogFileTemplateViewModel> selectedLogTemplates = new List<LogFileTemplateViewModel>();

            foreach (LogFileTemplateViewModel LogTemplate in AllLogSettingsTemplates)
            {
                if (LogTemplate.IsSelected)
                {
                    selectedLogTemplates.Add(LogTemplate);
                }
            }

            foreach(LogFileTemplateViewModel LogTemplate in selectedLogTemplates)
            {
                _loggingTemplateRepository.DeleteTemplate(LogTemplate.ID);
                AllLogSettingsTemplates.Remove(LogTemplate);
            }
        }

        #region Commands

        /// <summary>
        /// Created once on first read. Execution goes through the confirmation in
        /// DeleteDepthProfileCheck, and can-execute rescans the selection each time the command is
        /// queried.
        /// </summary>
        public ICommand DeleteDepthProfileCommand
        {
            get
            {
                if (_deleteDepthProfileCommand == null)
                    _deleteDepthProfileCommand = new RelayCommand(
                        (param) => 
                            { DeleteDepthProfileCheck(); }, // execute
                        (param) => { return CanDeleteDepthProfile; }); // can execute

                return _deleteDepthProfileCommand;
            }
        }

        /// <summary>
        /// Same pattern for logging templates, confirmed through DeleteLogSettingsCheck.
        /// </summary>
        public ICommand DeleteLogSettingsCommand
        {
            get
            {
                if (_deleteLogSettingsCommand == null)
                    _deleteLogSettingsCommand = new RelayCommand(
                        (param) => 
                            { DeleteLogSettingsCheck(); }, // execute
                        (param) => { return CanDeleteLogSettings; }); // can execute

                return _deleteLogSettingsCommand;
            }
        }

        /// <summary>
        /// True as soon as one selected template is found, and false for an empty list. Reading it
        /// loads the templates if they are not yet loaded.
        /// </summary>
        private bool CanDeleteDepthProfile
        {
            get 
            {
                bool b_result = false;

                foreach (DepthProfileTemplateViewModel depthTemplate in AllDepthProfileTemplates)
                {
                    if (depthTemplate.IsSelected)
                    {
                        b_result = true;
                        break;
                    }
                }

                return b_result;
            }
        }

        /// <summary>
        /// Same scan as CanDeleteDepthProfile, over the logging templates.
        /// </summary>
        private bool CanDeleteLogSettings
        {
            get
            {
                bool b_result = false;

                foreach (LogFileTemplateViewModel LogTemplate in AllLogSettingsTemplates)
                {
                    if (LogTemplate.IsSelected)
                    {
                        b_result = true;
                        break;
                    }
                }

                return b_result;
            }
        }

        #endregion
    }
}
