/*
 * Shared logic for password dialogs. It holds two bound password strings, an OK command whose
 * CanExecute compares them, and three visibility flags that switch the view between the entry,
 * error and success states. The match check runs whenever CanExecute is queried and sets the error
 * flags as a side effect, so the error appears while typing rather than only on OK. When OK runs,
 * the new password is stored through the settings repository and the view changes to the success
 * panel.
 */
#region

using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using log4net;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class PasswordViewModelBase : DialogViewModelBase
    {
        #region Constructor

        public PasswordViewModelBase(ILog log) : base(log)
        {
        }

        #endregion

        #region Data

        /// <summary>
        /// Created once, on first read. It is enabled only while the new password is non-empty and
        /// equals the confirmation.
        /// </summary>
        public ICommand OkAndCheckCmd
        {
            get
            {
                if (_okCmd == null)
                {
                    _okCmd = new RelayCommand(param => ChangePassword(),
                                               param => DoPasswordsMatch());

                }
                return _okCmd;
            }
        }

        /// <summary>
        /// Fixed dialog size, read by the view.
        /// </summary>
        public int WindowWidth
        {
            get { return 420; }
        }
        public int WindowHeight
        {
            get { return 255; }
        }
        public string NewPassword { get; set; }
        public string ConfirmPassword { get; set; }

        public Visibility EnterPasswordVisibility
        {
            get { return _enterPasswordVisibility; }
            set { _enterPasswordVisibility = value; OnPropertyChanged("EnterPasswordVisibility"); }
        }

        public Visibility PasswordChangedVisibility
        {
            get { return _passwordChangedVisibility; }
            set { _passwordChangedVisibility = value; OnPropertyChanged("PasswordChangedVisibility"); }
        }

        public Visibility ShowPasswordErrorVisiblity
        {
            get { return _showPasswordErrorVisibility; }
            set
            {
                _showPasswordErrorVisibility = value;
                OnPropertyChanged("ShowPasswordErrorVisiblity");
            }

        }

        /// <summary>
        /// Virtual so that subclasses can change the field labels, as the create dialog does for
        /// the second one.
        /// </summary>
        public virtual string Password1Label
        {
            get
            {
                return UIStrings.Settings_NewPassword;
            }
        }
        public virtual string Password2Label
        {
            get
            {
                return UIStrings.Settings_ConfirmNewPassword;
            }
        }

        #endregion // Data



        #region Methods

        /// <summary>
        /// Stores the password first, then hides the error and entry panels and shows the
        /// confirmation.
        /// </summary>
        protected virtual void ChangePassword()
        {
            SystemSettingsRepository.ChangePassword(NewPassword);
            ShowPasswordErrorVisiblity = Visibility.Hidden;
            EnterPasswordVisibility = Visibility.Hidden;
            PasswordChangedVisibility = Visibility.Visible;
        }

        /// <summary>
        /// A null or empty new password returns false and hides the error. Equal strings return
        /// true. A mismatch such as "abc" against "abd" shows the error and entry panel and hides
        /// the success panel.
        /// </summary>
        protected bool DoPasswordsMatch()
        {
            if (NewPassword == null || NewPassword == "")
            {
                ShowPasswordErrorVisiblity = Visibility.Hidden;
                return false;
            }
            if (NewPassword == ConfirmPassword)
            {
                ShowPasswordErrorVisiblity = Visibility.Hidden;
                return true;
            }
            ShowPasswordErrorVisiblity = Visibility.Visible;
            EnterPasswordVisibility = Visibility.Visible;
            PasswordChangedVisibility = Visibility.Hidden;
            return false;
        }
        #endregion

        #region fields
        private RelayCommand _okCmd;
        private Visibility _showPasswordErrorVisibility = Visibility.Hidden;
        /// <summary>
        /// Left at its default, Visible, so the entry panel shows when the dialog opens.
        /// </summary>
        private Visibility _enterPasswordVisibility;
        private Visibility _passwordChangedVisibility = Visibility.Hidden;
        #endregion
    }
}
