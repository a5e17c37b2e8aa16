/*
 * Holds one process-wide instance that gathers the application's shared state in one place. The
 * constructor runs once, on the first use of Instance, and reads only App.config. It gets the
 * named loggers, the client database connection string and the file, FTP and HTTP settings,
 * falling back to built-in values for missing keys. Initialize must be called afterwards to build
 * the repositories, the configuration parser and the device link; until then those properties are
 * null. Everything else is plain settable state shared by view models and helpers, and the
 * WPF-typed members are stored in untyped fields.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.ComModule;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Garlavia.Sollerix.Zenrator.Config.Util;
using Garlavia.Sollerix.Zenrator.ConfigSQLiteParser;
using log4net;

namespace Garlavia.Sollerix.Zenrator.Client.Settings
{
    /// <summary>
    /// The application's shared state: configuration read from App.config, the loggers, the
    /// repositories of the client database, the device link and the state of the current session.
    /// </summary>
    public sealed class GlobalSettings
    {
        /// <summary>Name of the client database's connection string in App.config.</summary>
        public const string ClientDBConnectionName = "ClientDB";

        /// <summary>
        /// Created when the class is first used; the private constructor keeps it the only
        /// instance.
        /// </summary>
        private static readonly GlobalSettings _instance = new GlobalSettings();

        public static GlobalSettings Instance { get { return _instance; } }

        private GlobalSettings()
        {
            // Each logger is fetched by name, so its output follows the log4net configuration for
            // that name.
            ClientLogger = LogManager.GetLogger("Client");
            HEPICmdLogger = LogManager.GetLogger("HEPICmd");
            CalibrationLogger = LogManager.GetLogger("Calibration");
            CommModuleLogger = LogManager.GetLogger("CommModule");
            DeviceLogger = LogManager.GetLogger("Device");
            LogFileLogger = LogManager.GetLogger("LogFile");
            LoggingLogger = LogManager.GetLogger("Logging");
            MonitoringLogger = LogManager.GetLogger("Monitoring");
            OverviewLogger = LogManager.GetLogger("Overview");
            RealtimeLogger = LogManager.GetLogger("Realtime");
            SensorsLogger = LogManager.GetLogger("Sensors");
            SettingsLogger = LogManager.GetLogger("Settings");
            UpdateFirmwareLogger = LogManager.GetLogger("UpdateFirmware");

            // Looked up by ClientDBConnectionName, and every repository built in Initialize uses
            // this string.
            DefaultConnectionString = CnnStringRetreiver.GetConnectionString(ClientDBConnectionName);
            FirmwareFilePath = SettingOr("FirmwareFilePath", "Firmware");
            HcffFilePath = SettingOr("HcffFilePath", "HCFF");
            // Port and Timeout go through int.Parse, so a setting that is not a number throws here
            // and makes the first use of Instance fail.
            FTPElement = new TFTPElement
            {
                IP = SettingOr("FTPServer", "127.0.0.1"),
                Port = int.Parse(SettingOr("FTPPort", "21")),
                Username = SettingOr("FTPUsername", "anonymous"),
                Password = SettingOr("FTPPassword", ""),
                Timeout = int.Parse(SettingOr("FTPTimeout", "2"))
            };
            HttpDetails = new HTTPInfo
            {
                ServerAddress = SettingOr("HttpServerAddress", "http://127.0.0.1:8000/"),
                ServerPath = SettingOr("HttpServerPath", "updates")
            };
            // These collections start empty rather than null, so code that reads them before
            // Initialize, or before any device appears, can iterate them.
            ProtectedFeatures = new List<ProtectedFeature>();
            AttachedDevices = new ObservableCollection<DeviceViewModel>();
            ExportParameters = new List<ParameterViewModel>();
            // The session starts at user access. FilterTParamList in ParameterRepository keeps
            // only the parameters whose access configuration is at or below this level.
            AccessLevel = AccessConfiguration.UserAccess;
        }

        private static string SettingOr(string key, string fallback)
        {
            // The fallback applies only when the key lookup returns null.
            string value = CnnStringRetreiver.GetKeyValue(key);
            return value ?? fallback;
        }

        /// <summary>
        /// Builds what the application needs from the client database and the configuration
        /// database: the repositories, the protected features, the configuration parser (in the
        /// given language column) and the device link.
        /// </summary>
        public void Initialize(int languageColumn)
        {
            // All four repositories share the connection string read in the constructor, so
            // changing DefaultConnectionString before this call points them elsewhere. Calling
            // Initialize again replaces every object built here with a new one.
            UsersRepo = new UserRepository(DefaultConnectionString);
            OfficeRepo = new OfficeRepository(DefaultConnectionString);
            LocationRepo = new LocationRepository(DefaultConnectionString);
            ProtectedFeaturesRepo = new ProtectedFeaturesRepository(DefaultConnectionString);
            // Replaces the empty list created by the constructor with the repository's list.
            ProtectedFeatures = ProtectedFeaturesRepo.ProtectedFeatures;
            // languageColumn is handed to the parser as it is. The filtered parameter lists in
            // ParameterRepository read their parameters through this parser.
            ConfigParser = new Parser(languageColumn);
            // ParameterRepository treats a null HepiCom as no device link and returns null for the
            // device's parameters.
            HepiCom = new HEPICom();
        }

        #region Loggers
        public ILog ClientLogger { get; private set; }
        public ILog HEPICmdLogger { get; private set; }
        public ILog CalibrationLogger { get; private set; }
        public ILog CommModuleLogger { get; private set; }
        public ILog DeviceLogger { get; private set; }
        public ILog LogFileLogger { get; private set; }
        public ILog LoggingLogger { get; private set; }
        public ILog MonitoringLogger { get; private set; }
        public ILog OverviewLogger { get; private set; }
        public ILog RealtimeLogger { get; private set; }
        public ILog SensorsLogger { get; private set; }
        public ILog SettingsLogger { get; private set; }
        public ILog UpdateFirmwareLogger { get; private set; }
        #endregion

        #region Configuration and repositories
        public string DefaultConnectionString { get; set; }
        public Parser ConfigParser { get; set; }
        public HEPICom HepiCom { get; set; }
        public UserRepository UsersRepo { get; set; }
        public OfficeRepository OfficeRepo { get; set; }
        public LocationRepository LocationRepo { get; set; }
        public ProtectedFeaturesRepository ProtectedFeaturesRepo { get; set; }
        public List<ProtectedFeature> ProtectedFeatures { get; set; }
        public TFTPElement FTPElement { get; set; }
        public HTTPInfo HttpDetails { get; set; }
        public string FirmwareFilePath { get; set; }
        public string HcffFilePath { get; set; }
        #endregion

        // The two WPF-typed members are kept in object fields: a field's type is loaded with its
        // class, and the tests run GlobalSettings under Mono, which has no WPF.
        private object _mainWindow;
        private object _exportParamsListView;

        #region Main window
        public Window MainWindow
        {
            // Cast back on read; a null field reads as null.
            get { return (Window)_mainWindow; }
            set { _mainWindow = value; }
        }
        public MainWindowViewModel MasterViewModel { get; set; }
        public SystemUpdateViewModel SystemUpdateVM { get; set; }
        #endregion

        #region Login and session
        public bool LoggedIn { get; set; }
        public AccessConfiguration AccessLevel { get; set; }
        public string CurrentUser { get; set; }
        public string CurrentOffice { get; set; }
        public string CurrentOfficeDetail { get; set; }
        public string CurrentLocation { get; set; }
        public string CurrentLocationDetail { get; set; }
        public bool AMPMTimeFormat { get; set; }
        #endregion

        #region Device state
        public DeviceViewModel CurrentDevice { get; set; }
        /// <summary>
        /// Derived from CurrentDevice rather than stored, so it cannot disagree with it.
        /// </summary>
        public bool IsCurrentDevice { get { return CurrentDevice != null; } }
        /// <summary>
        /// ParameterRepository asks the device for its parameters only when this is true and
        /// HepiCom is set.
        /// </summary>
        public bool IsConnectedToDevice { get; set; }
        public DeviceTypeEnum ConnectedDeviceType { get; set; }
        public bool CommunicatingWithConnectedDevice { get; set; }
        public bool SondeInBootloaderMode { get; set; }
        public bool UIUpdatingFirmware { get; set; }
        public bool MinimizeCommunicationToDevice { get; set; }
        public int ErrorCount { get; set; }
        public bool UpdateGroups { get; set; }
        public bool Calibrating { get; set; }
        public bool LiveMonitoring { get; set; }
        public bool EnablePreferences { get; set; }
        public bool SensorDisplayActive { get; set; }
        public bool SystemBusy { get; set; }
        /// <summary>
        /// MainWindow's device-change hook refreshes the start screen only while this is true and
        /// the start screen is the workspace.
        /// </summary>
        public bool HandleDeviceListChange { get; set; }
        /// <summary>
        /// An ObservableCollection, so bindings to it see devices being added and removed.
        /// </summary>
        public ObservableCollection<DeviceViewModel> AttachedDevices { get; set; }
        public SensorListViewModel SensorsList { get; set; }
        public CommModuleViewModel CurrentCommModule { get; set; }
        public THEPISystemFeatures SlaveFeatures { get; set; }
        public ushort CommModuleHEPIVersion { get; set; }
        public ushort SlaveHEPIVersion { get; set; }
        public ushort CommModuleMaxParameters { get; set; }
        public uint CommModuleUpTime { get; set; }
        public uint SlaveUpTime { get; set; }
        public int SlaveMeasurementInterval { get; set; }
        #endregion

        #region Log files and export
        public LogFile CurrentLog { get; set; }
        public bool CurrentLogChanged { get; set; }
        public string LogFilePath { get; set; }
        public List<ParameterViewModel> ExportParameters { get; set; }
        public System.Windows.Controls.ListView ExportParamsListView
        {
            // Like MainWindow, cast back from the untyped field on read.
            get { return (System.Windows.Controls.ListView)_exportParamsListView; }
            set { _exportParamsListView = value; }
        }
        public List<MergedParameters> AllMergedParameters { get; set; }
        #endregion

        #region Updates
        public string AlvoviaUpdateFileName { get; set; }
        public string HcffUpdateFileName { get; set; }
        #endregion
    }
}
