/*
 * Exposes one predefined input to the view. The number, value and data type are read through a
 * model built from the input structure, and the structure itself is kept so callers can get it
 * back through PredefinedInput.
 */
#region Namespace Inclusions

using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Common;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class PredefinedInputViewModel : ViewModelBase
    {
        #region Fields

        readonly PredefinedInput _predefinedInputModel;
        /// <summary>
        /// Holds the structure as passed in, alongside the model built from it.
        /// </summary>
        readonly TInputPredefined _inputPredefined;

        #endregion

        #region Constructor(s)

        public PredefinedInputViewModel(TInputPredefined inputPredefined)
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            _predefinedInputModel = new PredefinedInput(inputPredefined);
            _inputPredefined = inputPredefined;
        }

        #endregion

        #region Properties

        public int InputNumber
        {
            get { return _predefinedInputModel.InputNumber; }
        }

        public float InputValue
        {
            get { return _predefinedInputModel.InputValue; }
        }

        public DataType InputDataType
        {
            get { return _predefinedInputModel.InputDataType; }
        }

        public TInputPredefined PredefinedInput
        {
            get { return _inputPredefined; }
        }

        #endregion
    }
}
