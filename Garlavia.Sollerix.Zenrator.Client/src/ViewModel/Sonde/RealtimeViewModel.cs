/*
 * Drives the realtime monitoring screen's layout and display options on top of
 * MonitoringViewModel. The constructor applies defaults, loads stored settings through
 * GetRealtimeViewOptions, then applies the stored display mode by calling one of the three layout
 * methods. Each layout method resizes the graph row, table row and splitter row and persists which
 * mode is active. The view options popup is filled from current values by InitViewOptions. When
 * the popup is accepted, its choices are copied back, the layout is reapplied, settings and
 * per-parameter scale values are written to the database, the table and graph parameter lists are
 * rebuilt and ViewOptionsChanged is raised.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.View.Sonde;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class RealtimeViewModel : MonitoringViewModel
    {
        /// <summary>
        /// Command fields are created lazily on the first read of their properties and then reused,
        /// so every binding gets the same instance.
        /// </summary>
        private RelayCommand _gridView;
        private RelayCommand _graphView;
        private RelayCommand _gridgraphView;
        private RelayCommand _viewOptionsCmd;

        /// <summary>
        /// Created once in the constructor and refilled by InitViewOptions before each showing, so
        /// the popup always opens with the current values.
        /// </summary>
        private RealtimeViewOptionsViewModel _viewOptionsVM;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// Graph row minimum while visible; the layout methods drop it to 0 when collapsing the
        /// graph row and restore 180 when showing it.
        /// </summary>
        private double _graphRowMinHeight = 180;
        private GridLength _graphRowHeight = new GridLength(1, GridUnitType.Star);
        /// <summary>
        /// Table row minimum while visible; it is set to 0 in graph-only mode and back to 40
        /// otherwise.
        /// </summary>
        private double _gridRowMinHeight = 40;
        private GridLength _gridRowHeight = new GridLength(1, GridUnitType.Star);

        /// <summary>
        /// Star widths 2 and 1 give the table/graph column two thirds and the collected column one
        /// third of the width, e.g. 900 px becomes 600 and 300; no method here changes them.
        /// </summary>
        private GridLength _gridGraphColumnWidth = new GridLength(2, GridUnitType.Star);
        private GridLength _collectedColumnWidth = new GridLength(1, GridUnitType.Star);

        /// <summary>
        /// Splitter row height: 5 px in split view and 0 in the table-only and graph-only modes.
        /// </summary>
        private GridLength _expanderRowHeight = new GridLength(5);
        private bool _splitterEnabled = true;

        /// <summary>
        /// The base receives the realtime logger and the stored "Realtime_StabilityCheck" flag, the
        /// same key the UseStabilityCheck setter writes, so that choice carries over to the next
        /// construction.
        /// </summary>
        public RealtimeViewModel()
            : base(GlobalSettings.Instance.RealtimeLogger, SystemSettingsRepository.GetBoolValue("Realtime_StabilityCheck"))
        {
            DisplayName = UIStrings.Monitoring_Realtime;

            //Start with split view if no file is saved
            GraphRowHeight = new GridLength(1, GridUnitType.Star);
            // Together with the next two lines, this sets the "Prev" heights, which
            // GridGraphViewClicked restores when returning to split view. Within this class only
            // the constructor assigns them, and 1* and 1* split the height equally.
            GridRowHeight = new GridLength(1, GridUnitType.Star);
            PrevGraphRowHeight = new GridLength(1, GridUnitType.Star);
            PrevGridRowHeight = new GridLength(1, GridUnitType.Star);
            // Default mode, kept unless the stored settings loaded below change it.
            DisplayView = LogFile.LogFileDisplayViewModel.DisplayViewEnum.SplitView;

            LineThickness = LineThicknessEnum.MediumThinSolid;
            // A 60-second default, replaced only if a "LiveViewWindowSecs" setting is stored.
            LiveViewWindowSecs = 60;

            #region initialize LogFile Parameters

            // Overrides the defaults above with whatever settings exist. It must run before the
            // switch so the switch sees the stored mode.
            GetRealtimeViewOptions();
            //if setting file didnt exist, show splitview
            switch (DisplayView)
            {
                // No work is needed for split view, because the values set above already give the
                // split layout.
                case LogFile.LogFileDisplayViewModel.DisplayViewEnum.SplitView:
                    break;
                // The layout methods also write the three mode flags to the database, so these
                // branches rewrite those settings during construction.
                case LogFile.LogFileDisplayViewModel.DisplayViewEnum.TableOnly:
                    GridViewClicked();
                    break;
                case LogFile.LogFileDisplayViewModel.DisplayViewEnum.GraphOnly:
                    GraphViewClicked();
                    break;
                default:
                    GridGraphViewClicked();
                    break;
            }
            #endregion

            // Resolved after the layout is applied; the layout methods do not use the dialog
            // service.
            _dialogService = ServiceLocator.Resolve<IDialogService>();
            _viewOptionsVM = new RealtimeViewOptionsViewModel();
            // InitViewOptions dereferences _viewOptionsVM, so it must follow the line that creates
            // it; subscribers are then notified of the initial options.
            InitViewOptions();
            NotifyViewOptionsChanged();
        }

        #region Commands

        /// <summary>
        /// Opens the ViewOptions PopupWindow
        /// </summary>
        public ICommand ViewOptionsCmd
        {
            get { return _viewOptionsCmd ?? (_viewOptionsCmd = new RelayCommand(param => ShowViewOptionsPopup())); }
        }

        /// <summary>
        /// Collapse the graph window and expand table (dynamic results)
        /// </summary>
        public ICommand GridViewCmd
        {
            get { return _gridView ?? (_gridView = new RelayCommand(param => GridViewClicked())); }
        }

        /// <summary>
        /// Collapse the table and expand the graph window
        /// </summary>
        public ICommand GraphViewCmd
        {
            get { return _graphView ?? (_graphView = new RelayCommand(param => GraphViewClicked())); }
        }

        /// <summary>
        /// split table (dynamic graph) and graph window
        /// </summary>
        public ICommand GridGraphViewCmd
        {
            get { return _gridgraphView ?? (_gridgraphView = new RelayCommand(param => GridGraphViewClicked())); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Read by GridGraphViewClicked to restore the graph row's split-view height.
        /// </summary>
        public GridLength PrevGraphRowHeight { get; set; }

        public double GraphRowMinHeight
        {
            get { return _graphRowMinHeight; }
            // Each setter raises a notification with its property name as a string, which must
            // match the property name exactly for bindings to refresh.
            set { _graphRowMinHeight = value; OnPropertyChanged("GraphRowMinHeight"); }
        }

        public GridLength GraphRowHeight
        {
            get { return _graphRowHeight; }
            set { _graphRowHeight = value; OnPropertyChanged("GraphRowHeight"); }
        }

        public GridLength PrevGridRowHeight { get; set; }

        public double GridRowMinHeight
        {
            get { return _gridRowMinHeight; }
            set { _gridRowMinHeight = value; OnPropertyChanged("GridRowMinHeight"); }
        }

        public GridLength GridRowHeight
        {
            get { return _gridRowHeight; }
            set { _gridRowHeight = value; OnPropertyChanged("GridRowHeight"); }
        }

        public GridLength PrevGridGraphColumnWidth { get; set; }
        public GridLength PrevCollectedColumnWidth { get; set; }
        public GridLength GridGraphColumnWidth
        {
            get { return _gridGraphColumnWidth; }
            set { _gridGraphColumnWidth = value; OnPropertyChanged("GridGraphColumnWidth"); }
        }

        public GridLength CollectedColumnWidth
        {
            get { return _collectedColumnWidth; }
            set { _collectedColumnWidth = value; OnPropertyChanged("CollectedColumnWidth"); }
        }

        public GridLength ExpanderRowHeight
        {
            get { return _expanderRowHeight; }
            set { _expanderRowHeight = value; OnPropertyChanged("ExpanderRowHeight"); }
        }

        /// <summary>
        /// Plain auto-property with no change notification. In this class it is loaded in
        /// GetRealtimeViewOptions and saved in SaveRealtimeViewOptions, but the popup does not edit
        /// it.
        /// </summary>
        public int LiveViewWindowSecs
        {
            get;
            set;
        }

        /// <summary>
        /// Turned off in the single-view modes, so the splitter is inactive while one row is
        /// collapsed.
        /// </summary>
        public bool SplitterEnabled
        {
            get { return _splitterEnabled; }
            set { _splitterEnabled = value; OnPropertyChanged("SplitterEnabled"); }
        }

        /// <summary>
        /// Stores the value in the base and then persists it under "Realtime_StabilityCheck", the
        /// key the constructor reads.
        /// </summary>
        public override bool UseStabilityCheck
        {
            get
            {
                return base.UseStabilityCheck;
            }

            set
            {
                base.UseStabilityCheck = value;
                SaveSettingToDB("Realtime_StabilityCheck", value);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Collapses the graph and grid graph rows.
        /// Expands the table row.
        /// </summary>
        public void GridViewClicked()
        {
            // The splitter row is collapsed first. The graph row's minimum is zeroed along with
            // its height, because a nonzero minimum would hold the row open.
            ExpanderRowHeight = new GridLength(0);
            SplitterEnabled = false;
            GraphRowHeight = new GridLength(0);
            GraphRowMinHeight = 0;
            GridRowHeight = new GridLength(1, GridUnitType.Star);
            GridRowMinHeight = 40;

            // Writes the three mode flags so that only the table flag is true;
            // GetRealtimeViewOptions reads them back on the next construction.
            SaveSettingToDB("TimeSeries_TableView", true);
            SaveSettingToDB("TimeSeries_GraphView", false);
            SaveSettingToDB("TimeSeries_SplitView", false);

            // Notifies the two other mode properties, GraphView and SplitView, so that bound
            // toggles refresh.
            OnPropertyChanged("GraphView");
            OnPropertyChanged("SplitView");
        }

        /// <summary>
        /// Collapses the grid and grid graph rows.
        /// Expands the graph row.
        /// </summary>
        public void GraphViewClicked()
        {
            // This mirrors GridViewClicked: the table row's height and its 40 px minimum are both
            // zeroed, while the graph row gets 1* and its 180 px minimum.
            ExpanderRowHeight = new GridLength(0);
            SplitterEnabled = false;
            GridRowHeight = new GridLength(0);
            GridRowMinHeight = 0;
            GraphRowHeight = new GridLength(1, GridUnitType.Star);
            GraphRowMinHeight = 180;

            SaveSettingToDB("TimeSeries_GraphView", true);
            SaveSettingToDB("TimeSeries_TableView", false);
            SaveSettingToDB("TimeSeries_SplitView", false);

            OnPropertyChanged("TableView");
            OnPropertyChanged("SplitView");
        }

        /// <summary>
        /// Expands and splits both the gridgraph and graph rows.
        /// </summary>
        public void GridGraphViewClicked()
        {
            // Reopens the 5 px splitter row and restores the heights kept in the Prev properties,
            // along with the visible minimums of 180 and 40.
            ExpanderRowHeight = new GridLength(5);
            SplitterEnabled = true;
            GraphRowHeight = PrevGraphRowHeight;
            GraphRowMinHeight = 180;
            GridRowHeight = PrevGridRowHeight;
            GridRowMinHeight = 40;

            SaveSettingToDB("TimeSeries_SplitView", true);
            SaveSettingToDB("TimeSeries_GraphView", false);
            SaveSettingToDB("TimeSeries_TableView", false);

            OnPropertyChanged("TableView");
            OnPropertyChanged("GraphView");
        }

        /// <summary>
        /// Converts the ParameterViewModel list to OptionsParameterViewModel list
        /// used by the View Options PopupWindow.
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<OptionsParameterViewModel> initOptionsViewParams()
        {
            // Creates one wrapper per parameter in AllParameters order. ShowViewOptionsPopup later
            // pairs wrappers with parameters by index, so this order must match. An empty
            // AllParameters yields an empty list.
            ObservableCollection<OptionsParameterViewModel> vopList = new ObservableCollection<OptionsParameterViewModel>();
            foreach (ParameterViewModel pvm in AllParameters)
            {
                vopList.Add(new OptionsParameterViewModel(pvm));
            }

            return vopList;
        }

        /// <summary>
        /// Sets the view options values using the current values
        /// of the Graph, Table, Split, Line thickness, text size, show symbols,
        /// and show grid properties.
        /// </summary>
        private void InitViewOptions()
        {
            // Rebuilt on every call, so the wrappers reflect the current parameter state. The
            // popup's GridView property is fed from TableView.
            _viewOptionsVM.AllParameters = initOptionsViewParams();
            _viewOptionsVM.SplitView = SplitView;
            _viewOptionsVM.GraphView = GraphView;
            _viewOptionsVM.GridView = TableView;
            _viewOptionsVM.UpdateInterval = MonitoringInterval;
            _viewOptionsVM.ShowGrid = ShowGrid;
            _viewOptionsVM.ShowSymbols = ShowSymbols;
            _viewOptionsVM.LineThickness = LineThickness;
            _viewOptionsVM.TextSize = TextSize;
        }

        /// <summary>
        /// Shows the popup window for view options.
        /// Sets the selected view options or defaults back to the original ones.
        /// Saves new view options to database and raise ViewOptionsChanged event.
        /// </summary>
        private void ShowViewOptionsPopup()
        {
            // Refreshes the popup state before showing it, so edits discarded earlier do not
            // reappear.
            InitViewOptions();

            //in the event cancel, we revert back to the original autoscale setting
            int i = 0;
            // Snapshots each wrapper's AutoScale before the dialog opens, so it can be rolled back
            // on cancel.
            bool[] OriginalAutoScales = new bool[_viewOptionsVM.AllParameters.Count];
            foreach (OptionsParameterViewModel op in _viewOptionsVM.AllParameters)
            {
                OriginalAutoScales[i++] = op.AutoScale;
            }

            // ShowDialog yields a nullable bool, and only an explicit true counts as acceptance;
            // false or null takes the else branch.
            if (_dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, _viewOptionsVM) == true)
            {

                UIServices.SetBusyState();

                // Copies the accepted values back, mapping the popup's GridView onto TableView.
                LineThickness = _viewOptionsVM.LineThickness;
                TextSize = _viewOptionsVM.TextSize;
                ShowSymbols = _viewOptionsVM.ShowSymbols;
                ShowGrid = _viewOptionsVM.ShowGrid;
                SplitView = _viewOptionsVM.SplitView;
                GraphView = _viewOptionsVM.GraphView;
                TableView = _viewOptionsVM.GridView;
                MonitoringInterval = _viewOptionsVM.UpdateInterval;

                // Reapplies the layout for DisplayView. Unlike the constructor, the SplitView case
                // calls GridGraphViewClicked here, so the splitter and Prev heights return when
                // leaving a single-view mode.
                switch (DisplayView)
                {
                    case LogFile.LogFileDisplayViewModel.DisplayViewEnum.SplitView:
                        GridGraphViewClicked();
                        break;
                    case LogFile.LogFileDisplayViewModel.DisplayViewEnum.TableOnly:
                        GridViewClicked();
                        break;
                    case LogFile.LogFileDisplayViewModel.DisplayViewEnum.GraphOnly:
                        GraphViewClicked();
                        break;
                    default:
                        GridGraphViewClicked();
                        break;
                }

                // Saves all options. This rewrites the three mode keys just written by the layout
                // method, using the current SplitView, GraphView and TableView values.
                SaveRealtimeViewOptions();

                //update Graph and Table parameters //update properties to Realtime params
                ObservableCollection<ParameterViewModel> pvm_tableList = new ObservableCollection<ParameterViewModel>();
                ObservableCollection<ParameterViewModel> pvm_graphList = new ObservableCollection<ParameterViewModel>();

                // count walks the wrapper list in step with AllParameters, so both must have the
                // same count and order. Each wrapper's update runs before the parameter's flags
                // and scales are read.
                int count = 0;
                foreach (ParameterViewModel pvm in AllParameters)
                {
                    _viewOptionsVM.AllParameters[count].updateParameterViewModelProperties(pvm);
                    ++count;

                    if (pvm.DisplayOnGrid)
                    {
                        pvm_tableList.Add(pvm);
                    }

                    if (pvm.DisplayOnGraph)
                    {
                        pvm_graphList.Add(pvm);
                    }

                    // Builds a per-parameter key; for example, ID 7 gives "AutoScale_7", stored as
                    // "True" or "False" from bool.ToString.
                    string settingName = string.Format("{0}_{1}", "AutoScale", pvm.ID);
                    SaveSettingToDB(settingName, pvm.AutoScale.ToString());

                    // Limits are written only in manual mode; otherwise the stored MaxScale_ and
                    // MinScale_ values for that ID are left as they were.
                    if (pvm.ManualScale)
                    {
                        settingName = string.Format("{0}_{1}", "MaxScale", pvm.ID);
                        SaveSettingToDB(settingName, pvm.MaxYScale.ToString());

                        settingName = string.Format("{0}_{1}", "MinScale", pvm.ID);
                        SaveSettingToDB(settingName, pvm.MinYScale.ToString());
                    }
                }

                // The table list keeps AllParameters order, while the graph list goes through
                // CustomSort. Notifications for both lists are raised explicitly after assignment.
                ParameterTableList = pvm_tableList;
                ParameterGraphList = CustomSort(pvm_graphList);

                OnPropertyChanged("ParameterTableList");
                OnPropertyChanged("ParameterGraphList");
                NotifyViewOptionsChanged();
            }
            else
            {
                // On cancel, each wrapper's AutoScale is restored from the snapshot and
                // ManualScale is set to its opposite, so the two flags end up complementary. The
                // index matches because this is the same list built at the start of the method.
                i = 0;
                foreach (OptionsParameterViewModel ovpm in _viewOptionsVM.AllParameters)
                {
                    ovpm.AutoScale = OriginalAutoScales[i];
                    ovpm.ManualScale = !(OriginalAutoScales[i++]);
                }
            }
        }

        /// <summary>
        /// Save realtime view options to database
        /// </summary>
        private void SaveRealtimeViewOptions()
        {
            // Each option is stored under its own key, and GetRealtimeViewOptions must read back
            // the identical strings: the "TimeSeries_" keys, "Realtime_MonitoringInterval" and the
            // unprefixed "LiveViewWindowSecs".
            SaveSettingToDB("TimeSeries_LineThickness", LineThickness);
            SaveSettingToDB("TimeSeries_TextSize", TextSize);
            SaveSettingToDB("TimeSeries_ShowSymbols", ShowSymbols);
            SaveSettingToDB("TimeSeries_ShowGrid", ShowGrid);
            SaveSettingToDB("TimeSeries_SplitView", SplitView);
            SaveSettingToDB("TimeSeries_GraphView", GraphView);
            SaveSettingToDB("TimeSeries_TableView", TableView);
            SaveSettingToDB("Realtime_MonitoringInterval", MonitoringInterval);
            SaveSettingToDB("LiveViewWindowSecs", LiveViewWindowSecs);
        }

        /// <summary>
        /// Retrieve realtime view options from database
        /// </summary>
        private void GetRealtimeViewOptions()
        {
            // Every key is optional, and a missing one keeps the constructor's default. Enum.Parse
            // throws an ArgumentException if the stored text names no member of the enum.
            if (SettingExists("TimeSeries_LineThickness"))
            {
                LineThickness = (LineThicknessEnum)System.Enum.Parse(typeof(LineThicknessEnum), GetSettingFromDB("TimeSeries_LineThickness"));
            }

            if (SettingExists("TimeSeries_TextSize"))
            {
                TextSize = (TextSizeEnum)System.Enum.Parse(typeof(TextSizeEnum), GetSettingFromDB("TimeSeries_TextSize"));
            }
            if (SettingExists("TimeSeries_ShowSymbols"))
            {
                // Boolean.Parse accepts "True" or "False", ignoring case and surrounding
                // whitespace; any other text throws a FormatException.
                ShowSymbols = Boolean.Parse(GetSettingFromDB("TimeSeries_ShowSymbols"));
            }
            if (SettingExists("TimeSeries_ShowGrid"))
            {
                ShowGrid = Boolean.Parse(GetSettingFromDB("TimeSeries_ShowGrid"));
            }
            if (SettingExists("TimeSeries_SplitView"))
            {
                SplitView = Boolean.Parse(GetSettingFromDB("TimeSeries_SplitView"));
            }
            if (SettingExists("TimeSeries_GraphView"))
            {
                GraphView = Boolean.Parse(GetSettingFromDB("TimeSeries_GraphView"));
            }
            if (SettingExists("TimeSeries_TableView"))
            {
                TableView = Boolean.Parse(GetSettingFromDB("TimeSeries_TableView"));
            }
            if (SettingExists("Realtime_MonitoringInterval"))
            {
                // int.Parse throws a FormatException for non-numeric text and an OverflowException
                // for values outside the Int32 range.
                MonitoringInterval = int.Parse(GetSettingFromDB("Realtime_MonitoringInterval"));
            }

            if (SettingExists("LiveViewWindowSecs"))
            {
                LiveViewWindowSecs = int.Parse(GetSettingFromDB("LiveViewWindowSecs"));
            }
        }

        /// <summary>
        /// Fires the ViewOptionsChanged event if it is not null
        /// </summary>
        private void NotifyViewOptionsChanged()
        {
            // Copying the handler to a local first means an unsubscribe between the null check and
            // the call cannot cause a null invocation. The event args passed are null, so handlers
            // must not dereference them.
            var handler = ViewOptionsChanged;
            if (handler != null)
            {
                handler(this, null);
            }
        }

        #endregion

    }
}
