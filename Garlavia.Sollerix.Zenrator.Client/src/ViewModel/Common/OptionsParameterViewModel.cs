/*
 * Edits a copy of a ParameterViewModel's display options for an options dialog. The constructor
 * copies the values in, the user edits this copy, and updateParameterViewModelProperties writes
 * them back. The scale setters keep the minimum below the maximum by ignoring values that break
 * this. They still raise notifications so bound controls reread the value that was kept.
 */
using System.Drawing;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public class OptionsParameterViewModel : ViewModelBase
    {

        /// <summary>
        /// A System.Drawing.Color, which LineColorHex turns into text through its Name.
        /// </summary>
        private Color _lineColor;
        private double _minYScale;
        private double _maxYScale;
        private bool _autoScale;
        private bool _manualScale;
        private bool _displayOnGraph;
        
        /// <summary>
        /// Starts true, though the constructor overwrites it from the source parameter.
        /// </summary>
        private bool _displayOnGrid = true;

        public OptionsParameterViewModel(ParameterViewModel pvm) : base(GlobalSettings.Instance.SensorsLogger)
        {
            this.Name           = pvm.Name; 
            this.NameAndUnits   = pvm.NameAndUnits;
            this.Units          = pvm.Units;
            this.DisplayOnGraph = pvm.DisplayOnGraph;
            this.DisplayOnGrid  = pvm.DisplayOnGrid;
            this.IndexInParameterList = pvm.IndexInParameterList;

            // The scale is copied past the setters, which refuse a max not above the current min
            // (from 0/0, a scale wholly below zero would be lost).
            this.LineColor      = pvm.LineColor;
            this.AutoScale      = pvm.AutoScale;
            this.ManualScale    = pvm.ManualScale;
            // Written to the fields directly, so max and min can be copied in either order without
            // the ordering check.
            this._maxYScale     = pvm.MaxYScale;
            this._minYScale     = pvm.MinYScale;
        }

        public string Name
        { get; set; }

        public string NameAndUnits
        { get; set; }

        public byte IndexInParameterList
        { get; set; }

        public Color LineColor
        {
            get
            {
                return _lineColor;
            }
            set
            {
                if (_lineColor != value)
                {
                    _lineColor = value;
                    OnPropertyChanged("LineColorHex");
                }
            }
        }

        public string LineColorHex
        {
            get
            {
                // For a color built from ARGB components, Name is its hex digits, such as
                // ff336699, giving "#ff336699".
                return "#" + LineColor.Name;
            }
        }

        public double MinYScale
        {
            get
            {
                return _minYScale;
            }
            set
            {
                // A rejected value still raises the notification, so a bound box reverts to the
                // kept minimum; with max 10, setting 12 leaves the minimum unchanged.
                if (value != _minYScale)
                {
                    if (value < this._maxYScale)
                        _minYScale = value;
         
                    base.OnPropertyChanged("MinYScale");
                    OnPropertyChanged("YAxisScaleString");
                }
            }
        }

        public double MaxYScale
        {
            get
            {
                return _maxYScale;
            }
            set
            {
                if (value != _maxYScale)
                {
                    // With the minimum at 0, setting -5 is ignored but still notified.
                    if (value > _minYScale)
                        _maxYScale = value;
                    
                    base.OnPropertyChanged("MaxYScale");
                    OnPropertyChanged("YAxisScaleString");
                }
            }
        }

        public bool AutoScale
        {
            get
            {
                return _autoScale;
            }
            set
            {
                // Unlike ManualScale, this also refreshes YAxisScaleString, since that text
                // switches between the auto label and the range.
                if (_autoScale != value)
                {
                    _autoScale = value;
                    OnPropertyChanged("EnableManualControls");
                    OnPropertyChanged("MaxYScale");
                    OnPropertyChanged("MinYScale");
                    OnPropertyChanged("YAxisScaleString");
                }
            }
        }

        public bool ManualScale
        {
            get
            {
                return _manualScale;
            }
            set
            {
                if (_manualScale != value)
                {
                    _manualScale = value;
                    OnPropertyChanged("EnableManualControls");
                    OnPropertyChanged("MaxYScale");
                    OnPropertyChanged("MinYScale");
                }
            }
        }

        /// <summary>
        /// Depends only on ManualScale; AutoScale also notifies it, but that does not change its
        /// value.
        /// </summary>
        public bool EnableManualControls
        {
            get
            {
                return ManualScale;
            }
        }


        public string YAxisScaleString
        {
            get
            {
                // With auto scale off, min 0 and max 100 read "0 - 100", formatted with the
                // current culture.
                if (AutoScale)
                    return UIStrings.ViewOptionsPopup_Auto;
                else
                    return MinYScale.ToString() + " - " + MaxYScale.ToString();
            }
        }

        public string Units
        {
            get;
            set;
        }

        public bool DisplayOnGrid
        {
            get
            {
                return _displayOnGrid;
            }
            set
            {
                _displayOnGrid = value;
                OnPropertyChanged("DisplayOnGrid");
            }
        }

        public bool DisplayOnGraph
        {
            get
            {
                return _displayOnGraph;
            }
            set
            {
                _displayOnGraph = value;
                OnPropertyChanged("DisplayOnGraph");
            }
        }

        /// <summary>
        /// Nothing reaches the source parameter until this is called, so cancelling the dialog just
        /// drops this copy.
        /// </summary>
        public void updateParameterViewModelProperties(ParameterViewModel pvm)
        {
            pvm.DisplayOnGraph  = DisplayOnGraph;
            pvm.DisplayOnGrid   = DisplayOnGrid;
            pvm.LineColor       = LineColor;
            pvm.AutoScale       = AutoScale;
            pvm.ManualScale     = ManualScale;
            pvm.MaxYScale       = MaxYScale;
            pvm.MinYScale       = MinYScale;
        }

    }
}
