/*
 * Exposes one calibration history record as read-only display properties. When no record is given,
 * a new one is created, so every getter has a backing object. Most properties pass fields straight
 * through, while the event type and diagnostic code are turned into localized text.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
    using Garlavia.Sollerix.Zenrator.Client.Model;
    using Garlavia.Sollerix.Zenrator.Client.Settings;
    using System;

    public class CalibrationHistoryViewModel : ViewModelBase
    {
        #region VARIABLES
        private CalibrationHistory _calibrationHistory;
        #endregion

        #region CONSTRUCTORS
        public CalibrationHistoryViewModel(CalibrationHistory calHistory)
            : base(GlobalSettings.Instance.CalibrationLogger)
        {
            // A null argument gets a new record from CreateNewCalibrationHistory instead of
            // leaving the field empty.
            if (calHistory == null)
            {
                _calibrationHistory = CalibrationHistory.CreateNewCalibrationHistory();
            }
            else
            {
                _calibrationHistory = calHistory;
            }
        }
        #endregion

        public string SensorName
        {
            get
            {
                return _calibrationHistory.ComponentName;
            }
        }

        public DateTime CalibrationDate
        {
            get
            {
                return _calibrationHistory.CalibrationDate;
            }
        }

        public string CalibrationDateLocalString
        {
            get
            {
                // Formatted with the user's current culture, so the date and time pattern follow
                // regional settings.
                return _calibrationHistory.CalibrationDate.ToString(System.Globalization.CultureInfo.CurrentCulture);
            }
        }

        public string SerialNumber
        {
            get
            {
                return _calibrationHistory.SerialNumber;
            }
        }

        public string EventTypeS
        {
            get
            {
                // Any event type other than Check, including values outside the enum, shows as a
                // calibration.
                switch (_calibrationHistory.EventType)
                {
                    case EventTypeEnum.Calibration:
                        return UIStrings.Calibration_Calibration;
                    case EventTypeEnum.Check:
                        return UIStrings.Calibration_Check;
                    default:
                        return UIStrings.Calibration_Calibration;
                }
            }
        }

        public string CalibrationTypeS
        {
            get
            {
                return _calibrationHistory.CalibrationType;
            }
        }

        public string Standards
        {
            get
            {
                return _calibrationHistory.Standards;
            }
        }

        public string Results
        {
            get
            {
                return _calibrationHistory.Results;
            }
        }

        public string UserID
        {
            get
            {
                return _calibrationHistory.UserID;
            }
        }

        public string Notes
        {
            get
            {
                return _calibrationHistory.Notes;
            }
        }

        /// <summary>
        /// Localized description followed by the raw code in parentheses; for example, code 3 gives
        /// the text for 3 followed by " (3)".
        /// </summary>
        public string DiagnosticResults
        {
            get
            {
                byte diagCode = _calibrationHistory.DiagnosticCode;
                return UIStrings.GetDiagCodeString(diagCode) + " (" + diagCode + ")";
            }
        }

        /// <summary>
        /// Plain auto-property that raises no change notification.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
