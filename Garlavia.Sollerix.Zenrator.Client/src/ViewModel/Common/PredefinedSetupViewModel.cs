/*
 * Wraps one predefined setup for display and selection, building an input view model for each of
 * the setup's predefined inputs in the order the model gives them. Name, component number and
 * setup number read through the model. The device address is not part of the setup data and is set
 * by the caller after construction.
 */
#region Namespace Inclusions

using System.Collections.Generic;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class PredefinedSetupViewModel : ViewModelBase
    {
        #region Fields

        readonly PredefinedSetup _predefinedSetupModel;
        List<PredefinedInputViewModel> _predefinedInputs;

        #endregion //Fields
        /// <summary>
        /// Public field holding the structure passed to the constructor, so callers can reach the
        /// raw setup data.
        /// </summary>
        public TSetupPredefined PredefinedSetup;

        #region Constructor(s)

        public PredefinedSetupViewModel(TSetupPredefined setupPredefined)
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            _predefinedSetupModel = new PredefinedSetup(setupPredefined);
            PredefinedSetup = setupPredefined;
            
            _predefinedInputs = new List<PredefinedInputViewModel>();

            PredefinedInputViewModel predefinedInput;
            foreach (var input in _predefinedSetupModel.PredefinedInputs)
            {
                predefinedInput = new PredefinedInputViewModel(input.InputPredefined);
                _predefinedInputs.Add(predefinedInput);
            }
        }

        #endregion //Constructor

        #region Methods

        /// <summary>
        /// Returning Name makes controls that show the object as text, such as combo box items,
        /// display the setup name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }

        #endregion //Methods

        #region Properties

        public string Name
        {
            get { return _predefinedSetupModel.Name; }
        }

        public byte ComponentNumber
        {
            get { return _predefinedSetupModel.ComponentNumber; }
        }

        public byte SetupNumber
        {
            get { return _predefinedSetupModel.SetupNumber; }
        }

        public byte DeviceAddress { get; set; }

        public List<PredefinedInputViewModel> PredefinedInputs
        {
            get { return _predefinedInputs; }
        }

        #endregion //Properties
    }
}
