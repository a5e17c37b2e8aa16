/*
 * Password-creation dialog: it uses the PasswordViewModelBase flow, sets its own title, and
 * replaces the second field's label with a re-enter prompt.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class CreatePasswordViewModel : PasswordViewModelBase
    {
        public CreatePasswordViewModel()
            : base(GlobalSettings.Instance.SettingsLogger)
        {
            DisplayName = UIStrings.Settings_CreatePassword;
        }
        public override string Password2Label
        {
            get
            {
                return UIStrings.Settings_ReEnterPassword;
            }
        }
    }
}
