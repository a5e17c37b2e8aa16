using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System;
using System.ComponentModel;
using System.Windows.Input;
using System.Security.Cryptography;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// Provides access to the user model to enable data binding user information to ui.
    /// </summary>
    public class UserViewModel : DialogViewModelBase, IDataErrorInfo
    {
        #region Fields

        Model.User _user;
        Model.User _userEdit;
        bool _isSelected;
        RelayCommand _saveCommand;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserViewModel"/> class.
        /// </summary>
        /// <param name="user">Model.User object that will be assigned to the view model.</param>
        public UserViewModel(Model.User user)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            if (user == null)
                throw new ArgumentNullException("user");
            _user = user;
        }

        #endregion // Constructor        

        #region Window Settings

        public int WindowWidth
        {
            get 
            {
                return 330;
            }
        }

        public int WindowHeight
        {
            get
            {
                return 250;
            }
        }

        #endregion

        #region Data

        public long ID
        {
            get { return _user.ID; }
        }

        public string UserName
        {
            get
            {
                if (_userEdit != null)
                    return _userEdit.UserName;
                else return _user.UserName;
            }
            set
            {
                if (_userEdit != null)
                {
                    if (value == _userEdit.UserName)
                        return;
                    else _userEdit.UserName = value;
                }
                else 
                {
                    if (value == _user.UserName)
                        return;

                    _user.UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }

        #endregion // Data

        #region Presentation Members

        /// <summary>
        /// Returns the user's display name.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (GlobalSettings.Instance.UsersRepo.ContainsUser(_user))
                    return UIStrings.UserID_EditUserID;
                else
                    return UIStrings.UserID_NewUserID;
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

        #endregion // Presentation Members

        #region Command
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                    _saveCommand = new RelayCommand(param => Save(), param => this.CanSave);

                return _saveCommand;
            }
        }
        #endregion

        /// <summary>
        /// Initializes the edit view model from the actual model; this enables editing of user
        /// details without actually changing the user model until these changes are saved.
        /// </summary>
        public void InitUserEdit()
        {
            _userEdit = (Model.User)_user.Clone();
        }

        /// <summary>
        /// Saves the user information.
        /// </summary>
        /// <remarks>
        /// UserEdit will be null when saving a new user.
        /// </remarks>
        /// <exception cref="System.InvalidOperationException">Thrown if the Save is attempted in an invalid state.</exception>
        public void Save()
        {
            if (this.IsNewUser)
            {
                //save new user
                if (!_user.IsValid)
                    throw new InvalidOperationException("Unable to save");
                GlobalSettings.Instance.UsersRepo.AddUser(_user);                
            }
            else
            {
                if (_userEdit == null || !_userEdit.IsValid)
                    throw new InvalidOperationException("Unable to save");                                

                //save the existing user
                if (GlobalSettings.Instance.UsersRepo.EditUser(_userEdit))
                {
                    if (_userEdit != null)
                        _user.UserName = _userEdit.UserName;
                }

                _userEdit = null;
            }

            OnPropertyChanged("DisplayName");
        }

        protected override bool OnOk
        {
            get
            {
                return CanSave;
            }
        }

        /// <summary>
        /// Returns whether this view model wraps a new user that wasn't saved to the repo yet.
        /// </summary>
        private bool IsNewUser
        {
            get { return !GlobalSettings.Instance.UsersRepo.ContainsUser(_user); }
        }

        /// <summary>
        /// Returns whether the user information can be saved (based on whether any of the fields have errors).
        /// </summary>
        private bool CanSave
        {
            get 
            {
                if (_userEdit != null)
                    return _userEdit.IsValid;
                else
                    return _user.IsValid; 
                }
        }

        #region IDataErrorInfo

        string System.ComponentModel.IDataErrorInfo.Error
        {
            get { return ((_userEdit ?? _user) as IDataErrorInfo).Error; }
        }

        string System.ComponentModel.IDataErrorInfo.this[string propertyName]
        {
            get 
            {
                string error = null;

                error = ((_userEdit ?? _user) as IDataErrorInfo)[propertyName];

                // Let the RelayCommand know that the error state has changed
                // so it will evaluate CanExecute again.
                CommandManager.InvalidateRequerySuggested();
                return error;
            }
        }

        #endregion
    }
}
