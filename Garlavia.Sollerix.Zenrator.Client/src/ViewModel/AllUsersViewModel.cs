/*
 * Lists the users held by the shared users repository and lets the view add, edit and delete them
 * through popup dialogs. The repository's UserAdded and UserDeleted events keep AllUsers in step,
 * and each item's IsSelected changes are turned into a CurrentUserViewModel change notification so
 * that edit and delete can follow the selection. Deletion runs in two steps: DeleteCheck asks for
 * confirmation, then Delete removes users from the repository, whose event prunes the list. After
 * an add or edit is saved, UpdateList reloads the repository and rebuilds AllUsers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class AllUsersViewModel : DialogViewModelBase
    {
        // --------------------------------------------------------------------
        #region Private Members
        private RelayCommand _editCommand;
        private RelayCommand _deleteCommand;
        private RelayCommand _addCommand;
        /// <summary>
        /// Resolved once in the constructor and used by every dialog this view model opens.
        /// </summary>
        private readonly IDialogService _dialogService;
        #endregion

        public AllUsersViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            //initialization
            DisplayName = UIStrings.UserID_UserIDs;

            _dialogService = ServiceLocator.Resolve<IDialogService>();

            // Subscribe to the users repo - this way when things operate upon the repo an event will be fired:
            GlobalSettings.Instance.UsersRepo.UserAdded += OnUserAddedToRepository;
            // These subscriptions keep this instance reachable from the repository until OnDispose
            // removes them.
            GlobalSettings.Instance.UsersRepo.UserDeleted += OnUserDeletedFromRepository;

            // Runs after the subscriptions, so AllUsers exists before any repository event can
            // reach the handlers that use it.
            CreateAllUsers();
        }

        /// <summary>
        /// Builds a new collection each call and replaces AllUsers with it.
        /// </summary>
        private void CreateAllUsers()
        {
            //Project the users into view-models:
            List<UserViewModel> projectedUsers = (from m in GlobalSettings.Instance.UsersRepo.GetUsers()
                                                        select new UserViewModel(m)).ToList();


            // Listen for property changes on each UserViewModel:
            foreach (var user in projectedUsers)
            {
                // Done by hand because items passed to the ObservableCollection constructor raise
                // no CollectionChanged, so OnCollectionChanged never sees them.
                user.PropertyChanged += OnUserViewModelPropertyChanged;
            }


            AllUsers = new ObservableCollection<UserViewModel>(projectedUsers);
            // Later additions, such as those from OnUserAddedToRepository, get their
            // PropertyChanged subscription through this handler.
            AllUsers.CollectionChanged += OnCollectionChanged;
        }

        #region Public Members

        public int WindowWidth
        {
            get { return 370; }
        }

        public int WindowHeight
        {
            get { return 350; }
        }
        // --------------------------------------------------------------------

        public ObservableCollection<UserViewModel> AllUsers { get; private set; }

        /// <summary>
        /// Returns the first selected item, so with several selected, Edit works on only that one
        /// while Delete takes them all.
        /// </summary>
        public UserViewModel CurrentUserViewModel
        {
            get
            {
                //This will return the currently selected UserViewModel if there is one, or null:
                foreach (UserViewModel vm in AllUsers)
                {
                    if (vm.IsSelected)
                    {
                        return vm;
                    }
                }
                return null;
            }
        }

        public void Edit()
        {
            // Can be null when nothing is selected; EditCommand only allows this call while
            // CanEdit is true.
            UserViewModel editModel = CurrentUserViewModel;

            // Set additional prop of temporary lists and bind on them
            editModel.InitUserEdit();

            // Set up the dialog service to show the edit view:
            if (_dialogService.ShowDialog<View.Common.PopupWindowView>(this, editModel).Value)
            {
                // Changes are saved only when the dialog returns true; on cancel the edited view
                // model is left unsaved.
                editModel.Save();
                // Reloads from the repository so the list shows what was stored, not just the
                // edited copy.
                UpdateList();
            }
        }

        /// <summary>
        /// Show a popup dialog to confirm the deletion!
        /// </summary>
        public void DeleteCheck()
        {
            // Joins the selected names with ", ": with "ann" and "bob" selected the result is
            // "ann, bob".
            string strNames = string.Empty;
            int nNameCounter = 0;
            foreach (UserViewModel vm in AllUsers)
            {
                if (vm.IsSelected)
                {
                    if (nNameCounter == 0)
                    {
                        strNames += vm.UserName;
                    }
                    else
                    {
                        strNames = strNames + @", " + vm.UserName;
                    }
                    nNameCounter += 1;
                }
            }
            var confirmPopup = new ConfirmPopupViewModel
            {
                DisplayName =UIStrings.DeleteConfirmationPopup_DeleteConfirmation,
                Message = String.Format(UIStrings.DeleteConfirmationPopup_VerifyErase, strNames)
            };

            // The owner here is the master view model, while Edit and ShowAdd pass this instance.
            bool? result = _dialogService.ShowDialog<View.Common.PopupWindowView>
                (GlobalSettings.Instance.MasterViewModel, confirmPopup);
            if (result.Value)
            {
                Delete();
            }
        }

        /// <summary>
        /// Nothing in this class reads or writes this property.
        /// </summary>
        public string DeleteMsg { get; set; }

        public void Delete()
        {
            // IDs are collected first and deleted afterwards: if DeleteUser raises UserDeleted
            // during the call, the handler removes items from AllUsers, which would break a loop
            // still enumerating it.
            List<long> delList= new List<long>();
            foreach (UserViewModel vm in AllUsers)
            {
                if (vm.IsSelected)
                {
                    delList.Add(vm.ID);
                }
            }

            foreach (long i in delList)
            {
                // Does not touch AllUsers directly; the list shrinks only through
                // OnUserDeletedFromRepository.
                GlobalSettings.Instance.UsersRepo.DeleteUser(i);
            }
        }

        public void ShowAdd()
        {
            // Unlike Edit, the new user's view model gets no InitUserEdit call before the dialog.
            User vm = User.CreateNewUser();
            
            UserViewModel editModel = new UserViewModel(vm);

            // Set up the dialog service to show the edit view:
            if (_dialogService.ShowDialog<View.Common.PopupWindowView>(this, editModel).Value)
            {
                editModel.Save();
                UpdateList();
            }
        }
        #endregion

        // --------------------------------------------------------------------

        protected override void OnDispose()
        {
            // Do proper disposal of handlers, etc.:
            foreach (var user in AllUsers)
                user.Dispose();

            // Each item is disposed before the collection is emptied.
            AllUsers.Clear();

            // Unsubscribe:
            AllUsers.CollectionChanged -= OnCollectionChanged;

            // Detaching lets the shared repository stop holding a reference to this disposed view
            // model.
            GlobalSettings.Instance.UsersRepo.UserAdded -= OnUserAddedToRepository;
            GlobalSettings.Instance.UsersRepo.UserDeleted -= OnUserDeletedFromRepository;
        }

        // --------------------------------------------------------------------


        #region Properties Exposed for the View (Commands)

        public ICommand EditCommand
        {
            get
            {
                // Created on first access and cached; its can-execute check follows CanEdit, so it
                // depends on the selection.
                return _editCommand ?? (_editCommand = new RelayCommand(param => Edit(), param => CanEdit));
            }
        }

        public ICommand DeleteCommand
        {
            get
            {
                // Runs DeleteCheck rather than Delete, so the user always confirms first.
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param => DeleteCheck(), param => CanDelete));
            }
        }

        public ICommand AddCommand
        {
            get
            {
                // No can-execute check, so adding is always offered.
                return _addCommand ?? (_addCommand = new RelayCommand(param => ShowAdd()));
            }
        }

        #endregion

        // --------------------------------------------------------------------

        #region Event Handling

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding a new item?
            if (e.NewItems != null && e.NewItems.Count != 0)
            {
                foreach (UserViewModel vm in e.NewItems)
                {
                    vm.PropertyChanged += OnUserViewModelPropertyChanged;
                }
            }
            // Removing an item?
            if (e.OldItems != null && e.OldItems.Count != 0)
            {
                // Detaches items that leave the collection, so removed users no longer raise
                // CurrentUserViewModel notifications here.
                foreach (UserViewModel vm in e.OldItems)
                {
                    vm.PropertyChanged -= OnUserViewModelPropertyChanged;
                }
            }
        }

        /// <summary>
        /// The only thing this view model is interested in is changes to 
        /// "IsSelected" - this is bubbled up (changed) so clients can either
        /// "Edit" or "Delete" the currently selected user view-model.
        /// </summary>
        private void OnUserViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string name = "IsSelected";
            if (e.PropertyName == name)
            {
                // Tells bindings that the selection changed, so they read CurrentUserViewModel and
                // the command checks again.
                OnPropertyChanged("CurrentUserViewModel");
            }
        }

        private void OnUserAddedToRepository(object sender, UserAddedEventArgs e)
        {
            // The new item is picked up by OnCollectionChanged, which hooks its PropertyChanged.
            UserViewModel vm = new UserViewModel(e.NewUser);
            AllUsers.Add(vm);
        }

        private void OnUserDeletedFromRepository(object sender, UserDeletedEventArgs e)
        {
            // Searches from the end and removes only the first match; an ID not in the list leaves
            // it unchanged.
            if (AllUsers != null && AllUsers.Count > 0)
            {
                // Find and delete the user matching the id that was given:
                for (int x = AllUsers.Count - 1; x >= 0; --x)
                {
                    if (AllUsers[x].ID == e.UserID)
                    {
                        AllUsers.RemoveAt(x);
                        break;
                    }
                }
            }
        }

        // --------------------------------------------------------------------

        private void UpdateList()
        {
            // Refreshes the repository before CreateAllUsers reads it, so the rebuilt list
            // reflects saved changes.
            GlobalSettings.Instance.UsersRepo.UpdateUsers();
            
            // Assign New Items
            AllUsers.Clear();
            // AllUsers has a private auto-setter that raises nothing, so the following
            // notification is what makes bindings pick up the new collection.
            CreateAllUsers();

            // OnPropertyChanged
            OnPropertyChanged("AllUsers");
        }
        #endregion


        #region Can Execute the commands
        /// <summary>
        /// True when at least one user is selected, the same rule as CanDelete.
        /// </summary>
        private bool CanEdit
        {
            get
            {
                if (CurrentUserViewModel == null)
                {
                    return false;
                }
                return true;
            }
        }

        private bool CanDelete
        {
            get
            {
                if (CurrentUserViewModel == null)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        // --------------------------------------------------------------------
    }
}
