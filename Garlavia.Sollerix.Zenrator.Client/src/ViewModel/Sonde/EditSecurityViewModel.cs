/*
 * Backs the security settings dialog. The constructor sets the dialog title and resolves the
 * dialog service. The change-password command opens a separate modal change-password dialog
 * through that service, owned by the master view model.
 */
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using log4net;
using System.Collections.Generic;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /**
     * The ViewModel for editing the security and authorization of Zenrator and associated stuff.
     */
    public class EditSecurityViewModel : DialogViewModelBase
    {
        #region Private variables
        /** This is the command front end for the change password button. */
        private RelayCommand _changePasswordCmd;
        #endregion

        private readonly IDialogService _dialogService;

        public EditSecurityViewModel() : base(GlobalSettings.Instance.SettingsLogger)
        {
            DisplayName = UIStrings.Settings_SecuritySettings;

            // Resolved once at construction, so IDialogService must be registered with the locator
            // before this view model is created.
            _dialogService = ServiceLocator.Resolve<IDialogService>();

        }

        /** Used by the change password function. */
        public ICommand ChangePasswordCmd
        {
            get
            {
                // The command is built on first access and reused after that.
                if (_changePasswordCmd == null)
                    _changePasswordCmd = new RelayCommand(param => this.ChangePassword());

                return _changePasswordCmd;
            }
        }
        public int WindowWidth { get { return 500; } }
        public int WindowHeight { get { return 455; } }
        public List<ProtectedFeature> PossibleProtectedFeatures { get; set;}

        #region Private methods

        private void ChangePassword()
        {
            // A new change-password view model is made on each click, so nothing entered in an
            // earlier opening carries over.
            var changePasswordView = new ChangePasswordViewModel();

            // Display the ChangePassword dialog.
            _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, changePasswordView);

        }

        #endregion
    }
}
