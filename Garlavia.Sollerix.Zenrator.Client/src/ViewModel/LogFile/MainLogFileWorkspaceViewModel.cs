/*
 * Chooses and hosts the display view model for one log file. The constructor reads the file's log
 * type with the HLFF parser, then builds either a depth-profile view or a time-series view. It
 * gives that view the current device and makes it the Workspace. It then records the file as
 * opened in the log file repository. HepiVersion is read through to the chosen view's Log.
 */
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    public class MainLogFileWorkspaceViewModel : WorkspaceViewModel
    {
        /// <summary>
        /// Log type code compared with the parser's GetLogType result; every other code falls back
        /// to the time-series display.
        /// </summary>
        private const uint DEPTH_PROFILE_LOG_TYPE = 3;

        private WorkspaceViewModel _workspace = null;
        private LogFileDisplayViewModel _wsLogFileDisplay = null;

        public MainLogFileWorkspaceViewModel(Sonde.DeviceViewModel currentDevice, string logFile)
            : base(GlobalSettings.Instance.LogFileLogger)
        {
            // The file is opened and closed once here just to read its type, before the display
            // view model opens it again.
            if (IsDepthProfileLog(logFile))
            {
                _wsLogFileDisplay = new DepthProfileLogFileViewModel(logFile);
            }
            else
            {
                _wsLogFileDisplay = new TimeSeriesLogFileViewModel(logFile);
            }
            
            // The device is assigned after construction, so the display view model's constructor
            // cannot rely on CurrentDevice.
            _wsLogFileDisplay.CurrentDevice = currentDevice;

            Workspace = _wsLogFileDisplay;

            DataAccess.LogFileRepository.LogOpened(logFile);
        }

        /// <summary>
        /// The getter falls back to the display view model while no workspace has been set, so the
        /// property has a value even before the setter runs.
        /// </summary>
        public WorkspaceViewModel Workspace
        {
            get
            {
                if (_workspace == null)
                {
                    _workspace = _wsLogFileDisplay;
                }
                return _workspace;
            }
            set
            {
                _workspace = value;
                //also notify the workspace that there are new child view models available..
                OnPropertyChanged("Workspace");
            }
        }

        /// <summary>
        /// Needs _wsLogFileDisplay and its Log to be non-null, which holds once the constructor has
        /// finished.
        /// </summary>
        public string HepiVersion
        {
            get
            {
                return _wsLogFileDisplay.Log.HepiVersion;
            }
        }

        /// <summary>
        /// True only when the parser reports DEPTH_PROFILE_LOG_TYPE; the parser is closed on both
        /// outcomes before the result is returned.
        /// </summary>
        private bool IsDepthProfileLog(string logFile)
        {
            bool isDepthProfileLog = false;
            HLFFParser.LogFileParser parser = new HLFFParser.LogFileParser();
            parser.OpenLogFile(logFile);
            if (parser.GetLogType() == DEPTH_PROFILE_LOG_TYPE)
            {
                isDepthProfileLog = true;
            }
            parser.CloseLogFile();
            return isDepthProfileLog;
        }
    }
}
