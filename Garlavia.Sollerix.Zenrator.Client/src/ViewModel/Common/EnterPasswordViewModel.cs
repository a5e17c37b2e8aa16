/*
 * Password prompt dialog: both the OK action and the validate command check Password through
 * SystemSettingsRepository. The two message lines and the height can be set by the caller, while
 * the width is fixed at 420.
 */
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;


namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class EnterPasswordViewModel : DialogViewModelBase
    {
        
        private RelayCommand _validatePasswordCmd;

        /// <summary>
        /// The default height is 240; WindowHeight changes it without raising a change
        /// notification, so it needs to be set before the view binds.
        /// </summary>
        int windowHeight = 240;
        string line1Message = UIStrings.EnterPassword_ProtectedFeature;
        string line2Message = UIStrings.EnterPassword_PleaseEnterPasswordToContinue;

        
        public EnterPasswordViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.Settings_EnterPassword;
        }

        #region commands


        /// <summary>
        /// The command runs the same check as OK but throws its result away.
        /// </summary>
        public ICommand ValidatePasswordCmd
        {
            get
            {
                if (_validatePasswordCmd == null)
                    _validatePasswordCmd = new RelayCommand(param => this.ValidatePassword());
                return _validatePasswordCmd;
            }
        }
        #endregion
		
        #region properties

       

        public int WindowWidth
        {
            get
            {
                return 420;
            }
        }

        public int WindowHeight
        {
            get
            {
                return windowHeight;
            }
            set
            {
                windowHeight = value;
            }
        }
        public string Line1Message
        {
            get
            {
                return line1Message;
            }
            set
            {
                line1Message = value;
            }
        }

        public string Line2Message
        {
            get
            {
                return line2Message;
            }
            set
            {
                line2Message = value;
            }
        }

        public string Password { get; set; }

        /// <summary>
        /// Checked again on every read, with no caching; Password is passed to the repository as it
        /// is, null included.
        /// </summary>
        public bool IsValidPassword
        {
            get
            {
                return SystemSettingsRepository.ValidatePassword(Password);
            }
        }

        /// <summary>
        /// The dialog's OK outcome is the validation result, so a wrong password yields false.
        /// </summary>
        protected override bool OnOk
        {
            get
            {
                return ValidatePassword();
            }
        }
        #endregion

        #region functions

        bool ValidatePassword()
        {
            if (IsValidPassword)
                return true;
            else
                return false;
        }
        #endregion

       
    }
}
