/*
 * Wraps one Parameter, which may be null when an ID lookup fails, and shows its identity, live
 * value, recorded data points and graph settings. Setting LiveValue picks the first Range that
 * holds the value, and LiveValueString formats with that range's precision. AddLiveData sets
 * LiveValue first, loads the two stability checks once, and judges each check against the earlier
 * points plus the new reading before it appends the DataPoint. AutoScale is read from its setting
 * once, on first access, and then kept in memory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using Utility = Garlavia.Sollerix.Zenrator.Client.Code.Utility;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    /// <summary>
    /// One parameter of a sensor or of a log file: its identity, its live value, its data points
    /// (with their stability) and how it is shown in the table and on the graph.
    /// </summary>
    public class ParameterViewModel : ViewModelBase
    {
        /// <summary>
        /// Keeps an ID for when Param is null; the ID property prefers Param.ID whenever Param
        /// exists.
        /// </summary>
        private readonly ushort _id;
        /// <summary>
        /// NaN means no value yet; LiveValueString then returns an empty string.
        /// </summary>
        private float _liveValue = float.NaN;
        private bool _liveValueValidated;
        private List<Range> _ranges;
        private Range _activeRange;
        /// <summary>
        /// Null until AutoScale is first read; the setting is read once and the result is cached.
        /// </summary>
        private bool? _autoScale;
        private double _maxYScale;
        private double _minYScale;
        private bool _displayOnGrid;
        private bool _displayOnGraph;
        private bool _showSymbol;
        private bool _isSelected;
        private System.Drawing.Color _lineColor;
        /// <summary>
        /// CreateAllDataPoints and ClearData replace this collection with a new one rather than
        /// emptying it, so a holder of the old instance keeps the old points.
        /// </summary>
        private ObservableCollection<DataPoint> _allDataPoints = new ObservableCollection<DataPoint>();
        private StabilityCheck _realtimeCheck;
        private StabilityCheck _depthProfileCheck;
        /// <summary>
        /// Set on the first stability-checked reading and never reset here, so a check that comes
        /// back null is not looked up again.
        /// </summary>
        private bool _checksLoaded;

        /// <summary>
        /// The parameter is looked up in the configuration; an unknown ID leaves Param null
        /// (IsValidParameter false), and ID 0 is the notes column.
        /// </summary>
        public ParameterViewModel(ushort parameterId)
            : this(Parameter.CreateParameter(parameterId))
        {
            // Runs after the chained constructor, so _id holds the requested ID even when
            // Parameter.CreateParameter found nothing.
            _id = parameterId;
        }

        public ParameterViewModel(Parameter p)
            : base(GlobalSettings.Instance.SensorsLogger)
        {
            Param = p;
            // With a null parameter, Ranges stay null, both Y scales stay 0 and DisplayName is not
            // set.
            if (p != null)
            {
                _id = p.ID;
                _ranges = p.Ranges;
                _maxYScale = p.MaxYScale;
                _minYScale = p.MinYScale;
                DisplayName = p.Name;
            }
        }

        public ParameterViewModel(Parameter p, Component sensor)
            : this(p)
        {
            ParentSensor = sensor;
        }

        #region Identity

        public Parameter Param { get; private set; }

        public ushort ID
        {
            get { return Param != null ? Param.ID : _id; }
        }

        public bool IsValidParameter
        {
            get { return Param != null; }
        }

        public bool IsExternalParameter { get; set; }

        public Component ParentSensor { get; set; }

        public string Name
        {
            get { return Param != null ? Param.Name : string.Empty; }
        }

        public string Units
        {
            get { return Param != null ? Param.Units : string.Empty; }
            set
            {
                // Changes the Units of the Parameter object itself, then refreshes both labels
                // that are built from it.
                if (Param != null)
                    Param.Units = value;
                OnPropertyChanged("Units");
                OnPropertyChanged("NameAndUnits");
                OnPropertyChanged("AbbrAndUnits");
            }
        }

        public string NameAndUnits
        {
            get { return WithUnits(Name); }
        }

        public string AbbrAndUnits
        {
            get { return WithUnits(Param != null ? Param.NameAbbreviation : string.Empty); }
        }

        public ushort Category
        {
            // Derived from ID, so it works even when Param is null.
            get { return Parameter.GetCategory(ID); }
        }

        public AccessConfiguration AccessLevel
        {
            // With no parameter, the level falls back to UserAccess.
            get { return Param != null ? Param.AccessLevel : AccessConfiguration.UserAccess; }
        }

        private string WithUnits(string name)
        {
            // For example, name "Depth" with units "m" gives "Depth (m)"; with empty units it
            // gives "Depth".
            if (string.IsNullOrEmpty(Units))
                return name;
            return string.Format("{0} ({1})", name, Units);
        }

        #endregion

        #region Live value

        public List<Range> Ranges
        {
            get { return _ranges; }
            set { _ranges = value; }
        }

        /// <summary>
        /// The range that the live value falls in; it gives the precision of LiveValueString.
        /// </summary>
        public Range ActiveRange
        {
            get { return _activeRange; }
        }

        public float LiveValue
        {
            get { return _liveValue; }
            set
            {
                _liveValue = value;
                // True for any number, false for NaN; UpdateValue relies on this to mark text that
                // would not parse.
                _liveValueValidated = !float.IsNaN(value);
                _activeRange = null;
                // The ranges are checked in list order with inclusive bounds, and the first match
                // wins. With [0,10] and [10,100], a value of 10 picks [0,10]. A value outside
                // every range leaves ActiveRange null.
                if (_ranges != null && !float.IsNaN(value))
                {
                    foreach (Range r in _ranges)
                    {
                        if (value >= r.Min && value <= r.Max)
                        {
                            _activeRange = r;
                            break;
                        }
                    }
                }
                OnPropertyChanged("LiveValue");
                OnPropertyChanged("LiveValueString");
            }
        }

        public string LiveValueString
        {
            get
            {
                if (float.IsNaN(_liveValue))
                    return string.Empty;
                if (_activeRange != null)
                    return Utility.FormatValueToShowDec(_liveValue, _activeRange.Precision);
                // With no matching range, the value is formatted with the plain float ToString.
                return _liveValue.ToString();
            }
        }

        /// <summary>
        /// Whether the last value set, or typed in (UpdateValue), was a number.
        /// </summary>
        public bool LiveValueValidated
        {
            get { return _liveValueValidated; }
        }

        public void UpdateValue(string text)
        {
            float value;
            // Parsing follows the current culture. Text that does not parse, such as "abc", stores
            // NaN and shows an empty string.
            _liveValueValidated = float.TryParse(text, out value);
            LiveValue = _liveValueValidated ? value : float.NaN;
            OnPropertyChanged("LiveValueValidated");
        }

        public void SaveExternalDependancy(float value)
        {
            // Passes this parameter's ID and the value to the HepiCom connection.
            GlobalSettings.Instance.HepiCom.SaveExternalDependancyValue(ID, value);
        }

        public void UpdateUI()
        {
            // Raises the notifications without changing any value. LatestDataPoint has a plain
            // private setter and raises nothing when CreateAllDataPoints or AddLiveData changes
            // it.
            OnPropertyChanged("LiveValue");
            OnPropertyChanged("LiveValueString");
            OnPropertyChanged("LiveValueValidated");
            OnPropertyChanged("LatestDataPoint");
        }

        #endregion

        #region Data

        public ObservableCollection<DataPoint> AllDataPoints
        {
            get { return _allDataPoints; }
        }

        /// <summary>
        /// The points of the shown range; a log file is shown whole.
        /// </summary>
        public IEnumerable<DataPoint> DataPointsInRange
        {
            // Returns the same collection as AllDataPoints.
            get { return _allDataPoints; }
        }

        public DataPoint LatestDataPoint { get; private set; }

        public void CreateAllDataPoints(List<TDataPoint> dataPoints)
        {
            _allDataPoints = new ObservableCollection<DataPoint>(dataPoints.Select(dp => DataPoint.CreateDataPoint(dp)));
            // Null when the list is empty.
            LatestDataPoint = _allDataPoints.LastOrDefault();
        }

        public void ClearData()
        {
            _allDataPoints = new ObservableCollection<DataPoint>();
            LatestDataPoint = null;
        }

        /// <summary>
        /// Adds a live reading. With the stability check on, a reading is stable once the last
        /// Samples readings lie within MaxDelta (a percentage of the reading when UsePercent) of
        /// each other; a parameter with no enabled check is always stable.
        /// </summary>
        public DataPoint AddLiveData(float value, DateTime time, bool useStabilityCheck, byte status)
        {
            // Runs first, so the point's text is formatted with the new reading's range.
            LiveValue = value;
            bool rtStable = true;
            bool dpStable = true;
            if (useStabilityCheck)
            {
                if (!_checksLoaded)
                {
                    _realtimeCheck = StabilityCheckRepository.GetStabilityCheck(ID, false);
                    _depthProfileCheck = StabilityCheckRepository.GetStabilityCheck(ID, true);
                    _checksLoaded = true;
                }
                // Both checks run before the new point is added. The window is the new value plus
                // the previous Samples−1 stored points.
                rtStable = IsStable(_realtimeCheck, value);
                dpStable = IsStable(_depthProfileCheck, value);
            }
            // When the stability check is off, both flags stay true.
            DataPoint dp = DataPoint.CreateDataPoint(time, value, LiveValueString, rtStable, dpStable, status, false, false);
            _allDataPoints.Add(dp);
            LatestDataPoint = dp;
            return dp;
        }

        private bool IsStable(StabilityCheck check, float value)
        {
            if (check == null || !check.Enabled)
                return true;
            // A Samples of 0 is treated as 1. The loop then reads no points, and the spread of the
            // single value is 0.
            int samples = Math.Max(check.Samples, 1);
            // The new reading is not in the list yet, so it is one of the samples.
            if (_allDataPoints.Count < samples - 1)
                return false;
            // The new value seeds min and max because it is one of the samples.
            double min = value, max = value;
            // For example, with Samples 3 and 5 stored points, i runs over indexes 3 and 4, the
            // last two.
            for (int i = _allDataPoints.Count - samples + 1; i < _allDataPoints.Count; i++)
            {
                // A stored point without a value counts as a gap and makes the window unstable.
                double v = _allDataPoints[i].Value ?? double.NaN;
                if (double.IsNaN(v))
                    return false;
                min = Math.Min(min, v);
                max = Math.Max(max, v);
            }
            // For example, with UsePercent and MaxDelta 5, a reading of 10.1 allows 0.505, so
            // points 10.0 and 10.2 (a spread of 0.2) are stable. With an absolute MaxDelta of 0.1,
            // the same points are not. A reading of 0 with UsePercent allows only identical
            // values.
            double allowed = check.UsePercent ? Math.Abs(value) * check.MaxDelta / 100.0 : check.MaxDelta;
            return (max - min) <= allowed;
        }

        #endregion

        #region Display

        public bool DisplayOnGrid
        {
            get { return _displayOnGrid; }
            set { _displayOnGrid = value; OnPropertyChanged("DisplayOnGrid"); }
        }

        public bool DisplayOnGraph
        {
            get { return _displayOnGraph; }
            set { _displayOnGraph = value; OnPropertyChanged("DisplayOnGraph"); }
        }

        /// <summary>
        /// Read back from the "AutoScale_&lt;ID&gt;" setting that the view options save; on by default.
        /// </summary>
        public bool AutoScale
        {
            get
            {
                if (_autoScale == null)
                {
                    string key = string.Format("{0}_{1}", "AutoScale", ID);
                    bool saved;
                    // The result is false only when the setting exists and parses as false. A
                    // missing or unreadable setting gives true.
                    _autoScale = !(SettingExists(key) && bool.TryParse(GetSettingFromDB(key), out saved) && !saved);
                }
                return _autoScale.Value;
            }
            // Sets the value in memory only; it does not write the setting.
            set { _autoScale = value; OnPropertyChanged("AutoScale"); OnPropertyChanged("ManualScale"); }
        }

        public bool ManualScale
        {
            get { return !AutoScale; }
            // The exact inverse of AutoScale, so it reads and writes through the same cached
            // value.
            set { AutoScale = !value; }
        }

        public double MaxYScale
        {
            get { return _maxYScale; }
            set { _maxYScale = value; OnPropertyChanged("MaxYScale"); }
        }

        public double MinYScale
        {
            get { return _minYScale; }
            set { _minYScale = value; OnPropertyChanged("MinYScale"); }
        }

        public System.Drawing.Color LineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; OnPropertyChanged("LineColor"); }
        }

        public bool ShowSymbol
        {
            get { return _showSymbol; }
            set { _showSymbol = value; OnPropertyChanged("ShowSymbol"); }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { _isSelected = value; OnPropertyChanged("IsSelected"); }
        }

        /// <summary>
        /// Sort key of ParameterViewModelColComparer.
        /// </summary>
        public int ColIndex { get; set; }

        /// <summary>
        /// Position in a data row (index 0 of a row is the time stamp).
        /// </summary>
        public byte IndexInParameterList { get; set; }

        /// <summary>
        /// Sort key of ParameterExportOrderComparer; as a byte it ranges from 0 to 255.
        /// </summary>
        public byte IndexInExportList { get; set; }

        public byte IndexInHistoricalGridParameterList { get; set; }

        public int AxisNumber { get; set; }

        #endregion
    }
}
