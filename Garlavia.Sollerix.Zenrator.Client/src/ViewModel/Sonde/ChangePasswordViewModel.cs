/*
 * Password-change dialog: sets its title and uses the PasswordViewModelBase flow, logging to the
 * settings logger.
 */
#region

using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class ChangePasswordViewModel : PasswordViewModelBase
    {
        public ChangePasswordViewModel()
			: base(GlobalSettings.Instance.SettingsLogger)
        {
            DisplayName = UIStrings.Settings_ChangePassword;
        }
    }
}
