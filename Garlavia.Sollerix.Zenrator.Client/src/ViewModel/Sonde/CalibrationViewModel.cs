/*
 * Wraps one calibration of a sensor component for the UI. Name, steps, results and input bounds
 * come from the wrapped Calibration object, and the view model tracks which step is active.
 * Parameter view models are built lazily on first access: the primary one from the calibration's
 * primary parameter ID, and the secondary ones from the sensor's configured parameters minus the
 * primary. The view model owns these parameter view models and disposes them in OnDispose.
 * CurrentStep is a 1-based index, and the input range properties use it to pick the step whose
 * bounds apply.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Common;
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class CalibrationViewModel : ViewModelBase
    {
        /// <summary>
        /// Built from the TCalib passed to the constructor; most read-only properties delegate
        /// straight to it.
        /// </summary>
        private readonly Calibration _calibration;
        private readonly Component _sensor;
        private bool _isChecked = false;
        private int _currentStep = 1; //1 based index for currently active step
        private ParameterViewModel _primaryParameter = null;
        private ObservableCollection<ParameterViewModel> _secondaryParameters = null;

        public CalibrationViewModel()
            : base(GlobalSettings.Instance.CalibrationLogger)

        {
        }

        public CalibrationViewModel(TCalib cal, Component sensor)
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            _calibration = new Calibration(cal);
            _sensor = sensor;
        }

        /// <summary>
        /// Disposes only those parameter view models that the lazy getters have already created; a
        /// null field means the getter was never read.
        /// </summary>
        protected override void OnDispose()
        {
            if (null != _secondaryParameters)
            {
                foreach (var p in _secondaryParameters)
                {
                    p.Dispose();
                }
            }

            if (null != _primaryParameter)
            {
                _primaryParameter.Dispose();
            }
        }

        public string Name
        {
            get { return _calibration.Name; }
        }

        public List<float> PreviousInputs
        {
            // A null list on the model is replaced by a new empty list stored on the calibration,
            // so callers always receive a list they can add to.
            get
            {
                if(_calibration.PreviousInputs == null)
                {
                    _calibration.PreviousInputs = new List<float>();
                }

                return _calibration.PreviousInputs;
            }
            set
            {
                _calibration.PreviousInputs = value;
            }
        }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public byte CalNumber { get; set; }

        public int CurrentStep
        {
            get { return _currentStep; }
            set { _currentStep = value; }
        }
        

        public int StepCount
        {
            get { return _calibration.StepCount; }
        }

        public List<CalibrationStep> Steps
        {
            get { return _calibration.Steps; }
        }

        public byte ResultCount
        {
            get { return _calibration.ResultCount; }
        }

        public List<OutputStructure> Results
        {
            get { return _calibration.Results; }
        }

        public float InputMinimum
        {
            // Reads the Min of the first input of the active step, converting the 1-based
            // CurrentStep to a list index (CurrentStep 2 reads Steps[1]). With no steps or no
            // inputs it returns Single.MinValue, leaving the range open below.
            get
            {
                if (Steps.Count > 0 && Steps[CurrentStep - 1].Inputs.Count > 0)
                {
                    return (float)Steps[CurrentStep - 1].Inputs[0].Min;
                }

                return Single.MinValue;
            }
        }

        public float InputMaximum
        {
            // Same lookup as InputMinimum but for Max; falls back to Single.MaxValue when the step
            // has no inputs.
            get
            {
                if (Steps.Count > 0 && Steps[CurrentStep - 1].Inputs.Count > 0)
                {
                    return (float)Steps[CurrentStep - 1].Inputs[0].Max;
                }

                return Single.MaxValue;
            }
        }


        public ParameterViewModel PrimaryParameter
        {
            get
            {
                // An ID of zero or less means there is no primary parameter, so the getter returns
                // null; once built, the instance is cached.
                if(null == _primaryParameter && _calibration.PrimaryParameterID > 0)
                {
                    _primaryParameter = new ParameterViewModel(
                        Model.Parameter.CreateParameter(_calibration.PrimaryParameterID), _sensor);
                }

                return _primaryParameter;
            }
        }

        public ObservableCollection<ParameterViewModel> SecondaryParameters
        {
            get
            {
                if(null == _secondaryParameters)
                {
                    _secondaryParameters = new ObservableCollection<ParameterViewModel>();

                    // The sensor's family, model and component number select its configured
                    // parameters, which the repository then filters into model parameters.
                    List<TParameter> tParams = GlobalSettings.Instance.ConfigParser.
                        GetParamsOfComponent(_sensor.DeviceFamily, _sensor.DeviceModel, _sensor.ComponentNumber);
                    List<Parameter> parameters = ParameterRepository.FilterTParamList(tParams);

                    // Removes the primary parameter so that it does not also appear among the
                    // secondary ones.
                    for(byte i = 0; i < parameters.Count; i++)
                    {
                        if(null != PrimaryParameter && parameters[i].ID == PrimaryParameter.ID)
                        {
                            parameters.RemoveAt(i);
                        }
                    }


                    ParameterViewModel paramVm = null;
                    foreach (Parameter p in parameters)
                    {
                        paramVm = new ParameterViewModel(p, _sensor);
                        // Each secondary parameter view model is flagged as external before being
                        // added.
                        paramVm.IsExternalParameter = true;
                        _secondaryParameters.Add(paramVm);
                    }
                }

                return _secondaryParameters;
            }
        }
    }
}
