/*
 * Wraps a Location model for a dialog that creates or edits it, exposing its name, detail and
 * coordinates for binding and splitting each coordinate into degrees, minutes, seconds and a
 * hemisphere index. Reads and writes go to the original location until InitLocationEdit makes a
 * clone; from then on they go to the clone, and Save copies the clone's values back only when the
 * repository reports that the edit succeeded. The degree, minute and second parts are cached in
 * nullable fields, filled from the current coordinate on first read and recombined into decimal
 * degrees by Save. Whether the shared repository already contains the location decides between add
 * and edit, and also picks the dialog title.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    /// <summary>
    /// Validation for bound fields is forwarded to whichever Location is active, the edit clone or
    /// the original.
    /// </summary>
    public class LocationViewModel : DialogViewModelBase, IDataErrorInfo
    {
        /// <summary>
        /// The logger comes from the global settings; a null location is rejected at once.
        /// </summary>
        public LocationViewModel(Location location)
            : base(GlobalSettings.Instance.ClientLogger)
        {
            if (location == null)
            {
                throw new ArgumentNullException("location");
            }
            _location = location;
        }


        public long ID
        {
            get { return _location.ID; }
        }

        /// <summary>
        /// Each editable property reads the clone while an edit is in progress and the original
        /// otherwise. The setter follows the same split: writes to the clone raise no change
        /// notification, while writes to the original do, and a value equal to the current one is
        /// ignored in both cases.
        /// </summary>
        public string LocationName
        {
            get
            {                
                if (_locationEdit != null)
                {
                    return _locationEdit.LocationName;
                }

                return _location.LocationName;
            }
            set
            {                
                if (_locationEdit != null)
                {
                    if (value == _locationEdit.LocationName)
                    {
                        return;
                    }

                    _locationEdit.LocationName = value;                   
                    return;
                }

                if (value == _location.LocationName)
                {
                    return;
                }

                _location.LocationName = value;
                OnPropertyChanged("LocationName");
            }
        }

        public string Detail
        {
            get
            {
                if (_locationEdit != null)
                {
                    return _locationEdit.Detail;
                }

                return _location.Detail;
            }
            set
            {
                if (_locationEdit != null)
                {
                    if (value == _locationEdit.Detail)
                    {
                        return;
                    }

                    _locationEdit.Detail = value;
                    return;
                }

                if (value == _location.Detail)
                {
                    return;
                }

                _location.Detail = value;
                OnPropertyChanged("Detail");
            }
        }

        public double? Latitude
        {
            get
            {
                if (_locationEdit != null)
                {
                    return _locationEdit.Latitude;
                }

                return _location.Latitude;              
            }
            set
            {
                if (_locationEdit != null)
                {
                    if (value == _locationEdit.Latitude)
                    {
                        return;
                    }

                    _locationEdit.Latitude = value;
                    return;
                }

                if (value == _location.Latitude)
                {
                    return;
                }

                // Both coordinate setters also notify GPSText, because that text is built from the
                // latitude and longitude.
                _location.Latitude = value;
                OnPropertyChanged("Latitude");
                OnPropertyChanged("GPSText");
            }
        }

        public double? Longitude
        {
            get
            {
                if (_locationEdit != null)
                {
                    return _locationEdit.Longitude;
                }

                return _location.Longitude;
            }
            set
            {
                if (_locationEdit != null)
                {
                    if (value == _locationEdit.Longitude)
                    {
                        return;
                    }

                    _locationEdit.Longitude = value;
                    return;
                }

                if (value == _location.Longitude)
                {
                    return;
                }

                _location.Longitude = value;
                OnPropertyChanged("Longitude");
                OnPropertyChanged("GPSText");
            }
        }
    
        /// <summary>
        /// A null cache means the value is recomputed from the current Latitude on the next read.
        /// For example, -33.8688 gives |(int)-33.8688| = 33. When Latitude is null the getter
        /// returns 0 without caching, so a later coordinate is still picked up. The setter only
        /// stores what the user entered; the coordinate changes when Save recombines the parts.
        /// </summary>
        public int LatDegs
        {
            get
            {
                if (!_latDegs.HasValue)
                {
                    if (!Latitude.HasValue)
                    {
                        return 0;
                    }

                    _latDegs = Math.Abs((int)Latitude.Value);
                }

                return _latDegs.Value;
            }
            set
            {
                _latDegs = value;
            }
        }

        public int LatMins
        {
            get
            {
                if (!_latMins.HasValue)
                {
                    if (!Latitude.HasValue)
                    {
                        return 0;
                    }

                    // For -33.8688, GetMins gives 52 and GetSecs gives 7.68, as traced at those
                    // helpers.
                    _latMins = GetMins((double)Latitude.Value);
                }

                return _latMins.Value;
            }
            set
            {
                _latMins = value;
            }
        }

        public double LatSecs
        {
            get
            {
                if (!_latSecs.HasValue)
                {
                    if (!Latitude.HasValue)
                    {
                        return 0;
                    }

                    _latSecs = GetSecs((double)Latitude.Value);
                }
                return _latSecs.Value;
            }
            set
            {
                _latSecs = value;
            }
        }

        public int LongDegs
        {
            get
            {
                if (!_longDegs.HasValue)
                {
                    if (!Longitude.HasValue)
                    {
                        return 0;
                    }

                    _longDegs = Math.Abs((int)Longitude.Value);
                }

                return _longDegs.Value;
            }
            set
            {
                _longDegs = value;
            }
        }

        public int LongMins
        {
            get
            {
                if (!_longMins.HasValue)
                {
                    if (!Longitude.HasValue)
                    {
                        return 0;
                    }

                    _longMins = GetMins((double)Longitude.Value);
                }

                return _longMins.Value;
            }
            set
            {
                _longMins = value;
            }
        }

        public double LongSecs
        {
            get
            {
                if (!_longSecs.HasValue)
                {
                    if (!Longitude.HasValue)
                    {
                        return 0;
                    }

                    _longSecs = GetSecs((double)Longitude.Value);
                }
                return _longSecs.Value;
            }
            set
            {
                _longSecs = value;
            }
        }

        /// <summary>
        /// Index 0 means north, for a strictly positive latitude, and 1 means south, so a latitude
        /// of exactly 0 maps to 1. LongEWIdx below applies the same rule to east and west.
        /// </summary>
        public int LatNSIdx
        {
            get
            {
                if (!_latNSIdx.HasValue)
                {
                    if (!Latitude.HasValue)
                    {
                        return 0;
                    }

                    if (Latitude.Value > 0 && Latitude.HasValue)
                    {
                        _latNSIdx = 0;
                    }
                    else
                    {
                        _latNSIdx = 1;
                    }
                }

                return _latNSIdx.Value;
            }
            set
            {
                _latNSIdx = value;
            }
        }

        public int LongEWIdx
        {
            get
            {
                if (!_longEWIdx.HasValue)
                {
                    if (!Longitude.HasValue)
                    {
                        return 0;
                    }

                    if (Longitude.Value > 0 && Longitude.HasValue)
                    {
                        _longEWIdx = 0;
                    }
                    else
                    {
                        _longEWIdx = 1;
                    }
                }

                return _longEWIdx.Value;
            }
            set
            {
                _longEWIdx = value;
            }
        }

        /// <summary>
        /// Returns the two DMS lines separated by a newline, or an empty string when either
        /// coordinate is null or both format to "0.000". For example, 0.0004 and 0.0001 both round
        /// to "0.000" and give an empty string. A location saved with no coordinates is stored as 0
        /// and 0, so it also shows nothing here.
        /// </summary>
        public string GPSText
        {
            get
            {
                if (_location.Latitude != null && _location.Longitude != null)
                {
                    if (string.Format("{0:0.000}", _location.Latitude) == "0.000" &&
                        string.Format("{0:0.000}", _location.Longitude) == "0.000")
                    {
                        return "";
                    }

                    return LatDMSText + "\n" + LongDMSText;
                }

                return "";
            }
        }

        /// <summary>
        /// Reads the original location directly, even during an edit. For example, -12.3456 gives
        /// "S 12.346", and 0 falls through to "S 0.000".
        /// </summary>
        public string LatDecimalText
        {
            get
            {
                if (!_location.Latitude.HasValue)
                {
                    return "";
                }

                if (_location.Latitude > 0 && _location.Latitude.HasValue)
                {
                    return "N " + string.Format("{0:0.000}", _location.Latitude);
                }

                return "S " + string.Format("{0:0.000}", _location.Latitude * -1);
            }
        }

        /// <summary>
        /// The null check reads the original location, while the hemisphere and parts come from the
        /// cached DMS properties, which follow the edit clone during an edit. For -33.8688 the
        /// result is S 33° 52' 7.68".
        /// </summary>
        public string LatDMSText
        {
            get
            {
                if (!_location.Latitude.HasValue)
                {
                    return "";
                }

                var strResult = string.Empty;
                if (LatNSIdx == 0)
                {
                    strResult = "N";
                }
                else
                {
                    strResult = "S";
                }

                return $"{strResult} {LatDegs}° {LatMins}\' {LatSecs}\"";
            }
        }

        public string LongDecimalText
        {
            get
            {
                if (!_location.Longitude.HasValue)
                {
                    return "";
                }

                if (_location.Longitude > 0 && _location.Longitude.HasValue)
                {
                    return "E " + string.Format("{0:0.000}", _location.Longitude);
                }

                return "W " + string.Format("{0:0.000}", _location.Longitude * -1);              
            }
        }

        public string LongDMSText
        {
            get
            {
                if (!_location.Longitude.HasValue)
                {
                    return "";
                }

                var strResult = string.Empty;
                if (LongEWIdx == 0)
                {
                    strResult = "E";
                }
                else
                {
                    strResult = "W";
                }

                return $"{strResult} {LongDegs}° {LongMins}\' {LongSecs}\"";               
            }
        }

        /// <summary>
        /// The dialog uses a fixed size of 400 by 250.
        /// </summary>
        public int WindowWidth
        {
            get { return 400; }
        }

        public int WindowHeight
        {
            get { return 250; }
        }

        /// <summary>
        /// The title changes once Save adds a new location to the repository; Save raises
        /// DisplayName for this reason.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (GlobalSettings.Instance.LocationRepo.ContainsLocation(_location))
                {
                    return UIStrings.LocationID_EditLocationID;
                }

                return UIStrings.LocationID_NewLocationID;
            }
        }

        /// <summary>
        /// Gets/sets whether the item is selected in the UI.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (value == _isSelected)
                {
                    return;
                }

                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// The command is created once on first access. It runs Save and is enabled through
        /// CanSave; the IDataErrorInfo indexer calls InvalidateRequerySuggested so that WPF
        /// re-checks it.
        /// </summary>
        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    _saveCommand = new RelayCommand(param => this.Save(), param => this.CanSave);
                }

                return _saveCommand;
            }
        }

        /// <summary>
        /// The dialog's OK is allowed only when the edit clone validates, or the original location
        /// when no edit is in progress.
        /// </summary>
        protected override bool OnOk
        {
            get
            {
                return this.CanSave;
            }
        }

        /// <summary>
        /// Call this before editing an existing location. Clearing every DMS cache makes the
        /// getters rebuild the parts from the clone's coordinates rather than from values cached
        /// earlier.
        /// </summary>
        public void InitLocationEdit()
        {
            _locationEdit = (Location)_location.Clone();

            _latNSIdx = null;
            _latDegs = null;
            _latMins = null;
            _latSecs = null;
            _longEWIdx = null;
            _longDegs = null;
            _longMins = null;
            _longSecs = null;
        }

        /// <summary>
        /// Coordinates are rebuilt from the DMS parts first. The setters route them to the clone if
        /// one exists, so the validity checks below see them.
        /// </summary>
        public void Save()
        {
            Latitude = ConvertToDouble(LatNSIdx, LatDegs, LatMins, LatSecs);
            // With null coordinates every part reads as 0 and each index as 0, so the stored value
            // becomes 0.0.
            Longitude = ConvertToDouble(LongEWIdx, LongDegs, LongMins, LongSecs);

            if (IsNewLocation)
            {
                //Save new location

                if (!_location.IsValid)
                {
                    throw new InvalidOperationException("Unable to save");
                }

                // A new location is validated and added directly.
                GlobalSettings.Instance.LocationRepo.AddLocation(_location);
            }
            else
            {
                //Save existing location

                if (_locationEdit == null || !_locationEdit.IsValid)
                {
                    // An existing location can be saved only through a valid edit clone.
                    throw new InvalidOperationException("Unable to save");
                }

                var success = GlobalSettings.Instance.LocationRepo.EditLocation(_locationEdit);

                //Only update the location if the edit occurred
                if (_locationEdit != null)
                {
                    // The clone's four fields are copied back only when the repository accepted
                    // the edit. The clone is dropped either way, so the properties read the
                    // original again.
                    if (success)
                    {
                        _location.LocationName = _locationEdit.LocationName;
                        _location.Detail = _locationEdit.Detail;
                        _location.Latitude = _locationEdit.Latitude;
                        _location.Longitude = _locationEdit.Longitude;
                    }
                }

                _locationEdit = null;
            }

            OnPropertyChanged("DisplayName");
        }

        /// <summary>
        /// Discards the clone without writing anything back to the original.
        /// </summary>
        public void ClearLocationEdit()
        {
            _locationEdit = null;
        }

        /// <summary>
        /// Gives whole minutes from the fractional part. For -33.8688: 33.8688 × 60 = 2032.128, mod
        /// 60 = 52.128, floored to 52.
        /// </summary>
        private int GetMins(double p)
        {
            var tempMins = (int)Math.Floor((Math.Abs(p) * 60) % 60);
            return tempMins;
        }

        /// <summary>
        /// Gives seconds as the remainder after whole degrees and whole minutes, rounded to four
        /// places. For -33.8688: (33.8688 − 33) × 60 = 52.128, minus 52 = 0.128, × 60 = 7.68.
        /// </summary>
        private double GetSecs(double p)
        {
            var tempSecs = (((Math.Abs(p) - GetDegrees(p)) * 60) - GetMins(p)) * 60;
            return Math.Round(tempSecs, 4);
        }

        /// <summary>
        /// Takes whole degrees from the text before the '.' in the invariant-culture string of the
        /// absolute value. For example, "33.8688" gives 33.
        /// </summary>
        private int GetDegrees(double decDegrees)
        {
            string[] elements = Math.Abs(decDegrees).ToString(CultureInfo.InvariantCulture).Split('.');

            int degreesInt = 9999;
            if (elements.Length > 0)
            {
                degreesInt = Convert.ToInt32(elements[0]);
            }

            return Math.Abs(degreesInt);
        }

        /// <summary>
        /// Index 0 keeps the sum positive, and any other index negates it. For example, (1, 33, 52,
        /// 7.68) gives 33 + 0.86667 + 0.00213 = 33.8688, and then -33.8688.
        /// </summary>
        private double? ConvertToDouble(int idx, int degs, int mins, double secs)
        {
            double? returnResult = null;

            returnResult = degs + (mins / 60.0) + (secs / 3600);
            if (idx == 0)
            {
                return returnResult;
            }
            else if (returnResult != null)
            {
                return returnResult.Value * -1;
            }

            return null;
        }

        private bool IsNewLocation { get { return !GlobalSettings.Instance.LocationRepo.ContainsLocation(_location); } }
        /// <summary>
        /// Checks the clone while an edit is in progress and the original otherwise. OnOk and
        /// SaveCommand both depend on this.
        /// </summary>
        private bool CanSave { get { return (_locationEdit ?? _location).IsValid; } }

        string IDataErrorInfo.Error
        {
            get { return ((IDataErrorInfo)(_locationEdit ?? _location)).Error; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // Validation is delegated to the edit clone while an edit is in progress, and to
                // the original location otherwise.
                var error = ((IDataErrorInfo)(_locationEdit ?? _location))[propertyName];

                // Dirty the commands registered with CommandManager such as 
                // our Save command, so that they are queried to see if they
                // can execute now.
                CommandManager.InvalidateRequerySuggested();

                return error;
            }
        }

        #region Fields
        /// <summary>
        /// _location is the model this view model wraps, and _locationEdit is the clone that exists
        /// only between InitLocationEdit and Save or ClearLocationEdit.
        /// </summary>
        private Location _location;
        private Location _locationEdit;
        private bool _isSelected;
        private RelayCommand _saveCommand;

        /// <summary>
        /// The DMS caches are null until first read or set. They hold user entries apart from the
        /// coordinates until Save combines them.
        /// </summary>
        private int? _latDegs = null;
        private int? _latMins = null;
        private double? _latSecs = null;

        private int? _longDegs = null;
        private int? _longMins = null;
        private double? _longSecs = null;

        private int? _latNSIdx = null;
        private int? _longEWIdx = null;
        #endregion // Fields
    }
}
