/*
 * Opens a log file, turns its records into parameter view models and drives a table-and-graph
 * display with three layouts, an export popup and a view-options popup. The string constructor
 * reads header fields and all data through LogFileParser into a Hashtable keyed by ushort
 * parameter ID. It drops IDs missing from the parameter configuration (ID 0 is kept), builds one
 * ParameterViewModel per remaining ID and numbers them. The LogFile constructor picks table and
 * graph parameters from AllParameters and calls Initialize, which loads stored preferences and
 * applies the saved layout. Layout, graph-option and export choices are stored through
 * SaveSettingToDB, SettingExists and GetSettingFromDB under string keys, and
 * GlobalSettings.Instance.LogFilePath holds the file that is printed and exported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Client.View;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using System.Collections.ObjectModel;
using System.Text;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using System.Globalization;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
   /// <summary>
   /// Holds the log's header record and its per-parameter view models, and exposes the row, column
   /// and splitter sizes that the view binds for the table and graph areas.
   /// </summary>
   public class LogFileDisplayViewModel : WorkspaceViewModel
   {
      #region Fields
      /// <summary>
      /// Public delegate field, not an event, raised with null arguments after the graph-only and
      /// split layouts are applied and after the view-options dialog is accepted, so subscribers
      /// can redraw the graph.
      /// </summary>
      public EventHandler ViewOptionsChanged;
      /// <summary>
      /// Stored as the ColumnOrder_Export_&lt;ID&gt; value for a parameter the user left out of the
      /// export; when read back, that value puts the parameter in the available list instead of the
      /// export list.
      /// </summary>
      private const string PARAM_NOT_SELECTED_INDEX_VALUE = "-1";
      /// <summary>
      /// Setting key for the exclude-metadata flag; it is read before the export dialog opens and
      /// written after the dialog is accepted.
      /// </summary>
      private const string KEY_EXCLUDEMETADATA = "ExportCSV_ExcludeMetadata";

      /// <summary>
      /// Header record that Name, StartDate and EndDate read and write through.
      /// </summary>
      private readonly Garlavia.Sollerix.HEPI.LogFile _logFile;
      private RelayCommand _CloseLogFile;
      private RelayCommand _gridView;
      private RelayCommand _graphView;
      private RelayCommand _gridgraphView;
      private RelayCommand _backToSondeCmd;
      private RelayCommand _viewOptionsCmd;
      private RelayCommand _exportSettings;
      private RelayCommand _printCmd;

      //Settable Preferences

      private double _graphRowMinHeight = 180;
      /// <summary>
      /// With the graph row at 3* and the grid row at 2*, free height is split 3:2, e.g. 500 px
      /// gives 300 to the graph and 200 to the grid, subject to the 180 and 40 minimums.
      /// </summary>
      private GridLength _graphRowHeight = new GridLength(3, GridUnitType.Star);
      private double _gridRowMinHeight = 40;
      private GridLength _gridRowHeight = new GridLength(2, GridUnitType.Star);

      private double _graphMinColWidth = 180;
      /// <summary>
      /// Both columns at 1* share width equally; the minimums stop either one dropping below 180 px
      /// while it is shown.
      /// </summary>
      private GridLength _graphColWidth = new GridLength(1, GridUnitType.Star);
      private double _gridMinColWidth = 180;
      private GridLength _gridColWidth = new GridLength(1, GridUnitType.Star);

      /// <summary>
      /// Five-pixel splitter track; single-view layouts set the row to 0 and GridGraphViewClicked
      /// sets it back to 5.
      /// </summary>
      private GridLength _expanderColWidth = new GridLength(5);
      private GridLength _expanderRowHeight = new GridLength(5);
      private bool _splitterEnabled = true;

      /// <summary>
      /// Kept the opposite of _showGraphViewOptions by both setters, so exactly one options panel
      /// is visible.
      /// </summary>
      private bool _showDataViewOptions = true;
      private ViewOptionsViewModel _viewOptionsVM;
      private ExportSettingsViewModel _exportSettingsVM;
      private ObservableCollection<ParameterViewModel> _allParameters;

      private IDialogService _dialogService;

      /// <summary>
      /// Starting value only; GetLogFileViewOptions replaces it when a stored
      /// TimeSeries_LineThickness exists.
      /// </summary>
      private MonitoringViewModel.LineThicknessEnum _lineThickness = MonitoringViewModel.LineThicknessEnum.MediumThinSolid;

      private bool _showGraphViewOptions = false;
      /// <summary>
      /// Built from ParameterTableList by ExportData.DisplayDataPointList; stays null when no table
      /// parameters existed at Initialize.
      /// </summary>
      private ObservableCollection<List<DataPoint>> _curDataArray;

      #endregion Fields

      #region Constructor

      /// <summary>
      /// Parsing order matters: header fields are read first, then all data, then the end time is
      /// checked against the last record, and the parser is closed only after every read.
      /// </summary>
      public LogFileDisplayViewModel(string logFile, bool isDepthProfile = false) : base(GlobalSettings.Instance.LogFileLogger)
      {
         // CanExport, Print's CanExecute and the export popup all read this global path, not
         // _logFile, so the most recently opened log is the one they act on.
         GlobalSettings.Instance.LogFilePath = logFile;
         IsDepthProfile = isDepthProfile;

         _logFile = new Garlavia.Sollerix.HEPI.LogFile();
         LogFileParser parser = new LogFileParser();
         parser.OpenLogFile(logFile);
         _logFile.Name = parser.GetLogName();
         _logFile.StartDate = parser.GetLogStartTime();
         _logFile.EndDate = parser.GetLogStopTime();
         
         _logFile.HepiVersion = parser.GetHepiVersion();

         // Serial number, system name and device serial numbers are read only when the parser
         // reports a HEPI version other than the empty string; otherwise they keep their default
         // values.
         if (_logFile.HepiVersion != "")
         {
            _logFile.SerialNumber = parser.GetSerialNumber();
            _logFile.SystemName = parser.GetSystemName();
            _logFile.DeviceSerialNumbers = parser.GetDeviceSerialNumbers();
         }

         _logger.Debug("Getting all the data from the log file.");
         // The casts below show the shape: keys are boxed ushort parameter IDs and values are
         // List<TDataPoint>, with key 0 handled apart from the others.
         Hashtable paramsAndData = parser.GetAllData();
         _logger.Debug("Finished getting all the data from the log file.");

         DateTime lastDataTimeStamp = parser.GetLastDataTimeStamp();
         // EndDate is only ever pulled back, never extended: if the header stop time is later than
         // the last record's timestamp, the last record's time replaces it.
         if (lastDataTimeStamp < _logFile.EndDate)
         {
            _logFile.EndDate = parser.GetLastDataTimeStamp();
         }


         // Filtering has to run before parameter creation so that unconfigured IDs never get a
         // view model.
         FilterParams( paramsAndData );
         CreateParametersFromTable( paramsAndData );
         _logger.Debug("Created parameters from records in log file.");
         parser.CloseLogFile();
      }

      /// <summary>
      /// Removes data for parameters that are not in the parameter configuration file
      /// </summary>
      /// <param name="paramsAndData"> dictionary of all of the data in the log</param>
      private void FilterParams( Hashtable paramsAndData )
      {
          // An empty table skips loading the configured parameter list altogether.
          if( paramsAndData.Count > 0 )
          {
              List<Parameter> allValidParams = ParameterRepository.CreateFilteredParamsInConfigFile();

              // IDs are gathered first and removed after the loop, because removing entries from a
              // Hashtable while enumerating it invalidates the enumerator and throws
              // InvalidOperationException.
              List<ushort> paramsToRemove = new List<ushort>();
              foreach( DictionaryEntry pair in paramsAndData )
              {
                  // Keys are unboxed as ushort; a key of any other type would throw
                  // InvalidCastException here.
                  ushort id = (ushort)pair.Key;
                  IEnumerable<Parameter> matchingParams = allValidParams.Where( p => p.ID == id );
                  // ID 0 survives even when it is not configured. Example: configured IDs {1, 2}
                  // and data keys {0, 1, 7} leave {0, 1} after the removal loop.
                  if( matchingParams.Count() == 0 && id != 0 )
                  {
                      paramsToRemove.Add( id );
                  }
              }

              foreach( ushort paramToRemove in paramsToRemove )
              {
                  paramsAndData.Remove( paramToRemove );
              }
          }
      }
      /// <summary>
      /// Builds a view model for each remaining ID. IDs above 0 are added only at UserAccess level;
      /// ID 0 is added regardless of access level and always last. Apart from that, AllParameters
      /// follows the Hashtable's enumeration order, which is not defined.
      /// </summary>
      private void CreateParametersFromTable(Hashtable paramsAndData)
      {
         ParameterViewModel pathwayParam = null;
          ushort id;


         foreach ( ushort key in paramsAndData.Keys)
         {
            // We want to process pathway params last so that we can show the correct relay states
             // for each cal date.

            id = key;
            // For a ushort, id > 0 means every ID except 0.
            if(id > 0)
            {
               var param = new ParameterViewModel(key);
               if(param.AccessLevel == AccessConfiguration.UserAccess)
               {
                
                  param.CreateAllDataPoints((List<TDataPoint>) paramsAndData[id]);
                  AllParameters.Add(param);
               }
            }
            else
            {
               var pathwayParameter = new ParameterViewModel(key);
               // The ID 0 entry is held back and appended after the loop so it always ends up at
               // the end of AllParameters.
               pathwayParameter.CreateAllDataPoints((List<TDataPoint>) paramsAndData[id]);
               pathwayParam = pathwayParameter;
            }
         }

         // When the log has no ID 0 data, nothing is appended and the list holds only the
         // user-level parameters.
         if (pathwayParam != null )
         {
           AllParameters.Add(pathwayParam);
         }

         // Since we can't fit all of the params that we want to show on both grid and graph it needs a good way for
         // the user to know which one represents which. We will give them an index that they can relate to.
         SetParameterIndexes( AllParameters );
      }

      /// <summary>
      /// Takes an already-built log record. The table list must be assigned before CustomSort runs,
      /// because CustomSort tests ParameterTableList.Contains; with a null list that call throws,
      /// the catch shows the message, and the graph list comes back empty.
      /// </summary>
      public LogFileDisplayViewModel(Garlavia.Sollerix.HEPI.LogFile logFile) : base(GlobalSettings.Instance.LogFileLogger)
      {
         _logFile = logFile;

         ParameterTableList = GetTableParameters();
         ParameterGraphList = CustomSort(GetGraphParameters());

         Initialize();
      }

      /// <summary>
      /// Must run before the popup commands are used, because it creates the dialog service and
      /// both popup view models at its end. Stored preferences are loaded after the defaults below
      /// and can override DisplayView.
      /// </summary>
      protected void Initialize()
      {
         if (ParameterTableList != null && ParameterTableList.Count > 0)
         {
            // CurDataArray is left unset when there are no table parameters.
            CurDataArray = new ObservableCollection<List<DataPoint>>(CreateDataArray(ParameterTableList));
         }

         DisplayView = DisplayViewEnum.SplitView;
         GraphRowHeight = new GridLength(3, GridUnitType.Star);
         GridRowHeight = new GridLength(2, GridUnitType.Star);
         GraphColWidth = new GridLength(1, GridUnitType.Star);
         GridColWidth = new GridLength(1, GridUnitType.Star);
         // These 1* values are what GridGraphViewClicked restores, so when split view is applied
         // below, the 3:2 row heights set above are replaced by equal halves.
         PrevGraphRowHeight = new GridLength(1, GridUnitType.Star);
         PrevGridRowHeight = new GridLength(1, GridUnitType.Star);
         PrevGraphColWidth = new GridLength(1, GridUnitType.Star);
         PrevGridColWidth = new GridLength(1, GridUnitType.Star);

         // The layout method for the loaded mode also saves the three TimeSeries view flags back
         // to the settings store.
         GetLogFileViewOptions();
         switch (DisplayView)
         {
            case DisplayViewEnum.SplitView:
               GridGraphViewClicked();
               break;
            case DisplayViewEnum.GraphOnly:
               GraphViewClicked();
               break;
            case DisplayViewEnum.TableOnly:
               GridViewClicked();
               break;
         }

         // The dialog service and popup view models are created only here, and neither popup
         // method is reached without them.
         _dialogService = ServiceLocator.Resolve<IDialogService>();

         _viewOptionsVM = new ViewOptionsViewModel();
         _exportSettingsVM = new ExportSettingsViewModel();

      }
      #endregion

      #region Properties
      public List< ParameterViewModel > AvailableParameters { get; set; }
      public bool IsDepthProfile { get; set; }

      /// <summary>
      /// Shown only when no device is attached; SondeHeaderBarVisibility is its complement. Hidden
      /// keeps the bar's layout space, unlike Collapsed.
      /// </summary>
      public Visibility DefaultHeaderBarVisibility
      {
         get
         {
            if (CurrentDevice == null)
            {
               return Visibility.Visible;
            }
            return Visibility.Hidden;
         }
      }

      public Visibility SondeHeaderBarVisibility
      {
         get
         {
            if (CurrentDevice != null)
            {
               return Visibility.Visible;
            }
            return Visibility.Hidden;
         }
      }
      public Garlavia.Sollerix.HEPI.LogFile Log
      {
         get { return _logFile; }
      }

      /// <summary>
      /// Returns the empty string when global settings report no current device; otherwise the
      /// family name is inserted into the localized text.
      /// </summary>
      public string BackToDeviceStr
      {
         get
         {
            if (GlobalSettings.Instance.IsCurrentDevice)
            {
               // Connected SONDE
               return string.Format(UIStrings.LogFile_BackToSonde,GlobalSettings.Instance.CurrentDevice.FamilyName);
            }
            return "";
         }
      }

      /// <summary>
      /// Checked again whenever PrintCmd's CanExecute is evaluated, so printing is available only
      /// while the global log path is non-empty and the file exists on disk.
      /// </summary>
      public bool CanExport
      {
         get
         {
            if (string.IsNullOrEmpty(GlobalSettings.Instance.LogFilePath)) return false;
            if (!File.Exists(GlobalSettings.Instance.LogFilePath)) return false;
            return true;
         }
      }

      public string Name
      {
         get { return _logFile.Name; }
         set
         {
            // Assigning an equal name returns early, so no change notification is raised.
            if (value == _logFile.Name)
               return;

            _logFile.Name = value;
            base.OnPropertyChanged("Name");
         }
      }

      public DateTime StartDate
      {
         get { return _logFile.StartDate; }
         set
         {
            if (value == _logFile.StartDate)
               return;

            _logFile.StartDate = value;
            base.OnPropertyChanged("StartDate");
         }
      }

      public string StartDateLocalString
      {
         // Uses the user's current culture, so the text differs between regional settings.
         get { return StartDate.ToString(CultureInfo.CurrentCulture); }
      }

      public DateTime EndDate
      {
         get { return _logFile.EndDate; }
         set
         {
            if (value == _logFile.EndDate)
               return;

            _logFile.EndDate = value;
            base.OnPropertyChanged("EndDate");
         }
      }

      public string EndDateLocalString
      {
         get { return EndDate.ToString(CultureInfo.CurrentCulture); }
      }

      /// <summary>
      /// The getter creates an empty collection on first read and never returns null. The setter
      /// renumbers the new collection from 1 but raises no change notification, and assigning null
      /// throws inside SetParameterIndexes.
      /// </summary>
      public ObservableCollection<ParameterViewModel> AllParameters
      {
         get
         {
            if (_allParameters == null)
            {
               _allParameters = new ObservableCollection<ParameterViewModel>();
            }
            return _allParameters;
         }
         set
         {
            _allParameters = value;
            SetParameterIndexes( _allParameters );
         }
      }

      /// <summary>
      /// Evaluated on each read as the first parameter with IsSelected set, or null if none is;
      /// bindings see changes only when SelectedParamChanged or UpdateSettings raises the
      /// notification.
      /// </summary>
      public ParameterViewModel CurrentParameter
      {
         get
         {
            foreach (ParameterViewModel param in AllParameters)
            {
               if (param.IsSelected)
               {
                  return param;
               }
            }
            return null;
         }
      }

      public enum DisplayViewEnum
      {
         SplitView,
         TableOnly,
         GraphOnly
      }

      /// <summary>
      /// Plain auto-property with no notification; the layout methods raise the flag notifications
      /// instead.
      /// </summary>
      public DisplayViewEnum DisplayView { get; set; }

      /// <summary>
      /// SplitView, TableView and GraphView are bool views of DisplayView. Setting one to false
      /// does nothing, so a mode is left only by setting another one to true.
      /// </summary>
      public bool SplitView
      {
         get
         {
            if (DisplayView == DisplayViewEnum.SplitView)
               return true;
            return false;
         }
         set
         {
            if (value)
               DisplayView = DisplayViewEnum.SplitView;
         }
      }

      public bool TableView
      {
         get
         {
            if (DisplayView == DisplayViewEnum.TableOnly)
               return true;
            return false;
         }
         set
         {
            if (value)
               DisplayView = DisplayViewEnum.TableOnly;
         }
      }

      public bool GraphView
      {
         get
         {
            if (DisplayView == DisplayViewEnum.GraphOnly)
               return true;
            return false;
         }
         set
         {
            if (value)
               DisplayView = DisplayViewEnum.GraphOnly;
         }
      }

      /// <summary>
      /// GridGraphViewClicked restores the split layout from the four Prev sizes; in this class
      /// only Initialize assigns them.
      /// </summary>
      public GridLength PrevGraphRowHeight { get; set; }
      public double GraphRowMinHeight
      {
         get { return _graphRowMinHeight; }
         set
         {
            _graphRowMinHeight = value;
            OnPropertyChanged("GraphRowMinHeight");
         }
      }

      public GridLength GraphRowHeight
      {
         get { return _graphRowHeight; }
         set
         {
            _graphRowHeight = value;
            OnPropertyChanged("GraphRowHeight");
         }
      }

      public GridLength PrevGridRowHeight { get; set; }
      public double GridRowMinHeight
      {
         get { return _gridRowMinHeight; }
         set
         {
            _gridRowMinHeight = value;
            OnPropertyChanged("GridRowMinHeight");
         }
      }

      public GridLength GridRowHeight
      {
         get { return _gridRowHeight; }
         set
         {
            _gridRowHeight = value;
            OnPropertyChanged("GridRowHeight");
         }
      }

      public GridLength PrevGraphColWidth { get; set; }
      public double GraphMinColWidth
      {
         get { return _graphMinColWidth; }
         set
         {
            _graphMinColWidth = value;
            OnPropertyChanged("GraphMinColWidth");
         }
      }
      public GridLength GraphColWidth
      {
         get { return _graphColWidth; }
         set
         {
            _graphColWidth = value;
            OnPropertyChanged("GraphColWidth");
         }
      }

      public GridLength PrevGridColWidth { get; set; }
      public double GridMinColWidth
      {
         get { return _gridMinColWidth; }
         set
         {
            _gridMinColWidth = value;
            OnPropertyChanged("GridMinColWidth");
         }
      }
      public GridLength GridColWidth
      {
         get { return _gridColWidth; }
         set
         {
            _gridColWidth = value;
            OnPropertyChanged("GridColWidth");
         }
      }

      public GridLength ExpanderColWidth
      {
         get { return _expanderColWidth; }
         set
         {
            _expanderColWidth = value;
            OnPropertyChanged("ExpanderColWidth");
         }
      }

      public GridLength ExpanderRowHeight
      {
         get { return _expanderRowHeight; }
         set
         {
            _expanderRowHeight = value;
            OnPropertyChanged("ExpanderRowHeight");
         }
      }
      public bool SplitterEnabled
      {
         get { return _splitterEnabled; }
         set
         {
            _splitterEnabled = value;
            OnPropertyChanged("SplitterEnabled");
         }
      }

      public bool ShowDataViewOptions
      {
         get
         {
            return _showDataViewOptions;
         }
         set
         {
            _showDataViewOptions = value;
            // Flips the other flag directly through its field and then notifies all four names,
            // because the two Visibility properties are computed and have no setters of their own.
            _showGraphViewOptions = !value;
            OnPropertyChanged("ShowGraphViewOptions");
            OnPropertyChanged("ShowDataViewOptions");

            OnPropertyChanged("DataViewOptionsVisibility");
            OnPropertyChanged("GraphViewOptionsVisibility");
         }
      }

      public Visibility DataViewOptionsVisibility
      {
         get
         {
            if (ShowDataViewOptions)
            {
               return Visibility.Visible;
            }
            return Visibility.Hidden;
         }
      }

      public Visibility GraphViewOptionsVisibility
      {
         get
         {
            if (ShowGraphViewOptions)
            {
               return Visibility.Visible;
            }
            return Visibility.Hidden;
         }
      }

      public bool ShowGraphViewOptions
      {
         get
         {
            return _showGraphViewOptions;
         }
         set
         {
            _showGraphViewOptions = value;
            _showDataViewOptions = !value;
            OnPropertyChanged("ShowGraphViewOptions");
            OnPropertyChanged("ShowDataViewOptions");

            OnPropertyChanged("DataViewOptionsVisibility");
            OnPropertyChanged("GraphViewOptionsVisibility");
         }
      }

      public ObservableCollection<ParameterViewModel> ParameterTableList { get; set; }
      public ObservableCollection<ParameterViewModel> ParameterGraphList { get; set; }
      public ObservableCollection<List<DataPoint>> CurDataArray
      {
         get
         {
            return _curDataArray;
         }
         set
         {
            _curDataArray = value;
            // Bindings are notified only when the collection is replaced; ShowViewOptionsPopup
            // instead clears and refills the same instance, relying on collection-change events.
            OnPropertyChanged("CurDataArray");
         }
      }

      // Graph Options
      public MonitoringViewModel.LineThicknessEnum LineThickness
      {
         get { return _lineThickness; }
         set
         {
            // The value is saved on every assignment, even when it is unchanged; this includes
            // loading in GetLogFileViewOptions, which writes the stored value straight back.
            _lineThickness = value;
            SaveSettingToDB("TimeSeries_LineThickness", value);
            OnPropertyChanged("LineThickness");
         }
      }

      /// <summary>
      /// Until a stored TimeSeries_TextSize is loaded, this holds the enum's default value, which
      /// is zero.
      /// </summary>
      private MonitoringViewModel.TextSizeEnum _textSize;
      public MonitoringViewModel.TextSizeEnum TextSize
      {
         get { return _textSize; }
         set
         {
            _textSize = value;
            SaveSettingToDB("TimeSeries_TextSize", value);
            OnPropertyChanged("TextSize");
         }
      }

      private bool _showSymbols = false;
      public bool ShowSymbols
      {
         get { return _showSymbols; }
         set
         {
            _showSymbols = value;
            SaveSettingToDB("TimeSeries_ShowSymbols", value);
            OnPropertyChanged("ShowSymbols");
         }
      }

      private bool _showGrid;
      public bool ShowGrid
      {
         get { return _showGrid; }
         set
         {
            // Unlike the other graph options, an unchanged value skips both the save and the
            // notification.
            if (_showGrid != value)
            {
               _showGrid = value;
               SaveSettingToDB("TimeSeries_ShowGrid", value);
               OnPropertyChanged("ShowGrid");
            }
         }
      }

      private DeviceButtonMenuViewModel _deviceButtonVM;
      public DeviceButtonMenuViewModel DeviceButtonVM
      {
         get
         {
            if (_deviceButtonVM == null)
            {
               // Created on the first read with the CurrentDevice of that moment; assigning
               // CurrentDevice later does not rebuild it.
               _deviceButtonVM = new DeviceButtonMenuViewModel(CurrentDevice);
            }
            return _deviceButtonVM;
         }
      }

      public Sonde.DeviceViewModel CurrentDevice { get; set; }

      #endregion

      #region Methods
      public void SelectedParamChanged()
      {
         // Only raises a notification, so bindings read the computed CurrentParameter again;
         // UpdateSettings below does the same.
         OnPropertyChanged("CurrentParameter");
      }

      public void UpdateSettings()
      {
         OnPropertyChanged("CurrentParameter");
      }

      #endregion

      #region Commands

      public ICommand ExportSettingsCmd
      {
         get
         {
            if (_exportSettings == null)
            {
               // Each command is created on first access and cached, so every binding shares one
               // instance.
               _exportSettings = new RelayCommand((param) => ShowExportSettingsPopup());
            }
            return _exportSettings;
         }
      }
      public ICommand ViewOptionsCmd
      {
         get
         {
            if (_viewOptionsCmd == null)
            {
               _viewOptionsCmd = new RelayCommand((param) => ShowViewOptionsPopup());
            }
            return _viewOptionsCmd;
         }
      }
      public ICommand BackToSondeCmd
      {
         get
         {
            if (_backToSondeCmd == null)
            {
               _backToSondeCmd = new RelayCommand((param) => BackToSlave());
            }
            return _backToSondeCmd;
         }
      }
      public ICommand CloseLogFileCmd
      {
         get
         {
            if (_CloseLogFile == null)
            {
               _CloseLogFile = new RelayCommand((param) => CloseLogFile());
            }
            return _CloseLogFile;
         }
      }
      public ICommand PrintCmd
      {
         get
         {
            if (_printCmd == null)
            {
               // The only command with a CanExecute condition: printing is offered only while
               // CanExport holds.
               _printCmd = new RelayCommand((param) => Print(), (param) => CanExport);
            }
            return _printCmd;
         }
      }
      public ICommand GridViewCmd
      {
         get
         {
            if (_gridView == null)
            {
               _gridView = new RelayCommand((param) => GridViewClicked());
            }
            return _gridView;
         }
      }
      public ICommand GraphViewCmd
      {
         get
         {
            if (_graphView == null)
            {
               _graphView = new RelayCommand((param) => GraphViewClicked());
            }
            return _graphView;
         }
      }
      public ICommand GridGraphViewCmd
      {
         get
         {
            if (_gridgraphView == null)
            {
               _gridgraphView = new RelayCommand((param) => GridGraphViewClicked());
            }
            return _gridgraphView;
         }
      }

      #endregion

      #region Command Methods

      public void CloseLogFile()
      {
         GlobalSettings.Instance.MasterViewModel.ReturnFromFileView();
      }
      
      public void BackToSlave()
      {
         // The busy state is set before navigating to the device view.
         UIServices.SetBusyState();
         GlobalSettings.Instance.MasterViewModel.BackToSlave(CurrentDevice);
      }

      /// <summary>
      /// Prints the view that shows this log file (its table and graph).
      /// </summary>
      public void Print()
      {
         // Passes on whatever FindView returns, which is null when no matching control is in the
         // main window's tree.
         Code.Utility.PrintVisualElement(FindView(GlobalSettings.Instance.MainWindow));
      }

      /// <summary>
      /// Depth-first search of the visual tree for the first UserControl whose DataContext is this
      /// exact instance. Each child is checked before its own children are searched.
      /// </summary>
      private FrameworkElement FindView(DependencyObject parent)
      {
         for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
         {
            DependencyObject child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
            if (child is UserControl && ((UserControl)child).DataContext == this)
               return (UserControl)child;
            FrameworkElement found = FindView(child);
            if (found != null)
               return found;
         }
         return null;
      }

      public void GridViewClicked()
      {
         // The splitter row is set to 0 and disabled, so the grid alone fills the area.
         ExpanderRowHeight = new GridLength(0.0);
         SplitterEnabled = false;
         GraphRowHeight = new GridLength(0.0);
         // The minimum has to be zeroed as well, because a 0-size row with MinHeight 180 would
         // still take 180 px.
         GraphRowMinHeight = 0.0;
         GridRowHeight = new GridLength(1, GridUnitType.Star);
         GridRowMinHeight = 40.0;
         GraphColWidth = new GridLength(0.0);
         GraphMinColWidth = 0.0;
         GridColWidth = new GridLength(1, GridUnitType.Star);
         GridMinColWidth = 180.0;

         // All three flags are saved so that GetLogFileViewOptions, which lets the last true flag
         // win, finds exactly one true value next time.
         SaveSettingToDB("TimeSeries_TableView", true);
         SaveSettingToDB("TimeSeries_GraphView", false);
         SaveSettingToDB("TimeSeries_SplitView", false);

         // Only the two flags that just became false are notified; unlike the other two layouts,
         // this one raises no ViewOptionsChanged.
         OnPropertyChanged("GraphView");
         OnPropertyChanged("SplitView");
      }
      public void GraphViewClicked()
      {
         // Mirror image of the table-only layout: the grid row and column are set to 0 with 0
         // minimums, and the graph takes all the space with 180 px minimums.
         ExpanderRowHeight = new GridLength(0.0);
         SplitterEnabled = false;
         GridRowHeight = new GridLength(0.0);
         GridRowMinHeight = 0.0;
         GraphRowHeight = new GridLength(1, GridUnitType.Star);
         GraphRowMinHeight = 180.0;
         GridColWidth = new GridLength(0.0);
         GridMinColWidth = 0.0;
         GraphColWidth = new GridLength(1, GridUnitType.Star);
         GraphMinColWidth = 180.0;

         SaveSettingToDB("TimeSeries_TableView", false);
         SaveSettingToDB("TimeSeries_GraphView", true);
         SaveSettingToDB("TimeSeries_SplitView", false);

         OnPropertyChanged("TableView");
         OnPropertyChanged("SplitView");

         // need to update graph
         if (ViewOptionsChanged != null)
            ViewOptionsChanged(this, null);
      }
      public void GridGraphViewClicked()
      {
         // The splitter comes back at 5 px, and the four areas return to the Prev sizes rather
         // than to the 3:2 defaults from the field initializers.
         ExpanderRowHeight = new GridLength(5);
         SplitterEnabled = true;
         GraphRowHeight = PrevGraphRowHeight;
         GraphRowMinHeight = 180.0;
         GridRowHeight = PrevGridRowHeight;
         GridRowMinHeight = 40;
         GraphColWidth = PrevGraphColWidth;
         GraphMinColWidth = 180.0;
         GridColWidth = PrevGridColWidth;
         GridMinColWidth = 180.0;
         
         SaveSettingToDB("TimeSeries_TableView", false);
         SaveSettingToDB("TimeSeries_GraphView", false);
         SaveSettingToDB("TimeSeries_SplitView", true);

         OnPropertyChanged("SplitView");
         OnPropertyChanged("TableView");
         OnPropertyChanged("GraphView");

         // need to update graph
         if (ViewOptionsChanged != null)
            ViewOptionsChanged(this, null);
      }

      /// <summary>
      /// Parameters with a null Param are skipped, and their DisplayOnGrid is left unchanged. Every
      /// other parameter is reset and then marked when DisplayedParametersRepository allows its
      /// category for this profile kind, or when its name equals the calibration notes string.
      /// </summary>
      protected ObservableCollection<ParameterViewModel> GetTableParameters()
      {
          ObservableCollection<ParameterViewModel> parametersToTable = new ObservableCollection<ParameterViewModel>();
          if( AllParameters != null )
          {
              foreach( var parameter in AllParameters )
              {
                  if( parameter.Param != null )
                  {
                      parameter.DisplayOnGrid = false;
                      if ( DisplayedParametersRepository.ShowOnTable( parameter.Category, IsDepthProfile ) || String.Compare( parameter.Name, UIStrings.Calibration_Notes ) == 0 )
                      {
                          parameter.DisplayOnGrid = true;
                          parametersToTable.Add(parameter);
                      }
                  }
              }

              // This makes sure that at least one parameter is displayed (the notes column alone does not count)
              if( parametersToTable.All( p => String.Compare( p.Name, UIStrings.Calibration_Notes ) == 0 ) )
              {
                  // Fallback for a list that is empty or contains only the notes column, since All
                  // is true for an empty sequence. Every parameter with a Param is then marked,
                  // and the AllParameters instance itself is returned, including any entries with
                  // a null Param.
                  foreach( var parameter in AllParameters )
                  {
                     if( parameter.Param != null )
                     {
                         parameter.DisplayOnGrid = true;
                     }
                  }

                  parametersToTable = AllParameters;
              }
          }

          return parametersToTable;
      }

      /// <summary>
      /// Same selection pattern as the table list, using ShowOnGraph and DisplayOnGraph, with no
      /// calibration-notes exception.
      /// </summary>
      protected ObservableCollection<ParameterViewModel> GetGraphParameters()
      {
          ObservableCollection<ParameterViewModel> parametersToGraph = new ObservableCollection<ParameterViewModel>();
          if( AllParameters != null )
          {
              for( int i = 0; i < AllParameters.Count; i++ )
              {
                  if( AllParameters[i].Param != null )
                  {
                      AllParameters[i].DisplayOnGraph = false;
                      if( DisplayedParametersRepository.ShowOnGraph( AllParameters[i].Category, IsDepthProfile ))
                      {
                          AllParameters[i].DisplayOnGraph = true;
                          parametersToGraph.Add( AllParameters[i]);
                      }

                      // The colour is assigned to every parameter with a Param, shown or not,
                      // based on its category and its position in AllParameters, so a parameter
                      // keeps the same colour when it is toggled later.
                      AllParameters[i].LineColor = Code.Utility.GetLineColor( AllParameters[i].Category, i );
                  }
              }

              // This makes sure that at least one parameter is displayed
              if( parametersToGraph.Count == 0 )
              {
                  for( int i = 0; i < AllParameters.Count; i++ )
                  {
                      // i <= 5 limits the fallback to positions 0 through 5, so at most six
                      // parameters are shown. For example, with ten parameters and none allowed,
                      // positions 0 to 5 are added, minus any whose Param is null.
                      if( AllParameters[i].Param != null && i <= 5 )
                      {
                          AllParameters[i].DisplayOnGraph = true;
                          parametersToGraph.Add( AllParameters[i]);
                      }
                  }
              }
          }

          return parametersToGraph;
      }

      /// <summary>
      /// Orders the graph list in two groups. Parameters that are also in ParameterTableList come
      /// first, sorted by ParameterViewModelColComparer on ColIndex. The rest follow, sorted by
      /// ParameterViewModelNameComparer.
      /// </summary>
      protected ObservableCollection<ParameterViewModel> CustomSort(ObservableCollection<ParameterViewModel> parametersToGraph)
      {
         List<ParameterViewModel> paramsInDB = new List<ParameterViewModel>();
         List<ParameterViewModel> paramsNotInDB = new List<ParameterViewModel>();
         try
         {
            //Reorder the parameters
            string tabName = "TimeSeries";
            if (IsDepthProfile)
            {
               tabName = "DepthProfile";
            }

            int taggedIndex = 0;
            foreach (ParameterViewModel sortedItem in parametersToGraph)
            {
               if ( ParameterTableList.Contains(sortedItem) )
               {
                  // The stored key is built from the category, not the ID, so parameters that
                  // share a category get the same stored column index.
                  if (SettingExists(String.Format("{0}_{1}_{2}", "ColumnOrder", tabName, sortedItem.Category)))
                  {
                     sortedItem.ColIndex = Int32.Parse(GetSettingFromDB(String.Format("{0}_{1}_{2}", "ColumnOrder", tabName, sortedItem.Category)));
                  }
                  else
                  {
                     // Without a stored index, the position in the incoming list is offset by 100.
                     // For example, the third item (taggedIndex 2) gets 102, so new columns sort
                     // after small stored indexes.
                     sortedItem.ColIndex = 100 + taggedIndex;
                  }
                  paramsInDB.Add(sortedItem);
               }
               else
               {
                  paramsNotInDB.Add(sortedItem);
               }
               // The counter advances for every item, including those outside the table list, so
               // offsets follow the input order.
               taggedIndex++;
            }

            ParameterViewModelColComparer paramColComparer = new ParameterViewModelColComparer();
            paramsInDB.Sort(paramColComparer);

            ParameterViewModelNameComparer paramNameComparer = new ParameterViewModelNameComparer();
            paramsNotInDB.Sort(paramNameComparer);
            foreach (ParameterViewModel param in paramsNotInDB)
            {
               paramsInDB.Add(param);
            }
         }
         catch (Exception e)
         {
            // A failure here, such as Int32.Parse on a non-numeric stored value, shows the message
            // and returns whatever was collected before the failure, unsorted.
            MessageBox.Show(e.Message);
         }


         return new ObservableCollection<ParameterViewModel>(paramsInDB);
      }

      private void GetLogFileViewOptions()
      {
         // Each preference is loaded only if it was stored, and it is assigned through its
         // property, so it is saved and notified again. Enum.Parse or Boolean.Parse on bad stored
         // text throws and is not caught here, so the exception leaves Initialize.
         if (SettingExists("TimeSeries_LineThickness"))
         {
            LineThickness = (MonitoringViewModel.LineThicknessEnum)Enum.Parse(typeof(MonitoringViewModel.LineThicknessEnum), GetSettingFromDB("TimeSeries_LineThickness"));
         }

         if (SettingExists("TimeSeries_TextSize"))
         {
            TextSize = (MonitoringViewModel.TextSizeEnum)Enum.Parse(typeof(MonitoringViewModel.TextSizeEnum), GetSettingFromDB("TimeSeries_TextSize"));
         }

         if (SettingExists("TimeSeries_ShowSymbols"))
         {
            ShowSymbols = Boolean.Parse(GetSettingFromDB("TimeSeries_ShowSymbols"));
         }

         if (SettingExists("TimeSeries_ShowGrid"))
         {
            ShowGrid = Boolean.Parse(GetSettingFromDB("TimeSeries_ShowGrid"));
         }

         // read from DB
         if (SettingExists("TimeSeries_SplitView"))
         {
            // The mode flags are applied in the order split, graph, table, and each setter only
            // acts on true, so if several were stored as true, table wins over graph and graph
            // wins over split.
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
     }

      #endregion
      private void InitViewOptions()
      {
         // The shared dialog model is refilled before every display, so options abandoned by a
         // cancel are overwritten with the current values next time.
         _viewOptionsVM.AllParameters = AllParameters;
         _viewOptionsVM.LineThickness = LineThickness;
         _viewOptionsVM.ShowGrid = ShowGrid;
         _viewOptionsVM.ShowSymbols = ShowSymbols;
         _viewOptionsVM.TextSize = TextSize;
      }

      /// <summary>
      /// Rebuilds the export dialog's two lists from the stored ColumnOrder_Export_&lt;ID&gt;
      /// values, shows the dialog, then saves the choices and exports the global log path.
      /// </summary>
      private void ShowExportSettingsPopup()
      {
         if (AvailableParameters == null)
         {
            AvailableParameters = new List<ParameterViewModel>();
         }

         _exportSettingsVM.AllParameters = new ObservableCollection<ParameterViewModel>();
         _exportSettingsVM.AvailableParameters = new List<ParameterViewModel>();

         bool isViperExported = false;
         foreach (ParameterViewModel param in AllParameters)
         {
            StringBuilder setting = new StringBuilder();
            setting.AppendFormat("{0}_{1}", "ColumnOrder_Export", param.ID);
            if (SettingExists(setting.ToString()))
            {
               string indexInExport = GetSettingFromDB(setting.ToString());
               // A parameter with the not-selected marker goes to the available list; any other
               // stored value is its export position.
               if (indexInExport == PARAM_NOT_SELECTED_INDEX_VALUE)
               {
                  _exportSettingsVM.AvailableParameters.Add(param);
               }
               else
               {
                  // Convert.ToByte throws on text that is not a number from 0 to 255, and nothing
                  // in this method catches it.
                  param.IndexInExportList = Convert.ToByte(indexInExport);
                  _exportSettingsVM.AllParameters.Add(param);
               }
               isViperExported = true;
            }
            else
            {
                // A parameter with no stored entry is placed in the export list with whatever
                // IndexInExportList it already holds.
                _exportSettingsVM.AllParameters.Add(param);
            }
         }
         // The flag is true once any parameter has a stored entry. If none do, every parameter is
         // numbered 1, 2, 3 and so on in AllParameters order and the list is not sorted; otherwise
         // the export list is sorted with ParameterExportOrderComparer.
         if (!isViperExported)
         {
            byte index = 1;
            foreach (ParameterViewModel param1 in AllParameters)
            {
               param1.IndexInExportList = index;
               index++;
            }
            
         }
         else
         {
            var sorter = new ParameterExportOrderComparer();
            var paramsSorted = _exportSettingsVM.AllParameters.ToList();
            paramsSorted.Sort(sorter);
            _exportSettingsVM.AllParameters = new ObservableCollection<ParameterViewModel>(paramsSorted);
         }

         if (SettingExists(KEY_EXCLUDEMETADATA))
         {
            _exportSettingsVM.ExcludeMetaData = Convert.ToBoolean(GetSettingFromDB(KEY_EXCLUDEMETADATA));
         }

         // result.Value throws InvalidOperationException if the dialog service returns null rather
         // than true or false.
         bool? result = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, _exportSettingsVM);
         if (result.Value)
         {
            StringBuilder setting = new StringBuilder();
            foreach (var viewmodel in _exportSettingsVM.AllParameters)
            {
               setting = new StringBuilder();
               setting.AppendFormat("{0}_{1}", "ColumnOrder_Export", viewmodel.ID);
               // Saving every index and every -1 marker means the next opening sees stored entries
               // for all listed parameters and takes the sorted branch.
               SaveSettingToDB(setting.ToString(), viewmodel.IndexInExportList);
            }
            foreach (var viewmodel in _exportSettingsVM.AvailableParameters)
            {
               setting = new StringBuilder();
               setting.AppendFormat("{0}_{1}", "ColumnOrder_Export", viewmodel.ID);
               SaveSettingToDB(setting.ToString(), PARAM_NOT_SELECTED_INDEX_VALUE);
            }
            SaveSettingToDB(KEY_EXCLUDEMETADATA, _exportSettingsVM.ExcludeMetaData);
            String logFileName  = "";
            try
            {
                logFileName = GlobalSettings.Instance.LogFilePath;
                // The export reads the global log path, not _logFile, together with the
                // exclude-metadata flag that was just saved.
                ExportData.ExportLogFile( GlobalSettings.Instance.LogFilePath, _exportSettingsVM.ExcludeMetaData );
            }
            catch( Exception ex )
            {
                // Marshalled to the main window's dispatcher so the popup and the error log run on
                // the UI thread; the file name line is added only when the path had been read
                // before the failure.
                GlobalSettings.Instance.MainWindow.Dispatcher.Invoke( new Action(() =>
                {
                    string detailedDisplayMsg = UIStrings.Overview_Error + " : " + UIStrings.Logging_SaveLog;
                    MainWindowViewModel.ShowBlockingPopupMessage( ExceptionTypes.Error, UIStrings.ExceptionTitle_Error, detailedDisplayMsg );
                    StringBuilder logMessage = new StringBuilder();
                    logMessage.AppendLine("Error outputting data file");
                    if (!String.IsNullOrEmpty(logFileName))
                    {
                        logMessage.AppendFormat("FileName: {0}\n", GlobalSettings.Instance.LogFilePath);
                    }
                    logMessage.AppendLine(ex.Message);
                    Logger.Error(logMessage.ToString());
                }));
            }
         }
      }
      
      /// <summary>
      /// On acceptance, copies the dialog's graph options back through their setters, which saves
      /// them. It then rebuilds both lists from each parameter's DisplayOnGrid and DisplayOnGraph
      /// flags, saves scale settings and refreshes the data. On cancel, it restores each parameter
      /// from the snapshot taken before the dialog opened.
      /// </summary>
      private void ShowViewOptionsPopup()
      {
         // Need to create a new copy of the list because if we don't and the 
         // user cancels any changes made to the parameters we will not have
         // the list to reset the original values

         ObservableCollection<OptionsParameterViewModel> allOptionsParamVM = new ObservableCollection<OptionsParameterViewModel>();
         foreach(ParameterViewModel param in AllParameters)
         {
            // Snapshots are taken in AllParameters order, and the cancel branch pairs them back to
            // parameters by that same position.
            allOptionsParamVM.Add(new OptionsParameterViewModel(param));
         }

         InitViewOptions();

         bool? result = _dialogService.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, _viewOptionsVM);
         if( result.Value )
         {
            try
            {
               LineThickness = _viewOptionsVM.LineThickness;
               ShowSymbols = _viewOptionsVM.ShowSymbols;
               ShowGrid = _viewOptionsVM.ShowGrid;
               TextSize = _viewOptionsVM.TextSize;
               ObservableCollection<ParameterViewModel> newParamTable = new ObservableCollection<ParameterViewModel>();
               ObservableCollection<ParameterViewModel> newParamGraph = new ObservableCollection<ParameterViewModel>();

               // The new lists keep AllParameters order; the graph list is then reordered by
               // CustomSort.
               foreach (ParameterViewModel param in AllParameters)
               {
                  if (param.DisplayOnGrid)
                  {
                     newParamTable.Add(param);
                  }
                  if (param.DisplayOnGraph)
                  {
                     newParamGraph.Add(param);
                  }
                  // Save Settings
                  string settingName = String.Format("{0}_{1}", "AutoScale", param.ID);
                  // AutoScale is saved for every parameter, but the max and min scale values are
                  // saved only when ManualScale is set, so stored limits stay unchanged otherwise.
                  SaveSettingToDB(settingName, param.AutoScale.ToString());

                  if( param.ManualScale )
                  {
                      settingName = String.Format("{0}_{1}", "MaxScale", param.ID);
                      SaveSettingToDB(settingName, param.MaxYScale.ToString());

                      settingName = String.Format("{0}_{1}", "MinScale", param.ID);
                      SaveSettingToDB(settingName, param.MinYScale.ToString());
                  }
               }
               // update the lists
               ParameterTableList = newParamTable;
               // ParameterTableList must be replaced first, because CustomSort decides the
               // column-ordered group by testing membership in the table list.
               ParameterGraphList = CustomSort(newParamGraph);

               //Update the data arrays too so GraphControl will refresh
               if (CurDataArray == null)
               {
                  CurDataArray = new ObservableCollection<List<DataPoint>>();
               }
               // The existing collection is cleared and refilled instead of replaced, so the graph
               // control bound to it sees the change through collection events.
               CurDataArray.Clear();
               ObservableCollection<List<DataPoint>> tempData = new ObservableCollection<List<DataPoint>>(CreateDataArray(ParameterTableList));
               if (tempData != null && tempData.Count > 0)
               {           
                  for (int i = 0; i < tempData.Count; i++)
                  {
                     CurDataArray.Add(tempData[i]);
                  }
               }

               //Refresh UI
               OnPropertyChanged("ParameterTableList");
               OnPropertyChanged("ParameterGraphList");

               // need to update graph
               if (ViewOptionsChanged != null)
                  ViewOptionsChanged(this, null);


            }
            catch (Exception e)
            {
               // Any failure is shown in a message box, and assignments already made before it,
               // including saved options, stay in effect.
               MessageBox.Show(e.Message);
            }
         }
         else
         {
            
            var i = 0;
            foreach( var param in AllParameters)
            {
               // Each snapshot writes its saved values back into the parameter at the same
               // position, which undoes edits made in the dialog to the shared parameter objects.
               allOptionsParamVM[i].updateParameterViewModelProperties( param );
               i++;
            }
         }
      }

      private ObservableCollection<ParameterViewModel> CreateAllParameters()
      {
         // The param list can be generated using seqid, datatype, and filters.
         ParameterListViewModel paramList = new ParameterListViewModel();
            
         // Returns null rather than an empty collection when the filtered list is null.
         if (paramList.AllFilteredParameters != null)
         {
            return new ObservableCollection<ParameterViewModel>(paramList.AllFilteredParameters);
         }
         return null;
      }

      private ObservableCollection<List<DataPoint>> CreateDataArray(ObservableCollection<ParameterViewModel> paramList )
      {
         // Builds the display data for the given parameters through ExportData; both the initial
         // fill and the refresh after view options go through here.
         return ExportData.DisplayDataPointList( paramList );
      }

      private void SetParameterIndexes( ObservableCollection<ParameterViewModel> paramList )
      {
         // Numbering starts at 1 and follows collection order, e.g. three parameters get 1, 2, 3.
         // A byte wraps past 255, so a 256th parameter would get 0.
         byte index = 1;
         foreach (ParameterViewModel param in paramList)
         {
            param.IndexInParameterList = index;
            index++;
         }
      }
   }
}
