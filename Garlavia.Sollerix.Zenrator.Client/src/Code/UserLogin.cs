/*
 * Manages the logged-in flag kept in GlobalSettings and the password dialogs that set it. Login
 * asks the user to create a password when none is stored under the "Password" settings key, and
 * otherwise to enter it. GetAccess and NeedsLogin consult the list of protected features.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{    
    public static class UserLogin
    {
        /// <summary>
        /// Shows a dialog only when the user is not logged in, then returns the flag, so a
        /// cancelled dialog gives false.
        /// </summary>
        public static bool Login(bool altVersion = false)
        {

            if (!GlobalSettings.Instance.LoggedIn)
            {
                IDialogService dialogService = ServiceLocator.Resolve<IDialogService>();

                bool storeEntered = SystemSettingsRepository.DoesKeyExist("Password");
                // On first run, creating a password logs the user in directly.
                if (!storeEntered)
                {
                    CreatePasswordViewModel dlg = new CreatePasswordViewModel();
                    bool? result = dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, dlg);
                    if (result.Value)
                    {
                        GlobalSettings.Instance.LoggedIn = true;
                    }
                }
                else
                {
                    EnterPasswordViewModel dlg = new EnterPasswordViewModel();
                    // altVersion clears the first line and shows the plain enter-password prompt
                    // on the second.
                    if (altVersion)
                    {
                        dlg.Line2Message = UIStrings.EnterPassword_PleaseEnterPassword;
                        dlg.Line1Message = string.Empty;
                    }

                    bool? result = dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, dlg);
                    
                    // Both the dialog's OK and the view model's password check are required.
                    if (result.Value && dlg.IsValidPassword)
                    {
                        GlobalSettings.Instance.LoggedIn = true;
                    }
                }
            }
            return GlobalSettings.Instance.LoggedIn;
        }

        /// <summary>
        /// Clears the flag first and then shows a logged-out notice; does nothing when already
        /// logged out.
        /// </summary>
        public static void Logout()
        {
            if (GlobalSettings.Instance.LoggedIn)
            {
                GlobalSettings.Instance.LoggedIn = false;
                IDialogService dialogService = ServiceLocator.Resolve<IDialogService>(); 

                OKPopupViewModel dlg = new OKPopupViewModel();

                dlg.Message = UIStrings.SecuritySettings_YouWereLoggedOut;
                dlg.DisplayName = UIStrings.SecuritySettings_LogoutSuccessful;
                dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, dlg);
            }
        }

        public static bool IsUserLoggedIn()
        {
            return GlobalSettings.Instance.LoggedIn;
        }

        /// <summary>
        /// Sets the flag directly, without any dialog.
        /// </summary>
        public static void LogUserIn(bool loggedIn)
        {
            GlobalSettings.Instance.LoggedIn = loggedIn;
        }

        /// <summary>
        /// Unprotected features are always allowed. A protected feature goes through Login, which
        /// returns true at once if the user is already logged in.
        /// </summary>
        public static bool GetAccess(ProtectedFeatureEnum feature)
        {
            foreach (ProtectedFeature protFeat in GlobalSettings.Instance.ProtectedFeatures)
            {
                if (protFeat.ID == feature)
                {
                    return Login();
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike GetAccess, this shows no dialog and returns true only when the user is logged out
        /// and the feature is protected.
        /// </summary>
        public static bool NeedsLogin(ProtectedFeatureEnum feature)
        {
            if (!GlobalSettings.Instance.LoggedIn)
            {
                foreach (ProtectedFeature protFeat in GlobalSettings.Instance.ProtectedFeatures)
                {
                    if (protFeat.ID == feature)
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
    }
}
