using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// The security page of the settings (SettingsSecurityView): which features need the password,
    /// changed (after logging in) through the security popup.
    /// </summary>
    public class SettingsSecurityViewModel : WorkspaceViewModel
    {
        private readonly IDialogService _dialogService;
        private RelayCommand _editSecurityCmd;

        public SettingsSecurityViewModel()
            : base(GlobalSettings.Instance.SettingsLogger)
        {
            DisplayName = UIStrings.Settings_Security;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
        }

        /// <summary>
        /// Every feature that can be protected, with whether it is; a new list on each read, so that
        /// the page shows the features again after an edit.
        /// </summary>
        public List<ProtectedFeature> PossibleProtectedFeatures
        {
            get { return GlobalSettings.Instance.ProtectedFeaturesRepo.PossibleProtectedFeatures.ToList(); }
        }

        public ICommand EditSecurityCmd
        {
            get { return _editSecurityCmd ?? (_editSecurityCmd = new RelayCommand(param => EditSecurity())); }
        }

        private void EditSecurity()
        {
            if (!UserLogin.Login())
            {
                return;
            }
            EditSecurityViewModel vm = new EditSecurityViewModel();
            vm.PossibleProtectedFeatures = PossibleProtectedFeatures
                .Select(f => ProtectedFeature.CreateProtectedFeature((int)f.ID, f.IsProtected)).ToList();
            if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, vm) != true)
            {
                return;
            }
            foreach (ProtectedFeature edited in vm.PossibleProtectedFeatures)
            {
                ProtectedFeature current = PossibleProtectedFeatures.First(f => f.ID == edited.ID);
                if (current.IsProtected != edited.IsProtected)
                {
                    current.IsProtected = edited.IsProtected;
                    GlobalSettings.Instance.ProtectedFeaturesRepo.EditProtectedFeature(current);
                }
            }
            GlobalSettings.Instance.ProtectedFeatures = PossibleProtectedFeatures.Where(f => f.IsProtected).ToList();
            OnPropertyChanged("PossibleProtectedFeatures");
        }
    }
}
