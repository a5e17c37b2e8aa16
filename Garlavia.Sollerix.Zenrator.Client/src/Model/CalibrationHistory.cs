/*
 * Holds one calibration or service event for a component: when it happened, which serial number it
 * applies to, the event type, the standards, the results, the user and the notes. Instances come
 * only from the two static factories or from subclasses, because the constructor is protected.
 */
using Garlavia.Sollerix.Zenrator.Common;
using System;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class CalibrationHistory
    {
        #region Public Static Factory Methods
        /// <summary>
        /// Returns an instance with every string null, the date at DateTime.MinValue and the
        /// numeric fields at zero.
        /// </summary>
        public static CalibrationHistory CreateNewCalibrationHistory()
        {
            return new CalibrationHistory();
        }

        /// <summary>Create a CalibrationHistory</summary>
        public static CalibrationHistory CreateCalibrationHistory(string componentName, DateTime calDate, string serialNumber, EventTypeEnum eventType, string calType, string standards, string results, byte diagCode, string userID, string notes)
        {
            // Fills every field passed in, but leaves ResultValue, StandardValue, Units and
            // UserComment at their defaults for the caller to set.
            CalibrationHistory ch = new CalibrationHistory();
            ch.ComponentName = componentName;
            ch.CalibrationDate = calDate;
            ch.SerialNumber = serialNumber;
            ch.EventType = eventType;
            ch.CalibrationType = calType;
            ch.DiagnosticCode = diagCode;
            ch.Standards = standards;
            ch.Results = results;
            ch.UserID = userID;
            ch.Notes = notes;
            return ch;
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Protected, so outside code cannot call new directly and must use a factory or derive a
        /// subclass.
        /// </summary>
        protected CalibrationHistory()
        {
        }

        #endregion

        #region Public Properties

        public string ComponentName { get; set; }
        public DateTime CalibrationDate { get; set; }
        public string SerialNumber { get; set; }
        public EventTypeEnum EventType { get; set; }
        public string CalibrationType{ get; set; }
        public string Standards{ get; set; }
        public string Results{ get; set; }
        public string UserID{ get; set; }
        public string Notes{ get; set; }
        public byte DiagnosticCode { get; set; }
        /// <summary>
        /// ResultValue, StandardValue, Units and UserComment are not covered by either factory's
        /// parameters.
        /// </summary>
        public float ResultValue { get; set; }
        public float StandardValue { get; set; }
        public string Units { get; set; }
        public string UserComment { get; set; }

        #endregion

    }
}
