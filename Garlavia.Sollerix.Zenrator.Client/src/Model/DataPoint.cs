/*
 * Represents one reading: a timestamp, a float value with its display text, a status byte and two
 * stability flags. With IsTimeStamp set, it is instead a row that carries only a time. Three
 * factories build it from a parsed TDataPoint, from loose values, or from a bare time. The display
 * getters turn the stability flags into UI strings, show the timestamp text for time-only rows,
 * and convert the timestamp to an OLE Automation date on demand.
 */
using System;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.HLFFParser;

namespace Garlavia.Sollerix.Zenrator.Client.Model
{
    public class DataPoint
    {
        /// <summary>
        /// Cache for OLETimeStamp, where 0 means the value has not yet been computed.
        /// </summary>
        private double _oleDate;
        private bool _isNote;
        private bool _isTimeStamp;
        private string _displayValue = "";

        public static DataPoint CreateDataPoint(TDataPoint dp)
        {
            // The source has a single Stable flag, and it fills both the real-time and the
            // depth-profile stability flags.
            return new DataPoint()
                       {
                           TimeStamp = dp.TimeStamp, 
                           CompInfo = dp.CompInfo,
                           PacketType = dp.PacketType,
                           Value = dp.Value,
                           DisplayValue = dp.DisplayValue, 
                           IsRealTimeStable = dp.Stable,
                           IsDepthProfileStable = dp.Stable,
                           Status = dp.Status,
                           IsNote = dp.IsNote,
                           IsTimeStamp = dp.IsTimeStamp
                       };
        }
        public static DataPoint CreateDataPoint(DateTime timeStamp, float value, string displayValue, bool isRealTimeStable, 
            bool isDepthProfileStable, byte status, bool isNote, bool isTimeStamp)
        {
            // No component info is given here, so CompInfo is null and the packet type is fixed to
            // NormalData.
            return new DataPoint()
                       {
                           TimeStamp = timeStamp,
                           CompInfo = null,
                           PacketType = PacketTypeEnum.NormalData,
                           Value = value,
                           DisplayValue = displayValue,
                           IsRealTimeStable = isRealTimeStable,
                           IsDepthProfileStable = isDepthProfileStable,
                           Status = status,
                           IsNote = isNote,
                           IsTimeStamp = isTimeStamp
                       };
        }
        public static DataPoint CreateDataPoint(DateTime timeStamp)
        {
            // Builds a time-only marker: Value stays null, and DisplayValue returns the timestamp
            // text because IsTimeStamp is true.
            return new DataPoint()
                       {
                           TimeStamp = timeStamp,
                           IsTimeStamp = true
                       };
        }

        public DateTime? TimeStamp { get; set; }
        public ComponentInfo CompInfo { get; set; }
        public PacketTypeEnum PacketType { get; set; }
        public double OLETimeStamp
        {
            get
            {
                // Computed once and then cached, so later changes to TimeStamp are not reflected.
                // TimeStamp must have a value here, or Value throws InvalidOperationException.
                if (_oleDate == 0)
                    _oleDate = TimeStamp.Value.ToOADate();

                return _oleDate;
            }
        }
        public float? Value { get; set; }
        public bool IsNote
        {
            get { return _isNote; }
            set { _isNote = value; }
        }
        public bool IsTimeStamp
        {
            get { return _isTimeStamp; }
            set { _isTimeStamp = value; }
        }
        public byte Status { get; set; }
        public bool IsRealTimeStable { get; set; }
        public bool IsDepthProfileStable { get; set; }
        public string StabilityTT
        {
            get
            {
                return (IsRealTimeStable) ? UIStrings.Calibration_Stable : UIStrings.Monitoring_Unstable;
            }
        }
        public string StabilityDepthProfileTT
        {
            get
            {
                return (IsDepthProfileStable) ? UIStrings.Calibration_Stable : UIStrings.Monitoring_Unstable;
            }
        }
        public string DisplayValue
        {
            get
            {
                // Time-only rows show the timestamp text and ignore any stored display value. A
                // null TimeStamp gives an empty string.
                if (IsTimeStamp)
                    return TimeStamp.ToString();

                return _displayValue;
            }
            set
            {
                _displayValue = value;
            }
        }
    }
}
