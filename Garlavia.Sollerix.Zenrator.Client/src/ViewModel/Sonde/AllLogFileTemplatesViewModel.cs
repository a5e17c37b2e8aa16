/*
 * Lists all log file templates from the repository for a template manager dialog. Each template is
 * wrapped in a LogFileTemplateViewModel. The list keeps PropertyChanged subscriptions in step with
 * its items, so a change to any item's IsSelected is raised as a change of
 * CurrentLogFileTemplateViewModel. Edit, Add and Copy To New open a dialog through IDialogService
 * and call Save on the item only when the dialog returns true. Delete removes the selected
 * template from both the repository and the list. Templates reach the list at construction and
 * through the repository's TemplateAdded event. Disposing disposes the items and detaches the
 * handlers.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections.Specialized;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// This class holds all the template views in the application, and responds to child events when the model information changes.
    /// </summary>
    public class AllLogFileTemplatesViewModel : DialogViewModelBase
    {
        #region Commands
        private RelayCommand _editCommand;

        private RelayCommand _deleteCommand;
        private RelayCommand _addCommand;
        private RelayCommand _copyToNewCommand;

        /// <summary>
        /// The repository is shared with each template view model this class creates.
        /// </summary>
        private readonly LoggingTemplateRepository _logFileTemplateRepository;
        private readonly IDialogService _dialogService;
        #endregion

        #region Constructor & Disposable
        public AllLogFileTemplatesViewModel(LoggingTemplateRepository logFileTemplateRepository)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            if (logFileTemplateRepository == null)
                throw new ArgumentNullException("logFileTemplateRepository");

            // The dialog service comes from the ServiceLocator, so one must be registered before
            // this is constructed.
            this._dialogService = ServiceLocator.Resolve<IDialogService>();


            _logFileTemplateRepository = logFileTemplateRepository;
            // Subscribing here lets templates added to the repository appear in AllTemplates;
            // OnDispose unsubscribes.
            _logFileTemplateRepository.TemplateAdded += OnTemplateAddedToRepository;

            CreateAllTemplates();
        }
        private void CreateAllTemplates()
        {
            List<LogFileTemplateViewModel> types = (
              from c in _logFileTemplateRepository.GetTemplates()
              select new LogFileTemplateViewModel(c, _logFileTemplateRepository)).ToList();

            // Items passed to the collection constructor raise no CollectionChanged, so they are
            // subscribed here by hand; OnCollectionChanged handles later additions and removals.
            foreach (LogFileTemplateViewModel type in types)
                type.PropertyChanged += OnLogFileTemplateViewModelPropertyChanged;

            this.AllTemplates = new ObservableCollection<LogFileTemplateViewModel>(types);
            this.AllTemplates.CollectionChanged += this.OnCollectionChanged;
        }

        protected override void OnDispose()
        {
            // Items are disposed before the list is cleared and before the handlers are detached.
            foreach (LogFileTemplateViewModel template in AllTemplates)
                template.Dispose();

            this.AllTemplates.Clear();
            this.AllTemplates.CollectionChanged -= this.OnCollectionChanged;
            _logFileTemplateRepository.TemplateAdded -= OnTemplateAddedToRepository;
        }
        #endregion // Constructor & Disposable

        #region Properties
        public ObservableCollection<LogFileTemplateViewModel> AllTemplates { get; private set; }

        public LogFileTemplateViewModel CurrentLogFileTemplateViewModel
        {
            get
            {
                // Recomputed on every read as the first item with IsSelected set; null when
                // nothing is selected.
                foreach (LogFileTemplateViewModel logFilePlan in AllTemplates)
                {
                    if (logFilePlan.IsSelected)
                        return logFilePlan;
                }
                return null;
            }
        }

        #endregion

        #region Methods

        public void Edit()
        {
            // Needs a selected template, which EditCommand ensures through CanEdit.
            LogFileTemplateViewModel copy = this.CurrentLogFileTemplateViewModel;
            string templateName = copy.TemplateName;

            // The dialog edits the live view model's name; Save persists it, and a cancelled
            // dialog puts the name back.
            if (_dialogService.ShowDialog<PopupWindowView>(this, copy).Value)
            {
                copy.Save();
            }
            else
            {
                // Only TemplateName is restored on cancel.
                copy.TemplateName = templateName;
            }
        }

        public void Delete()
        {
            // The template is deleted from the repository by ID first and then removed from the
            // list; the removal unsubscribes its PropertyChanged through OnCollectionChanged.
            long ID = this.CurrentLogFileTemplateViewModel.ID;
            _logFileTemplateRepository.DeleteTemplate(ID);

            this.AllTemplates.Remove(this.CurrentLogFileTemplateViewModel);
        }

        public void ShowAdd()
        {
            // The new view model is not added to AllTemplates here; the list only grows through
            // OnTemplateAddedToRepository.
            LogFileTemplate newLoggingTemplate = LogFileTemplate.CreateNewTemplate();
            LogFileTemplateViewModel newLoggingTemplateViewModel = new LogFileTemplateViewModel(newLoggingTemplate, _logFileTemplateRepository);

            if (_dialogService.ShowDialog<PopupWindowView>(this, newLoggingTemplateViewModel).Value)
            {
                newLoggingTemplateViewModel.Save();
            }
        }

        public void CopyToNew()
        {
            LogFileTemplate newLoggingTemplate = LogFileTemplate.CreateNewTemplate();

            // The copy keeps the source's template name, file name, intervals and dates; secondary
            // triggers are set to null rather than copied.
            newLoggingTemplate.TemplateName = this.CurrentLogFileTemplateViewModel.TemplateName;
            newLoggingTemplate.Name = this.CurrentLogFileTemplateViewModel.FileName;
            newLoggingTemplate.PrimaryInterval = this.CurrentLogFileTemplateViewModel.PrimaryInterval;
            newLoggingTemplate.SecondaryInterval = this.CurrentLogFileTemplateViewModel.SecondaryInterval;
            newLoggingTemplate.SecondaryTriggers = null;

            newLoggingTemplate.StartDate = this.CurrentLogFileTemplateViewModel.StartDate;
            newLoggingTemplate.EndDate = this.CurrentLogFileTemplateViewModel.EndDate;

            LogFileTemplateViewModel newTemplateViewModel = new LogFileTemplateViewModel(newLoggingTemplate, _logFileTemplateRepository);

            if (_dialogService.ShowDialog<PopupWindowView>(this, newTemplateViewModel).Value)
            {
                //Save the new template so it continues to be in the Manager's list.
                newTemplateViewModel.Save();
            }
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps subscriptions in step with the list: added items are subscribed, removed items
            // unsubscribed. The null and count checks skip event kinds that carry no items.
            if (e.NewItems != null && e.NewItems.Count != 0)
                foreach (LogFileTemplateViewModel loggingTemplate in e.NewItems)
                    loggingTemplate.PropertyChanged += this.OnLogFileTemplateViewModelPropertyChanged;

            if (e.OldItems != null && e.OldItems.Count != 0)
                foreach (LogFileTemplateViewModel loggingTemplate in e.OldItems)
                    loggingTemplate.PropertyChanged -= this.OnLogFileTemplateViewModelPropertyChanged;
        }

        private void OnLogFileTemplateViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string IsSelectedStr = "IsSelected";
            // Every other property change from an item is ignored.
            if (e.PropertyName == IsSelectedStr)
            {
                base.OnPropertyChanged("CurrentLogFileTemplateViewModel");
            }
        }

        private void OnTemplateAddedToRepository(object sender, LoggingTemplateAddedEventArgs e)
        {
            // Adding the item raises CollectionChanged, which subscribes its PropertyChanged.
            LogFileTemplateViewModel loggingTemplateViewModel = new LogFileTemplateViewModel(e.NewLoggingTemplate, _logFileTemplateRepository);
            AllTemplates.Add(loggingTemplateViewModel);
        }


        #endregion

        #region Command Bindings
        public ICommand EditCommand
        {
            get
            {
                // Each command is created on first read and then reused; Edit and Copy To New
                // share CanEdit, and Add has no guard, so it is always enabled.
                if (_editCommand == null)
                    _editCommand = new RelayCommand(
                      param => Edit(),
                      param => this.CanEdit
                    );
                return _editCommand;
            }
        }

        public ICommand CopyToNewCommand
        {
            get
            {
                if (_copyToNewCommand == null)
                    _copyToNewCommand = new RelayCommand(
                      param => CopyToNew(),
                      param => this.CanEdit
                    );
                return _copyToNewCommand;
            }
        }


        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                    _deleteCommand = new RelayCommand(
                            param => Delete(),
                            param => this.CanDelete
                        );
                return _deleteCommand;
            }
        }

        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                    _addCommand = new RelayCommand(
                            param => ShowAdd()
                        );
                return _addCommand;
            }
        }

        #endregion

        #region UI Button Validation
        private bool CanEdit
        {
            get
            {
                // CanEdit and CanDelete are both true exactly when a template is selected.
                if (CurrentLogFileTemplateViewModel == null)
                    return false;
                return true;
            }
        }

        private bool CanDelete
        {
            get
            {
                if (CurrentLogFileTemplateViewModel == null)
                    return false;
                return true;
            }
        }
        #endregion
    }
}
