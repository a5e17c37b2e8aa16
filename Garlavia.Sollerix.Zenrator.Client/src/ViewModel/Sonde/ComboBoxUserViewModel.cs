/*
 * Supplies the list of user names for a combo box and writes the chosen name to
 * GlobalSettings.Instance.CurrentUser. The list is the repository's users followed by one extra
 * entry; selecting that entry opens a new-user dialog after a 100 ms timer. When the repository
 * raises UserAdded, the handler appends the user and records its name, and after an accepted
 * dialog a second 100 ms timer selects that name. Cancelling restores the previously selected
 * name. The repository subscriptions made in the constructor are removed in OnDispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.SQLite;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using System.Windows.Controls;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class ComboBoxUserViewModel : ViewModelBase
    {
        /// <summary>
        /// True from the start of AddNewUser until the dialog is cancelled or the pause timer
        /// fires. While it is set, selecting the extra entry does not open another dialog.
        /// </summary>
        private bool _addingItem = false;
        /// <summary>
        /// The name to select when the dialog flow ends: the name current when the popup was
        /// launched, replaced by the added user's name when UserAdded is handled.
        /// </summary>
        private string newUsername = string.Empty;
        private int? _selectedUserIndex = null;

        public ComboBoxUserViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            GlobalSettings.Instance.UsersRepo.UserAdded += OnUserAddedToRepository;
            GlobalSettings.Instance.UsersRepo.UserDeleted += OnUserDeletedFromRepository;
        }

        protected override void OnDispose()
        {
            GlobalSettings.Instance.UsersRepo.UserAdded -= OnUserAddedToRepository;
            GlobalSettings.Instance.UsersRepo.UserDeleted -= OnUserDeletedFromRepository;
        }

        private void OnUserAddedToRepository(object sender, UserAddedEventArgs e)
        {
            AllUsers.Add(new UserViewModel(e.NewUser));
            // Recording the name here lets Timer_Pause select the newly added user.
            newUsername = e.NewUser.UserName;
            OnPropertyChanged("UserList");
        }

        private void OnUserDeletedFromRepository(object sender, UserDeletedEventArgs e)
        {
            if (AllUsers != null && AllUsers.Count > 0)
            {
                // Scans from the end, removes the first entry with a matching ID and stops.
                // UserList is re-raised even when nothing matched.
                for (int i = AllUsers.Count - 1; i >= 0; i--)
                {
                    if (AllUsers[i].ID == e.UserID)
                    {
                        AllUsers.RemoveAt(i);
                        break;
                    }
                }
            }
            OnPropertyChanged("UserList");
        }

        public int? SelectedUserIndex
        {
            get { return _selectedUserIndex; }
            set
            {
                //Used to have an editable combo box and a popup window used to add a new user
                //There is now no editable combo box so we don't have to worry about pausing the selected index state
                //after the popup closes
                _selectedUserIndex = value;
                // The extra entry sits just after all users, so its index equals AllUsers.Count;
                // with 3 users, index 3 opens the popup.
                int? newUserIndex = AllUsers.Count;
                if(value == newUserIndex && newUserIndex != null && _addingItem == false)
                {
                    //check if 'add new user' item was selected
                    LaunchPopup();
                }
            }
        }

        public ObservableCollection<UserViewModel> AllUsers
        {
            get
            {
                // Loaded from the repository once, on first read. Later changes reach it only
                // through the added and deleted handlers.
                if (_allUsers == null)
                {
                    IReadOnlyList<User> currentUsers = GlobalSettings.Instance.UsersRepo.GetUsers();
                    List<UserViewModel> userVMs = currentUsers.Select(c => new UserViewModel(c)).ToList();
                    _allUsers = new ObservableCollection<UserViewModel>(userVMs);
                }

                return _allUsers;
            }
        }
        private ObservableCollection<UserViewModel> _allUsers;

        /// <summary>
        /// Rebuilt on every read, which is why the handlers raise a UserList change after altering
        /// AllUsers.
        /// </summary>
        public ObservableCollection<string> UserList
        {
            get
            {
                ObservableCollection<string> usernames = new ObservableCollection<string>();
                foreach (UserViewModel user in AllUsers)
                {
                    usernames.Add(user.UserName);
                }

                //Add the item which launches a popup
                usernames.Add(UIStrings.Monitoring_NewUserDots);

                return usernames;
            }
        }

        public string Username
        {
            get { return GlobalSettings.Instance.CurrentUser; }
            set 
            {
                // Stored straight into the global current user, which the calibration save passes
                // to the device and logs.
                GlobalSettings.Instance.CurrentUser = value;
                OnPropertyChanged("Username");
            }
        }

        private void AddNewUser()
        {
            //add the 'AddNewUser' methodology, just before the last index so that the '-Add new user-' is always last
            _addingItem = true;
            User defaultNewUser = User.CreateNewUser();

            UserViewModel newUserVM = new UserViewModel(defaultNewUser);

            IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();

            // The result is true only when the dialog is accepted; false or null takes the cancel
            // path.
            bool? result = dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, newUserVM);

            if (result == true)
            {
                newUserVM.Save(); //this call will actually add the user to the repository which will invoke the OnUserAddedToRepository event
                // which will add the user VM to the collection of all users

                //Pause on triggering two events that will change property value, causes first event exception
                _pauseTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                    System.Windows.Threading.DispatcherPriority.Normal, Timer_Pause, System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }
            else
            {
                // Cancelling restores the name saved in LaunchPopup.
                _addingItem = false;
                Username = newUsername;
                OnPropertyChanged("Username");
            }
        }

        private void LaunchPopup()
        {
            newUsername = Username;
            // The dialog opens from a timer tick 100 ms later rather than inside the
            // SelectedUserIndex setter.
            _launchPopupTimer = new System.Windows.Threading.DispatcherTimer(new TimeSpan(0, 0, 0, 0, 100),
                System.Windows.Threading.DispatcherPriority.Normal, Timer_LaunchPopup, System.Windows.Threading.Dispatcher.CurrentDispatcher);
        }

        private void Timer_LaunchPopup(object sender, EventArgs a)
        {
            // The timer is stopped and cleared on its first tick, so AddNewUser runs once per
            // launch, and a tick after the field is cleared does nothing.
            if (_launchPopupTimer != null)
            {
                _launchPopupTimer.Stop();
                _launchPopupTimer = null;
                AddNewUser();
            }
        }

        private void Timer_Pause(object sender, EventArgs a)
        {
            // Runs once per accepted dialog. It ends the adding state and selects newUsername,
            // which by then is the added user's name if UserAdded was handled.
            if (_pauseTimer != null)
            {
                _pauseTimer.Stop();
                _pauseTimer = null;
                _addingItem = false;
                Username = newUsername;
                OnPropertyChanged("Username");
            }
        }

        private System.Windows.Threading.DispatcherTimer _pauseTimer;
        private System.Windows.Threading.DispatcherTimer _launchPopupTimer;
    }
}
