/*
 * Lists every location from the shared location repository as child view models and lets the user
 * add, edit, copy or delete them through popup dialogs. The constructor subscribes to the
 * repository's add and delete events and then builds AllLocations, so repository changes keep
 * flowing into the list. Selection lives on each child's IsSelected flag: CurrentLocationViewModel
 * is recomputed on demand, and each child's IsSelected change re-raises it. Edit and Add save
 * through the child and then rebuild the whole list from the repository, while delete goes to the
 * repository and relies on its event to remove rows. OnDispose undoes every subscription.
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
    public class AllLocationsViewModel : DialogViewModelBase
    {
        private RelayCommand _editCommand;
        private RelayCommand _deleteCommand;
        private RelayCommand _addCommand;
        private RelayCommand _copyToNewCommand;
        /// <summary>
        /// Resolved once in the constructor; every popup in this class opens through it.
        /// </summary>
        private readonly IDialogService _dialogService;

        public AllLocationsViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.LocationID_LocationIDs;
            _dialogService = ServiceLocator.Resolve<IDialogService>();

            GlobalSettings.Instance.LocationRepo.LocationAdded += OnLocationAddedToRepository;
            GlobalSettings.Instance.LocationRepo.LocationDeleted += OnLocationDeletedFromRepository;
            // The handlers are attached before the list is built, so the subscriptions exist from
            // the start of the view model's life.
            CreateAllLocations();
        }

        /// <summary>
        /// Wraps each repository location in a LocationViewModel and hooks its PropertyChanged
        /// before the collection exists; later additions are hooked by OnCollectionChanged instead.
        /// </summary>
        private void CreateAllLocations()
        {
            List<LocationViewModel> locations = (from c in GlobalSettings.Instance.LocationRepo.GetLocations()
                                                 select new LocationViewModel(c)).ToList();

            foreach (var p in locations)
            {
                p.PropertyChanged += OnLocationViewModelPropertyChanged;
            }

            // A new collection instance replaces any previous one, so callers that rebuild must
            // raise the AllLocations change themselves, as UpdateList does, because this
            // auto-property does not notify.
            AllLocations = new ObservableCollection<LocationViewModel>(locations);
            AllLocations.CollectionChanged += OnCollectionChanged;
        }

        public int WindowWidth
        {
            // Fixed size values, independent of the data.
            get { return 600; }
        }

        public int WindowHeight
        {
            get { return 350; }
        }

        public ObservableCollection<LocationViewModel> AllLocations { get; private set; }

        /// <summary>
        /// Returns the first selected item in list order, or null when nothing is selected. With
        /// several items selected, Edit and CopyToNew act only on this first one, while Delete acts
        /// on all of them.
        /// </summary>
        public LocationViewModel CurrentLocationViewModel
        {
            get
            {
                foreach (LocationViewModel loc in AllLocations)
                {
                    if (loc.IsSelected)
                        return loc;
                }
                return null;
            }
        }

        public void Edit()
        {
            LocationViewModel currentLocation = CurrentLocationViewModel;
            // Edit state is set up before the dialog opens and cleared after it closes, whether
            // the dialog was accepted or cancelled.
            currentLocation.InitLocationEdit();
            bool? result = _dialogService.ShowDialog<PopupWindowView>(this, currentLocation);
            if (result.Value)
            {
                currentLocation.Save();
                // Rebuilds the list from the repository so the edited values show up in fresh view
                // models.
                UpdateList();
            }

            currentLocation.ClearLocationEdit();
        }

        /// <summary>
        /// Joins the names of all selected locations with ", " for the confirmation text; for
        /// example, selected "North" and "Pier" give "North, Pier". Only an accepted dialog leads
        /// to Delete.
        /// </summary>
        public void DeleteCheck()
        {
            string locationNames = string.Empty;
            int i = 0;

            foreach (LocationViewModel loc in AllLocations)
            {
                if (loc.IsSelected)
                {
                    if (i == 0)
                    {
                        locationNames = locationNames + loc.LocationName;
                    }
                    else
                    {
                        locationNames = locationNames + ", " + loc.LocationName;
                    }
                    i++;
                }
            }

            ConfirmPopupViewModel dialogVM = new ConfirmPopupViewModel();
            dialogVM.DisplayName = UIStrings.DeleteConfirmationPopup_DeleteConfirmation;
            dialogVM.Message = String.Format(UIStrings.DeleteConfirmationPopup_VerifyErase, locationNames);

            // The confirmation is opened with the master view model as its owner, not this dialog.
            bool? result = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, dialogVM);

            if (result.Value)
            {
                Delete();
            }
        }

        /// <summary>
        /// IDs are gathered in a first pass and deleted in a second, so if a repository deletion
        /// removes a row through OnLocationDeletedFromRepository, the loop over AllLocations has
        /// already finished.
        /// </summary>
        public void Delete()
        {
            List<long> locationIDs = new List<long>();

            foreach (LocationViewModel loc in AllLocations)
            {
                if (loc.IsSelected)
                {
                    locationIDs.Add(loc.ID);
                }

            }

            foreach (long id in locationIDs)
            {
                GlobalSettings.Instance.LocationRepo.DeleteLocation(id);
            }
        }

        public void ShowAdd()
        {
            // The new location is wrapped in a view model but is not added to AllLocations here;
            // after a successful save, UpdateList reloads the list.
            Location newLoc = Location.CreateNewLocation();
            LocationViewModel vm = new LocationViewModel(newLoc);
            bool? result = _dialogService.ShowDialog<PopupWindowView>(this, vm);
            if (result.Value)
            {

                vm.Save();
                UpdateList();
            }
        }

        /// <summary>
        /// Starts a fresh location and copies the selected one's name, detail, latitude and
        /// longitude into it, so the dialog opens prefilled. The selected location itself is left
        /// unchanged.
        /// </summary>
        public void CopyToNew()
        {
            Location newLoc = Location.CreateNewLocation();
            newLoc.LocationName = CurrentLocationViewModel.LocationName;
            
            newLoc.Detail = CurrentLocationViewModel.Detail;
            newLoc.Latitude = CurrentLocationViewModel.Latitude;
            newLoc.Longitude = CurrentLocationViewModel.Longitude;
            
            

            LocationViewModel vm = new LocationViewModel(newLoc);
            bool? result = _dialogService.ShowDialog<PopupWindowView>(this, vm);
            if (result.Value)
            {

                vm.Save();
            }
        }

        /// <summary>
        /// Disposes every child and then detaches from the collection and the repository events;
        /// the repository is reached through the global settings instance, so leaving its handlers
        /// attached would keep this view model referenced and receiving events.
        /// </summary>
        protected override void OnDispose()
        {
            foreach (LocationViewModel lvm in AllLocations)
            {
                lvm.Dispose();
            }
            AllLocations.Clear();
            AllLocations.CollectionChanged -= OnCollectionChanged;
            GlobalSettings.Instance.LocationRepo.LocationAdded -= OnLocationAddedToRepository;
            GlobalSettings.Instance.LocationRepo.LocationDeleted -= OnLocationDeletedFromRepository;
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
                    // Created on first access and cached, so every binding shares one command
                    // instance; it is enabled only while an item is selected.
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
                    // Runs DeleteCheck, not Delete, so every deletion first goes through the
                    // confirmation dialog.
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
                    // Built without a can-execute predicate, because adding needs no selection.
                    _addCommand = new RelayCommand(
                        param => ShowAdd());

                }

                return _addCommand;
            }
        }
        #endregion // Commands

        #region Helpers

        /// <summary>
        /// Keeps the selection subscriptions in step with the collection: rows added by Add get the
        /// handler, and rows removed by RemoveAt lose it.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (LocationViewModel loc in e.NewItems)
                {
                    loc.PropertyChanged += OnLocationViewModelPropertyChanged;
                }
            }

            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                foreach (LocationViewModel loc in e.OldItems)
                {
                    loc.PropertyChanged -= OnLocationViewModelPropertyChanged;
                }
            }

        }

        private void OnLocationViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A child's selection change alters which item CurrentLocationViewModel returns, so
            // that property's change is raised for anything bound to it.
            if (e.PropertyName == "IsSelected")
            {
                OnPropertyChanged("CurrentLocationViewModel");
            }
        }

        private void OnLocationAddedToRepository(object sender, LocationAddedEventArgs e)
        {
            // The added view model is hooked to selection changes through OnCollectionChanged when
            // it enters the collection.
            LocationViewModel vm = new LocationViewModel(e.NewLocation);
            AllLocations.Add(vm);
        }

        private void OnLocationDeletedFromRepository(object sender, LocationDeletedEventArgs e)
        {
            if (AllLocations != null && AllLocations.Count > 0)
            {
                // Scans from the end and removes only the first match it finds; for example, with
                // IDs [3, 7, 9] and event ID 7, index 2 is skipped, index 1 matches and the list
                // becomes [3, 9].
                for (int i = AllLocations.Count - 1; i >= 0; i--)
                {
                    if (AllLocations[i].ID == e.LocationID)
                    {
                        AllLocations.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes the repository first, then throws away all current rows and builds new ones
        /// from the repository's list. It raises the AllLocations change because CreateAllLocations
        /// swaps in a new collection instance.
        /// </summary>
        private void UpdateList()
        {
            GlobalSettings.Instance.LocationRepo.UpdateLocations();
            AllLocations.Clear();
            CreateAllLocations();
            OnPropertyChanged("AllLocations");
        }

        /// <summary>
        /// True while at least one location is selected; it gates Edit and CopyToNew.
        /// </summary>
        private Boolean CanEdit
        {
            get
            {
                if (CurrentLocationViewModel == null)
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
        /// Same selection test as CanEdit, kept separately for the delete command.
        /// </summary>
        private Boolean CanDelete
        {
            get
            {
                if (CurrentLocationViewModel == null)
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
