/*
 * For every parameter kept in the config file, loads one real-time and one depth-profile stability
 * check, and Save writes all of them back. A parameter with no stored check gets a fresh default
 * one. CanChange is true only when the stability-check feature needs no login, and LoginCmd lets
 * the user log in and re-read it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// The stability-check criteria of the configured parameters, for real-time monitoring and for
    /// depth profiles; a parameter with no stored criteria starts from the defaults. Save writes
    /// both lists. Changing them is a protected feature.
    /// </summary>
    public class StabilityCheckViewModel : DialogViewModelBase
    {
        private RelayCommand _loginCmd;

        public StabilityCheckViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.StabilityCheck_StabilityCheck;
            // Both lists are built from the same parameter list, so they have the same count and
            // order.
            List<Parameter> parameters = new ParameterRepository().GetFilteredParametersInConfigFile();
            RealtimeChecks = parameters.Select(p => Load(p, false)).ToList();
            DepthProfileChecks = parameters.Select(p => Load(p, true)).ToList();
        }

        public List<StabilityCheck> RealtimeChecks { get; private set; }

        public List<StabilityCheck> DepthProfileChecks { get; private set; }

        public bool CanChange
        {
            get { return !UserLogin.NeedsLogin(ProtectedFeatureEnum.StabilityCheck); }
        }

        public ICommand LoginCmd
        {
            // CanChange is raised whatever the login returned, so the view re-reads it either way.
            get { return _loginCmd ?? (_loginCmd = new RelayCommand(param => { UserLogin.Login(); OnPropertyChanged("CanChange"); })); }
        }

        private static StabilityCheck Load(Parameter parameter, bool depthProfile)
        {
            StabilityCheck check = StabilityCheckRepository.GetStabilityCheck(parameter.ID, depthProfile)
                ?? StabilityCheck.CreateStabilityCheck(parameter.ID, parameter.Name, parameter.Units);
            // The name is always taken from the current parameter, even for a stored check.
            check.ParameterName = parameter.Name;
            return check;
        }

        /// <summary>
        /// Every check in both lists is written, changed or not; the flag tells the repository
        /// which kind each one is.
        /// </summary>
        public void Save()
        {
            foreach (StabilityCheck check in RealtimeChecks)
                StabilityCheckRepository.SaveStabilityCheck(check, false);
            foreach (StabilityCheck check in DepthProfileChecks)
                StabilityCheckRepository.SaveStabilityCheck(check, true);
        }
    }
}
