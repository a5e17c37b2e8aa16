/*
 * Builds a sensor's calibration history by asking the connected device for its log count and then
 * for each log entry in turn. Each entry's calibration name comes from the caller's calibration
 * list when one is given, otherwise from the sensor's configured calibrations. Input values and
 * results are joined into text for the CalibrationHistory records.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// The calibration log of a sensor, as the connected device keeps it.
    /// </summary>
    public static class CalibrationHistoryRepository
    {
        /// <summary>
        /// Every entry of the sensor's calibration log, newest first. The calibration of an entry
        /// is named by the given calibrations (by CalNumber), or else by the sensor's configured
        /// calibrations (1-based).
        /// </summary>
        public static IEnumerable<CalibrationHistory> GetAllCalibrationHistory(Component sensor, List<CalibrationViewModel> calibrations)
        {
            List<CalibrationHistory> history = new List<CalibrationHistory>();
            // Without a sensor or a device connection the result is an empty list.
            if (sensor == null || GlobalSettings.Instance.HepiCom == null)
                return history;

            TCalib[] configured = null;
            // The configured calibrations are looked up only when no calibration list is given.
            if (calibrations == null)
                GlobalSettings.Instance.ConfigParser.RetCalibrationsOfComponent(sensor.DeviceFamily, sensor.DeviceModel, sensor.ComponentNumber, ref configured);

            byte count = GlobalSettings.Instance.HepiCom.GetTotalCalibrationsCount(sensor);
            // The loop counts down from the device's log count to 1; a count of 0 yields no
            // entries.
            for (int logNumber = count; logNumber >= 1; logNumber--)
            {
                THEPIDevCalLogReportResponse report = GlobalSettings.Instance.HepiCom.GetCalibrationLogReport(sensor, (byte)logNumber);
                string calType = string.Empty;
                if (calibrations != null)
                {
                    // If no calibration has the entry's CalNum, the name stays empty, with no fall
                    // back to the configured calibrations.
                    CalibrationViewModel cal = calibrations.FirstOrDefault(c => c.CalNumber == report.CalNum);
                    if (cal != null)
                        calType = cal.Name;
                }
                else if (configured != null && report.CalNum >= 1 && report.CalNum <= configured.Length)
                {
                    // CalNum is 1-based here: CalNum 2 names configured[1]; a CalNum outside the
                    // array leaves the name empty.
                    calType = UIStrings.GetDeviceString(configured[report.CalNum - 1].nameStringIndex);
                }

                // An entry with no inputs gets an empty input string.
                history.Add(CalibrationHistory.CreateCalibrationHistory(sensor.Name, report.TimeStamp, sensor.SerialNumber,
                    report.IsCalibrationCheck ? EventTypeEnum.Check : EventTypeEnum.Calibration, calType,
                    JoinValues(report.Inputs == null ? null : report.Inputs.Select(v => v.floatVal)),
                    JoinValues(report.CalResults), report.DiagCode, report.UserID, report.UserComment));
            }
            return history;
        }

        private static string JoinValues(IEnumerable<float> values)
        {
            if (values == null)
                return string.Empty;
            // Values are joined with "; " in the current culture: 7 and 4.01 give "7; 4.01" in an
            // English culture.
            return string.Join("; ", values.Select(v => v.ToString(CultureInfo.CurrentCulture)));
        }
    }
}
