using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    /// <summary>
    /// The parameters of a component (or of the whole configuration): every unit variant
    /// (AllFilteredParametersAllUnits), and one per quantity in the chosen unit (AllParameters,
    /// and AllFilteredParameters as a collection of its own). The same instances are in all lists.
    /// </summary>
    public class ParameterListViewModel : ViewModelBase
    {
        /// <summary>
        /// All the parameters that the configuration file holds.
        /// </summary>
        public ParameterListViewModel()
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            Build(ParameterRepository.CreateFilteredParamsInConfigFile());
        }

        public ParameterListViewModel(byte devFamily, byte devModel, byte compNumber)
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            List<TParameter> tParams = GlobalSettings.Instance.ConfigParser.GetParamsOfComponent(devFamily, devModel, compNumber);
            Build(ParameterRepository.FilterTParamList(tParams));
        }

        private void Build(List<Parameter> parameters)
        {
            if (parameters == null)
                parameters = new List<Parameter>();
            List<ParameterViewModel> allUnits = parameters.Select(p => new ParameterViewModel(p)).ToList();
            AllFilteredParametersAllUnits = new ObservableCollection<ParameterViewModel>(allUnits);
            AllMergedParameters = new ObservableCollection<MergedParameters>(MergedParameters.Merge(parameters));

            List<ParameterViewModel> current = allUnits.Where(pvm => AllMergedParameters.Any(
                m => m.CurrentParameter != null && m.CurrentParameter.ID == pvm.ID)).ToList();
            AllParameters = new ObservableCollection<ParameterViewModel>(current);
            AllFilteredParameters = new ObservableCollection<ParameterViewModel>(current);
        }

        public ObservableCollection<ParameterViewModel> AllParameters { get; private set; }

        public ObservableCollection<ParameterViewModel> AllFilteredParameters { get; private set; }

        public ObservableCollection<ParameterViewModel> AllFilteredParametersAllUnits { get; private set; }

        public ObservableCollection<MergedParameters> AllMergedParameters { get; private set; }
    }
}
