using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// One row of the calibration results: the standard entered for a step and the value measured
    /// once the step was captured.
    /// </summary>
    public class CalibrationStepData : ViewModelBase
    {
        public CalibrationStepData(byte stepNumber, string standard, string measured)
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            StepNumber = stepNumber;
            Standard = standard;
            Measured = measured;
        }

        public byte StepNumber { get; private set; }

        public string Standard { get; set; }

        public string Measured { get; set; }

        /// <summary>
        /// Standard and Measured are plain properties; this refreshes their bindings.
        /// </summary>
        public void UpdateInterface()
        {
            OnPropertyChanged("Standard");
            OnPropertyChanged("Measured");
        }
    }
}
