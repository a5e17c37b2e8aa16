/*
 * Drives the live display of a depth profile. It takes units, direction, increment and capture
 * mode from the settings object, finds which captured column holds depth, and on each data change
 * decides whether the depth has moved far enough to add an automatic row through the shared
 * data-capture model. It also manages the table/graph split, remembering the split widths while
 * one side is hidden, and writes the view options popup back onto the parameters. The last
 * captured depth is shared state between HandleDataChange and the data-cleared handler.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Live readings of a depth profile (DepthProfileMonitoringView). In automatic mode a row is
    /// captured each time the depth reading has moved one depth increment from the last capture.
    /// </summary>
    public class DepthProfileMonitoringViewModel : MonitoringViewModel
    {
        /// <summary>
        /// Depth of the last row actually captured. Null means nothing has been captured since the
        /// start or the last clear, which makes the next qualifying reading capture at once.
        /// </summary>
        private float? _lastCapturedDepth;
        private RelayCommand _gridViewCmd;
        private RelayCommand _graphViewCmd;
        private RelayCommand _gridGraphViewCmd;
        private RelayCommand _viewOptionsCmd;

        public DepthProfileMonitoringViewModel(DepthProfileSettingsViewModel settings)
            : base(GlobalSettings.Instance.MonitoringLogger, settings)
        {
            DisplayName = UIStrings.Monitoring_DepthProfile;
            DepthProfileSettings = settings;
            IsAutoScaleDepth = settings.IsAutoDepth;
            // ManualDepth is nullable in the settings; when none was entered, the manual depth
            // starts at 0.
            ManualDepth = settings.ManualDepth ?? 0;
            DisplayView = LogFileDisplayViewModel.DisplayViewEnum.SplitView;

            // Both columns start at equal star widths, and these are also the widths restored the
            // first time the split view returns.
            GridColWidth = new GridLength(1, GridUnitType.Star);
            GraphColWidth = new GridLength(1, GridUnitType.Star);
            PrevGridColWidth = GridColWidth;
            PrevGraphColWidth = GraphColWidth;
            GridMinColWidth = 40;
            GraphMinColWidth = 180;

            // After the captured rows are cleared, the profile starts afresh, so the next depth
            // reading is captured whatever its value.
            DataCleared += (s, e) => _lastCapturedDepth = null;
            // This must run after DepthProfileSettings is set, because the depth id depends on its
            // units.
            ResetDepthSensor();
        }

        public DepthProfileSettingsViewModel DepthProfileSettings { get; private set; }

        /// <summary>
        /// The depth parameter in the profile's units (null when the sonde has no depth sensor).
        /// </summary>
        public ParameterViewModel DepthSensorParameter { get; private set; }

        /// <summary>
        /// Position of the depth parameter among the captured columns (-1 when there is none).
        /// </summary>
        public int DepthSensorCapturedIdx { get; private set; }

        public GridLength GridColWidth { get; set; }

        public GridLength GraphColWidth { get; set; }

        public GridLength PrevGridColWidth { get; set; }

        public GridLength PrevGraphColWidth { get; set; }

        public double GridMinColWidth { get; set; }

        public double GraphMinColWidth { get; set; }

        public ICommand GridViewCmd
        {
            get { return _gridViewCmd ?? (_gridViewCmd = new RelayCommand(param => SetLayout(LogFileDisplayViewModel.DisplayViewEnum.TableOnly))); }
        }

        public ICommand GraphViewCmd
        {
            get { return _graphViewCmd ?? (_graphViewCmd = new RelayCommand(param => SetLayout(LogFileDisplayViewModel.DisplayViewEnum.GraphOnly))); }
        }

        public ICommand GridGraphViewCmd
        {
            get { return _gridGraphViewCmd ?? (_gridGraphViewCmd = new RelayCommand(param => SetLayout(LogFileDisplayViewModel.DisplayViewEnum.SplitView))); }
        }

        public ICommand ViewOptionsCmd
        {
            get { return _viewOptionsCmd ?? (_viewOptionsCmd = new RelayCommand(param => ShowViewOptions())); }
        }

        /// <summary>
        /// Sets the column widths the view applies for the chosen layout (table, graph or both).
        /// </summary>
        private void SetLayout(LogFileDisplayViewModel.DisplayViewEnum layout)
        {
            // Widths are saved only when leaving the split view, so returning to it restores the
            // split the user last set. For example, a 2*:1* split switched to graph only and then
            // back to split is 2*:1* again.
            if (DisplayView == LogFileDisplayViewModel.DisplayViewEnum.SplitView && layout != DisplayView)
            {
                PrevGridColWidth = GridColWidth;
                PrevGraphColWidth = GraphColWidth;
            }
            DisplayView = layout;
            bool grid = layout != LogFileDisplayViewModel.DisplayViewEnum.GraphOnly;
            bool graph = layout != LogFileDisplayViewModel.DisplayViewEnum.TableOnly;
            // A hidden side gets zero width, a side shown alone takes all the space as 1*, and in
            // the split view each side gets its saved width.
            GridColWidth = !grid ? new GridLength(0) : graph ? PrevGridColWidth : new GridLength(1, GridUnitType.Star);
            GraphColWidth = !graph ? new GridLength(0) : grid ? PrevGraphColWidth : new GridLength(1, GridUnitType.Star);
            // Minimum widths drop to 0 for a hidden side so that it can collapse fully.
            GridMinColWidth = grid ? 40 : 0;
            GraphMinColWidth = graph ? 180 : 0;
            OnPropertyChanged("SplitView");
            OnPropertyChanged("TableView");
            OnPropertyChanged("GraphView");
        }

        /// <summary>
        /// The view options popup: layout, lines, text, and which parameters the table and the
        /// graph show; after OK the lists are rebuilt and ViewOptionsChanged is raised.
        /// </summary>
        private void ShowViewOptions()
        {
            RealtimeViewOptionsViewModel options = new RealtimeViewOptionsViewModel();
            // The popup edits wrappers rather than the parameters, so cancelling leaves the
            // parameters untouched.
            options.AllParameters = new ObservableCollection<OptionsParameterViewModel>(AllParameters.Select(p => new OptionsParameterViewModel(p)));
            options.SplitView = SplitView;
            options.GraphView = GraphView;
            options.GridView = TableView;
            options.UpdateInterval = MonitoringInterval;
            options.ShowGrid = ShowGrid;
            options.ShowSymbols = ShowSymbols;
            options.LineThickness = LineThickness;
            options.TextSize = TextSize;
            if (ServiceLocator.Resolve<IDialogService>().ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, options) != true)
            {
                return;
            }
            LineThickness = options.LineThickness;
            TextSize = options.TextSize;
            ShowSymbols = options.ShowSymbols;
            ShowGrid = options.ShowGrid;
            MonitoringInterval = options.UpdateInterval;
            // Graph only wins if both graph and table are set; when neither is set, the split view
            // is used.
            SetLayout(options.GraphView ? LogFileDisplayViewModel.DisplayViewEnum.GraphOnly
                : options.GridView ? LogFileDisplayViewModel.DisplayViewEnum.TableOnly : LogFileDisplayViewModel.DisplayViewEnum.SplitView);
            // Copies back by index, which relies on the wrapper list having been built from
            // AllParameters in the same order.
            for (int i = 0; i < AllParameters.Count; i++)
            {
                options.AllParameters[i].updateParameterViewModelProperties(AllParameters[i]);
            }
            // The table and graph lists are replaced with new collections, so their bindings are
            // notified explicitly below.
            ParameterTableList = new ObservableCollection<ParameterViewModel>(AllParameters.Where(p => p.DisplayOnGrid));
            ParameterGraphList = CustomSort(new ObservableCollection<ParameterViewModel>(AllParameters.Where(p => p.DisplayOnGraph)));
            OnPropertyChanged("ParameterTableList");
            OnPropertyChanged("ParameterGraphList");
            EventHandler handler = ViewOptionsChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Looks the depth parameter up again among the captured columns.
        /// </summary>
        public void ResetDepthSensor()
        {
            // The exact depth id follows the profile's units; for example, Feet looks for DEPTH_F.
            long depthId = DepthProfileSettings.Units == DepthProfileSettingsViewModel.EDepthUnits.Feet ? Code.Utility.DEPTH_F : Code.Utility.DEPTH_M;
            List<ParameterViewModel> columns = DataCaptureVM.CapturedColumns();
            DepthSensorCapturedIdx = -1;
            DepthSensorParameter = null;
            for (int i = 0; i < columns.Count; i++)
            {
                // A column with the unit's exact id always wins, and any other depth column is
                // taken only while nothing has been found yet, so the first such column is the
                // fallback. For example, with columns [temperature, other-unit depth, exact-unit
                // depth], the index ends at 2.
                if (columns[i].ID == depthId || (DepthSensorParameter == null && Code.Utility.IsParamDepth(columns[i].ID)))
                {
                    DepthSensorCapturedIdx = i;
                    DepthSensorParameter = columns[i];
                }
            }
        }

        /// <summary>
        /// Automatic capture: each displayed reading whose depth lies at least one increment past
        /// the last captured depth (in the profile's direction) is captured.
        /// </summary>
        protected override void HandleDataChange()
        {
            // Nothing happens in manual mode, without a depth column, or before that column has a
            // value.
            if (!DepthProfileSettings.IsAutomatic || DepthSensorParameter == null || DepthSensorParameter.LatestDataPoint == null
                || !DepthSensorParameter.LatestDataPoint.Value.HasValue)
            {
                return;
            }
            float depth = DepthSensorParameter.LatestDataPoint.Value.Value;
            // With no earlier capture, the distance counts as unbounded, so the first reading
            // always qualifies (the stability check can still skip it).
            float moved = _lastCapturedDepth.HasValue ? depth - _lastCapturedDepth.Value : float.MaxValue;
            // For bottom-to-top profiles depth shrinks, so the sign is flipped; for example, last
            // 5.0, now 3.9 and increment 1 give 1.1, which captures. The first capture skips the
            // flip so float.MaxValue stays positive.
            if (!DepthProfileSettings.IsTopToBottom && _lastCapturedDepth.HasValue)
            {
                moved = -moved;
            }
            // Top to bottom, for example: last 2.0, now 3.1 and increment 1 give 1.1, which
            // captures; a reading of 2.6 would give 0.6 and wait.
            if (moved >= DepthProfileSettings.DepthIncrement)
            {
                // CaptureData can skip the row when readings are unstable, so the row count shows
                // whether a row was really added.
                int before = DataCaptureVM.CapturedDataArray.Count;
                DataCaptureVM.CaptureData(false);
                if (DataCaptureVM.CapturedDataArray.Count > before)
                {
                    // Only a real capture moves the reference depth; after a skipped one, the next
                    // reading is measured against the same last depth.
                    _lastCapturedDepth = depth;
                }
            }
        }
    }
}
