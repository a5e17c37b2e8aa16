/*
 * Backs a location drop-down whose items are the repository's location names plus one trailing
 * new-location entry, and keeps the chosen name and detail in GlobalSettings. Picking that
 * trailing entry stores the current name and detail, then opens a modal dialog for a new location
 * once a 100 ms dispatcher timer fires. If the dialog is accepted, the location is saved and a
 * second 100 ms timer reapplies the stored values. If it is cancelled, they are reapplied at once.
 * Repository add and delete events keep the cached AllLocations collection in step and raise a
 * LocationList change so the bound list is rebuilt.
 */
using System;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using System.Linq;

using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class ComboBoxLocationViewModel : ViewModelBase
    {
        #region Constructors

        public ComboBoxLocationViewModel() : base(GlobalSettings.Instance.ClientLogger)
        {
            // Subscribes to the shared repository's events; OnDispose removes the same handlers,
            // so each instance has to be disposed to stop receiving them.
            GlobalSettings.Instance.LocationRepo.LocationAdded += this.OnLocationAddedToRepository;
            GlobalSettings.Instance.LocationRepo.LocationDeleted += this.OnLocationDeletedFromRepository;
        }
        #endregion // Constructor

        #region private data fields
        // when new item added, use specific defaults
        private string newLocationName = string.Empty;
        /// <summary>
        /// Name and detail to select when the add flow ends: LaunchPopup fills them from the
        /// current selection, and OnLocationAddedToRepository overwrites them with any location the
        /// repository reports as added.
        /// </summary>
        private string newLocationDetail= string.Empty;

        /// <summary>
        /// True from the moment the dialog flow starts until it finishes, so selection changes made
        /// in between do not launch a second popup.
        /// </summary>
        private bool _addingItem = false;
        /// <summary>
        /// Each timer is meant to fire once: its tick handler stops it and clears the field, and
        /// the null check there makes a later tick do nothing.
        /// </summary>
        private DispatcherTimer _pauseTimer;

        private DispatcherTimer _launchPopupTimer;
        #endregion

        #region Cached viewmodels
        private ObservableCollection<LocationViewModel> _allLocations;
        #endregion // Cached viewmodels

        private Nullable<int> _selectedLocationIndex = null;

        #region private methods
        protected override void OnDispose()
        {
            GlobalSettings.Instance.LocationRepo.LocationAdded -= this.OnLocationAddedToRepository;
            GlobalSettings.Instance.LocationRepo.LocationDeleted -= this.OnLocationDeletedFromRepository;

        }

        private void OnLocationAddedToRepository(object sender, LocationAddedEventArgs e)
        {
            // Records the added location's name and detail as well, so a pending Timer_Pause
            // selects that location instead of the one stored before the dialog.
            this.AllLocations.Add(new LocationViewModel(e.NewLocation));
            this.newLocationName = e.NewLocation.LocationName;
            this.newLocationDetail = e.NewLocation.Detail;

            // LocationList builds a new collection on every read, so this notification makes the
            // bound view fetch the list again, now including the added name.
            OnPropertyChanged("LocationList");
        }

        private void OnLocationDeletedFromRepository(object sender, LocationDeletedEventArgs e)
        {
            if (this.AllLocations != null && this.AllLocations.Count > 0)
            {
                // travers in reverse to remove items from the list
                for (int i = this.AllLocations.Count - 1; i >= 0; i--)
                {
                    if (this.AllLocations[i].ID == e.LocationID)
                    {
                        // Only the last entry with a matching ID is removed, because the break
                        // ends the scan there.
                        this.AllLocations.RemoveAt(i);
                        break;
                    }
                }
            }

            OnPropertyChanged("LocationList");
        }
        #endregion // private methods

        #region Public methods 

        #region bindings
        public Nullable<int> SelectedLocationIndex
        {
            get { return _selectedLocationIndex; }
            set
            {
                _selectedLocationIndex = value;

                // The new-location entry sits at index AllLocations.Count, after all real names;
                // with 3 locations, indices 0 to 2 are names and setting index 3 launches the
                // popup, unless an add is already in progress.
                if (value == AllLocations.Count && value!=null && _addingItem==false)
                {
                    LaunchPopup(); //popup
                }
            }
        }

        public ObservableCollection<LocationViewModel> AllLocations
        {
            get
            {
                // Loaded from the repository on first read only; later changes arrive through the
                // add and delete handlers rather than by reloading.
                if (this._allLocations == null)
                {
                    var result = (from c in GlobalSettings.Instance.LocationRepo.GetLocations()
                                  select new LocationViewModel(c)).ToList();

                    this._allLocations = new ObservableCollection<LocationViewModel>(result);
                }

                return this._allLocations;
            }
        }

        public ObservableCollection<string> LocationList
        {
            get 
            {
                ObservableCollection<String> list = new ObservableCollection<string>();
                foreach (LocationViewModel loc in AllLocations)
                {
                    list.Add(loc.LocationName);
                }
                // Trailing entry that the SelectedLocationIndex setter treats as a request to add
                // a location.
                list.Add(UIStrings.Monitoring_NewLocationDots);
                return list;
            }
        }

        private void AddNewLocation()
        {
            _addingItem = true;

            Location dialogTarget = Location.CreateNewLocation();
            LocationViewModel newLocation = new LocationViewModel(dialogTarget);
            
             IDialogService dialogSvc = ServiceLocator.Resolve<IDialogService>();

             // Blocks until the modal dialog closes; the result says whether the user accepted the
             // new location.
             bool? result = dialogSvc.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel,
                                                                  newLocation);

            if (result.Value) // save values
            {
                newLocation.Save();
                // This DispatcherTimer overload starts immediately, so Timer_Pause runs about 100
                // ms later on the current dispatcher.
                _pauseTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Timer_Pause, Dispatcher.CurrentDispatcher);
            }
            else
            {
                // Cancelled: clear the guard and reselect the name and detail that LaunchPopup
                // stored, without waiting for a timer.
                _addingItem = false;
                this.LocationName = newLocationName;
                this.LocationDetail = newLocationDetail;
                OnPropertyChanged("LocationName");
            }
        }

        /// <summary>
        /// This is basically a hack because you can not have a modal window within combobox events,
        /// therefore, this sets a timer for 100 ms and then when that timer gets triggered, we will 
        /// actually launch our modal window
        /// </summary>
        private void LaunchPopup()
        {
            // Remember the current selection so it can be restored if the dialog is cancelled.
            newLocationName = this.LocationName;
            newLocationDetail = this.LocationDetail;

            _launchPopupTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Timer_LaunchPopup, Dispatcher.CurrentDispatcher);
        }

        private void Timer_LaunchPopup(object sender, EventArgs a)
        {
            if (_launchPopupTimer != null)
            {
                // DispatcherTimer keeps ticking until stopped, so it is stopped here to open the
                // dialog only once.
                _launchPopupTimer.Stop();
                _launchPopupTimer = null;

                AddNewLocation();
            }
        }

        public string LocationName
        {
            get 
            { 
                return GlobalSettings.Instance.CurrentLocation; 
            }
            set
            {
                // Sets the shared current name, then copies the detail of the first location with
                // that name; if none matches, the shared detail keeps its previous value.
                GlobalSettings.Instance.CurrentLocation = value;
                foreach (LocationViewModel locvm in this.AllLocations)
                {
                    if (locvm.LocationName.Equals(value))
                    {
                        GlobalSettings.Instance.CurrentLocationDetail = locvm.Detail;
                        break;
                    }
                }
            }
        }

        public string LocationDetail
        {
            get
            {
                return GlobalSettings.Instance.CurrentLocationDetail;
            }
            set
            {
                GlobalSettings.Instance.CurrentLocationDetail = value;
            }
        }

        #endregion // bindings

        // this is for the modal dialog that is launched after selecting a new item from the dropdown

        private void Timer_Pause(object sender, EventArgs a)
        {
            if (_pauseTimer != null)
            {
                _pauseTimer.Stop();
                _pauseTimer = null;
                _addingItem = false;
                // Applies the stored name and detail, which OnLocationAddedToRepository may have
                // replaced with the new location's, then notifies the view of LocationName.
                this.LocationName = newLocationName;
                this.LocationDetail = newLocationDetail;
                OnPropertyChanged("LocationName");
            }
        }
        #endregion
    }
}
