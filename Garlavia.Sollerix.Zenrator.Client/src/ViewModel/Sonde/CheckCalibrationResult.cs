/*
 * Holds one standard-versus-measured pair from a calibration check as two plain float properties.
 * The setters raise no change notification, so a bound view does not update if they change after
 * binding.
 */
#region

using Garlavia.Sollerix.Zenrator.Client.Settings;

#endregion

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class CheckCalibrationResult:ViewModelBase
    {
        #region fields

        private float _standard;
        private float _measured;

        #endregion // Fields

        #region Constructor

        public CheckCalibrationResult():base(GlobalSettings.Instance.CalibrationLogger)
        {

        }

        #endregion // Constructor

        #region Properties

        /// <summary>
        /// Reference value of the standard being checked.
        /// </summary>
        public float Standard
        {
            get
            {
                return _standard;
            }
            set
            {
                _standard = value;
            }
        }

        /// <summary>
        /// Reading taken from the sensor for that standard.
        /// </summary>
        public float Measured
        {
            get
            {
                return _measured;
            }
            set
            {
                _measured = value;
            }
        }

        #endregion // Properties
    }
}
