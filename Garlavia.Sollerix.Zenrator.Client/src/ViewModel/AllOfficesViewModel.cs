/*
 * Lists offices from the shared office repository as OfficeViewModel rows and lets the user add,
 * edit, copy or delete them through popup dialogs. The repository add and delete events are
 * subscribed in the constructor and keep AllOffices current between full reloads. The selected
 * office is whichever row has IsSelected set, found by scanning on each access, and changes to
 * that flag are re-raised as a CurrentOfficeViewModel change. Saves from Edit and Add trigger a
 * full reload from the repository, while deletes go to the repository, and its delete event
 * removes the rows. OnDispose disposes the rows and detaches all handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;

using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;


namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class AllOfficesViewModel : DialogViewModelBase
    {
        private RelayCommand _editCommand;
        private RelayCommand _deleteCommand;
        private RelayCommand _addCommand;
        private RelayCommand _copyToNewCommand;
        /// <summary>
        /// Shared by all dialogs opened here; resolved once at construction.
        /// </summary>
        private readonly IDialogService _dialogService;

        public AllOfficesViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.OfficeID_OfficeIDs;
            _dialogService = ServiceLocator.Resolve<IDialogService>();

            GlobalSettings.Instance.OfficeRepo.OfficeAdded += OnOfficeAddedToRepository;
            GlobalSettings.Instance.OfficeRepo.OfficeDeleted += OnOfficeDeletedFromRepository;
            // Repository events are hooked before the initial list is built.
            CreateAllOffices();
        }

        /// <summary>
        /// Creates a view model per repository office and attaches the selection handler to each
        /// before wrapping them in a new observable collection.
        /// </summary>
        private void CreateAllOffices()
        {
            List<OfficeViewModel> offices = (from c in GlobalSettings.Instance.OfficeRepo.GetOffices()
                                              select new OfficeViewModel(c)).ToList();

            foreach (var p in offices)
            {
                p.PropertyChanged += OnOfficeViewModelPropertyChanged;
            }

            // Replacing the collection instance does not notify by itself, since the setter is a
            // plain auto-property; UpdateList raises the AllOffices change afterwards.
            AllOffices = new ObservableCollection<OfficeViewModel>(offices);
            AllOffices.CollectionChanged += OnCollectionChanged;
        }

        public int WindowWidth
        {
            // Constant size values, not derived from the data.
            get { return 600; }
        }

        public int WindowHeight
        {
            get { return 350; }
        }

        public ObservableCollection<OfficeViewModel> AllOffices { get; private set; }

        /// <summary>
        /// Returns the first selected office in list order, or null if none is selected. Edit and
        /// CopyToNew use only this one even when several are selected.
        /// </summary>
        public OfficeViewModel CurrentOfficeViewModel
        {
            get
            {
                foreach (OfficeViewModel off in AllOffices)
                {
                    if (off.IsSelected)
                        return off;
                }
                return null;
            }
        }

        public void Edit()
        {
            OfficeViewModel currentOffice = CurrentOfficeViewModel;
            // Edit mode is started before the dialog and cleared after it in both the accept and
            // cancel paths.
            currentOffice.InitOfficeEdit();
            bool? result = _dialogService.ShowDialog<PopupWindowView>(this, currentOffice);
            if (result.Value)
            {
                currentOffice.Save();
                // A full reload replaces all rows so the saved values come back from the
                // repository.
                UpdateList();
            }

            currentOffice.ClearOfficeEdit();
        }

        /// <summary>
        /// Builds a comma-separated list of the selected office names for the confirmation; "A",
        /// then "A, B" once a second is selected. Delete runs only if the dialog is accepted.
        /// </summary>
        public void DeleteCheck()
        {
            string officeNames = string.Empty;
            int i = 0;

            foreach (OfficeViewModel off in AllOffices)
            {
                if (off.IsSelected)
                {
                    if (i == 0)
                    {
                        officeNames = officeNames + off.OfficeName;
                    }
                    else
                    {
                        officeNames = officeNames + ", " + off.OfficeName;
                    }
                    i++;
                }
            }

            ConfirmPopupViewModel dialogVM = new ConfirmPopupViewModel();
            dialogVM.DisplayName = UIStrings.DeleteConfirmationPopup_DeleteConfirmation;
            dialogVM.Message = String.Format(UIStrings.DeleteConfirmationPopup_VerifyErase, officeNames);

            // The master view model, not this dialog, owns the confirmation popup.
            bool? result = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, dialogVM);

            if (result.Value)
            {
                Delete();
            }
        }

        /// <summary>
        /// Collects the selected IDs before deleting any, so the repository's delete event can
        /// remove rows from AllOffices without that collection being walked at the same time.
        /// </summary>
        public void Delete()
        {
            List<long> officeIDs = new List<long>();

            foreach (OfficeViewModel off in AllOffices)
            {
                if (off.IsSelected)
                {
                    officeIDs.Add(off.ID);
                }

            }

            foreach (long id in officeIDs)
            {
                GlobalSettings.Instance.OfficeRepo.DeleteOffice(id);
            }
        }

        public void ShowAdd()
        {
            // The new office is shown in the dialog without being placed in AllOffices; an
            // accepted save reloads the list.
            Office newOff = Office.CreateNewOffice();
            OfficeViewModel vm = new OfficeViewModel(newOff);
            bool? result = _dialogService.ShowDialog<PopupWindowView>(this, vm);
            if (result.Value)
            {
                
                vm.Save();
                UpdateList();
            }
        }

        /// <summary>
        /// Prefills a brand-new office with the selected office's name and detail; no other fields
        /// are copied.
        /// </summary>
        public void CopyToNew()
        {
            Office newOff = Office.CreateNewOffice();
            newOff.OfficeName = CurrentOfficeViewModel.OfficeName;
            newOff.Detail = CurrentOfficeViewModel.Detail;

            OfficeViewModel vm = new OfficeViewModel(newOff);
            bool? result = _dialogService.ShowDialog<PopupWindowView>(this, vm);
            if (result.Value)
            {

                vm.Save();
            }
        }


        /// <summary>
        /// Disposes each row, empties the collection and removes the collection and repository
        /// handlers, so the long-lived repository keeps no reference to this view model.
        /// </summary>
        protected override void OnDispose()
        {
            foreach (OfficeViewModel lvm in AllOffices)
            {
                lvm.Dispose();
            }
            AllOffices.Clear();
            AllOffices.CollectionChanged -= OnCollectionChanged;
            GlobalSettings.Instance.OfficeRepo.OfficeAdded -= OnOfficeAddedToRepository;
            GlobalSettings.Instance.OfficeRepo.OfficeDeleted -= OnOfficeDeletedFromRepository;
        }

        #region Commands

        /// <summary>
        /// Edit
        /// </summary>
        public ICommand EditCommand
        {
            get
            {
                if (_editCommand == null)
                {
                    // Created on first use and reused; it is enabled only while some office is
                    // selected.
                    _editCommand = new RelayCommand(
                        param => Edit(),
                        param => this.CanEdit
                        );

                }

                return _editCommand;
            }
        }


        public ICommand CopyToNewCommand
        {
            get
            {
                if (_copyToNewCommand == null)
                {
                    _copyToNewCommand = new RelayCommand(
                        param => CopyToNew(),
                        param => this.CanEdit
                        );

                }

                return _copyToNewCommand;
            }
        }

        /// <summary>
        /// Delete
        /// </summary>
        public ICommand DeleteCommand
        {
            get
            {
                if (_deleteCommand == null)
                {
                    // Goes through DeleteCheck so the user confirms before anything is removed.
                    _deleteCommand = new RelayCommand(
                        param => DeleteCheck(),
                        param => this.CanDelete
                        );

                }

                return _deleteCommand;
            }
        }

        /// <summary>
        /// Add
        /// </summary>
        public ICommand AddCommand
        {
            get
            {
                if (_addCommand == null)
                {
                    // No can-execute predicate is given, since adding does not depend on a
                    // selection.
                    _addCommand = new RelayCommand(
                        param => ShowAdd());

                }

                return _addCommand;
            }
        }
        #endregion // Commands

        #region Helpers

        /// <summary>
        /// Attaches the selection handler to rows added by Add and detaches it from rows removed by
        /// RemoveAt.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (OfficeViewModel off in e.NewItems)
                {
                    off.PropertyChanged += OnOfficeViewModelPropertyChanged;
                }
            }

            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (OfficeViewModel off in e.OldItems)
                {
                    off.PropertyChanged -= OnOfficeViewModelPropertyChanged;
                }
            }

        }

        private void OnOfficeViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises the selection as a CurrentOfficeViewModel change, because that property is
            // computed from the rows' flags.
            if (e.PropertyName == "IsSelected")
            {
                OnPropertyChanged("CurrentOfficeViewModel");
            }
        }

        private void OnOfficeAddedToRepository(object sender, OfficeAddedEventArgs e)
        {
            // Wraps the repository's new office; adding it to the collection runs
            // OnCollectionChanged, which hooks its selection handler.
            OfficeViewModel vm = new OfficeViewModel(e.NewOffice);
            AllOffices.Add(vm);
        }

        private void OnOfficeDeletedFromRepository(object sender, OfficeDeletedEventArgs e)
        {
            if (AllOffices != null && AllOffices.Count > 0)
            {
                // Walks backwards and stops at the first row whose ID matches, so at most one row
                // is removed per event.
                for (int i = AllOffices.Count - 1; i >= 0; i--)
                {
                    if (AllOffices[i].ID == e.OfficeID)
                    {
                        AllOffices.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the repository, drops all rows and rebuilds a new collection, then signals
        /// AllOffices because the instance changed.
        /// </summary>
        private void UpdateList()
        {
            GlobalSettings.Instance.OfficeRepo.UpdateOffices();
            AllOffices.Clear();
            CreateAllOffices();
            OnPropertyChanged("AllOffices");
        }

        /// <summary>
        /// Enabled state for Edit and CopyToNew: true when any office is selected.
        /// </summary>
        private Boolean CanEdit
        {
            get
            {
                if (CurrentOfficeViewModel == null)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Same check as CanEdit, used by the delete command.
        /// </summary>
        private Boolean CanDelete
        {
            get
            {
                if (CurrentOfficeViewModel == null)
                {

                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        #endregion
    }
}
