/*
 * Backs an office drop-down whose items are the repository's office names followed by one
 * new-office entry, and keeps the chosen office name and detail in GlobalSettings. Selecting that
 * last entry saves the current name and detail, then a 100 ms dispatcher timer opens a modal
 * dialog for a new office. On accept the office is saved and a second 100 ms timer reapplies the
 * stored values; on cancel they are reapplied immediately. Repository add and delete events update
 * the cached AllOffices collection and raise an OfficeList change, and disposal unsubscribes and
 * stops any pending timer.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
	public class ComboBoxOfficeViewModel : ViewModelBase
	{
		#region Constructors

        public ComboBoxOfficeViewModel() : base(GlobalSettings.Instance.ClientLogger)
        {
            // Handlers on the shared repository stay attached until OnDispose removes them.
            GlobalSettings.Instance.OfficeRepo.OfficeAdded += this.OnOfficeAddedToRepository;
            GlobalSettings.Instance.OfficeRepo.OfficeDeleted += this.OnOfficeDeletedFromRepository;
        }

		#endregion // Constructor

        #region private data fields

        #region To support stable entry of custom test classes

        // when new item added, use specific defaults
        private string newOfficeName = string.Empty;
        /// <summary>
        /// Values selected when the add flow ends: taken from the current selection by LaunchPopup,
        /// replaced by OnOfficeAddedToRepository when the repository reports a new office.
        /// </summary>
        private string newOfficeDetail = string.Empty;

        /// <summary>
        /// Set while the add flow is in progress so that index changes during it do not reopen the
        /// popup.
        /// </summary>
        private bool _addingItem = false;
        /// <summary>
        /// Both timers are one-shot in practice: the tick handler stops the timer and nulls the
        /// field, and ticks that find the field null are ignored.
        /// </summary>
        private DispatcherTimer _pauseTimer;

        private DispatcherTimer _launchPopupTimer;

        #endregion // To support stable entry of custom test classes

        #region Cached viewmodels

        private ObservableCollection<OfficeViewModel> _allOffices;
        
        #endregion // Cached viewmodels

        private Nullable<int> _selectedOfficeIndex = null;

        #endregion // private data fields

        #region Private Methods

        protected override void OnDispose()
        {
            GlobalSettings.Instance.OfficeRepo.OfficeAdded -= this.OnOfficeAddedToRepository;
            GlobalSettings.Instance.OfficeRepo.OfficeDeleted -= this.OnOfficeDeletedFromRepository;
            // Stopping pending timers keeps a tick from opening the dialog or changing the
            // selection after disposal.
            if (_pauseTimer != null)
            {
                _pauseTimer.Stop();
                _pauseTimer = null;
            }

            if (_launchPopupTimer != null)
            {
                _launchPopupTimer.Stop();
                _launchPopupTimer = null;
            }
        }

        private void OnOfficeAddedToRepository(object sender, OfficeAddedEventArgs e)
        {
            // Storing the added office's name and detail makes a pending Timer_Pause select it
            // instead of the value saved before the dialog.
            this.AllOffices.Add(new OfficeViewModel(e.NewOffice));
            this.newOfficeName = e.NewOffice.OfficeName;
            this.newOfficeDetail = e.NewOffice.Detail;

            // OfficeList is rebuilt on every read, so raising this change makes the view re-read
            // it with the new name.
            OnPropertyChanged("OfficeList");
        }


        private void OnOfficeDeletedFromRepository(object sender, OfficeDeletedEventArgs e)
        {
            if (this.AllOffices != null && this.AllOffices.Count > 0)
            {
                // travers in reverse to remove items from the list
                for (int i = this.AllOffices.Count - 1; i >= 0; i--)
                {
                    if (this.AllOffices[i].ID == e.OfficeID)
                    {
                        // Removes only the last entry with that ID; the break stops the loop after
                        // the first hit from the end.
                        this.AllOffices.RemoveAt(i);
                        break;
                    }
                }
            }

            OnPropertyChanged("OfficeList");
        }

        #endregion // Private Methods

        #region Public Interface

        #region bindings

        public Nullable<int> SelectedOfficeIndex
        {
            get { return _selectedOfficeIndex; }
            set
            {
                _selectedOfficeIndex = value;

                // The new-office entry is at index AllOffices.Count; with 2 offices, indices 0 and
                // 1 are names and index 2 starts the popup, provided no add is already running.
                if (value == AllOffices.Count && value != null && _addingItem==false)
                {
                    LaunchPopup(); //popup
                }
            }
        }

        public ObservableCollection<OfficeViewModel> AllOffices
        {
            get
            {
                // Filled from the repository on first access only; afterwards it changes only
                // through the add and delete handlers.
                if (this._allOffices == null)
                {
                    var result = (from c in GlobalSettings.Instance.OfficeRepo.GetOffices()
                                  select new OfficeViewModel(c)).ToList();

                    this._allOffices = new ObservableCollection<OfficeViewModel>(result);
                }

                return this._allOffices;
            }
        }
        public ObservableCollection<string> OfficeList
        {
            get
            {
                ObservableCollection<String> list = new ObservableCollection<string>();
                foreach (OfficeViewModel office in AllOffices)
                {
                    list.Add(office.OfficeName);
                }
                // Last item, chosen to request a new office through the SelectedOfficeIndex
                // setter.
                list.Add(UIStrings.Monitoring_NewOfficeDots);
                return list;
            }
        }

        private void AddNewOffice()
        {
            _addingItem = true;

            Office dialogTarget = Office.CreateNewOffice();
            OfficeViewModel newOffice = new OfficeViewModel(dialogTarget);
            
             IDialogService dialogSvc = ServiceLocator.Resolve<IDialogService>();

             // Modal call: returns only after the dialog closes, with the user's accept or cancel
             // choice.
             bool? result = dialogSvc.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel,
                                                                  newOffice);

            if (result.Value) // save values
            {
                newOffice.Save();
                // The timer starts on creation, so Timer_Pause runs about 100 ms later on the
                // current dispatcher.
                _pauseTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Timer_Pause, Dispatcher.CurrentDispatcher);
            }
            else
            {
                // On cancel the guard is cleared and the name and detail saved by LaunchPopup are
                // restored right away.
                _addingItem = false;
                this.OfficeName = newOfficeName;
                this.OfficeDetail = newOfficeDetail;
                OnPropertyChanged("OfficeName");
            }
        }
        /// <summary>
        /// This is basically a hack because you can not have a modal window within combobox events,
        /// therefore, this sets a timer for 100 ms and then when that timer gets triggered, we will 
        /// actually launch our modal window
        /// </summary>
        private void LaunchPopup()
        {
            // Save the current selection so cancelling the dialog can restore it.
            newOfficeName = this.OfficeName;
            newOfficeDetail = this.OfficeDetail;

            _launchPopupTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100), DispatcherPriority.Normal, Timer_LaunchPopup, Dispatcher.CurrentDispatcher);
        }

        private void Timer_LaunchPopup(object sender, EventArgs a)
        {
            if (_launchPopupTimer != null)
            {
                // Stopped so the repeating timer opens the dialog only once.
                _launchPopupTimer.Stop();
                _launchPopupTimer = null;

                AddNewOffice();
            }
        }

        public string OfficeName
        {
            get { return GlobalSettings.Instance.CurrentOffice; }
            set
            {
                // Sets the shared office name and copies the detail of the first office with that
                // name; with no match the shared detail is left as it was.
                GlobalSettings.Instance.CurrentOffice = value;
                foreach(OfficeViewModel offvm in this.AllOffices)
                {
                    if(offvm.OfficeName.Equals(value))
                    {
                        GlobalSettings.Instance.CurrentOfficeDetail = offvm.Detail;
                        break;
                    }
                }

            }
        }

        public string OfficeDetail
        {
            get { return GlobalSettings.Instance.CurrentOfficeDetail; }
            set
            {
                GlobalSettings.Instance.CurrentOfficeDetail = value;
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
                // Reapplies the stored name and detail, possibly those of the office just added,
                // and notifies the view of OfficeName.
                this.OfficeName = newOfficeName;
                this.OfficeDetail = newOfficeDetail;
                OnPropertyChanged("OfficeName");
            }
        }

        #endregion // Public Interface


    }
}
