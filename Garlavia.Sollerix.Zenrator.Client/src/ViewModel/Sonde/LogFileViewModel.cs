/*
 * Presents one LogFile for list and overview screens, and copies log files to .hlf files on disk.
 * Instance properties read and write the wrapped LogFile with no change notification. Some of them
 * turn its status and dates into visibility flags, culture-formatted date strings and countdown
 * messages, measured against the time returned by HepiCom.GetSystemDateTime. The static Transfer
 * and TransferMultiple ask the user for a target, turn each log name into a legal file name and
 * build a unique name in the chosen folder. They call DisableSystem for the current device type
 * before the TransferringLogFileViewModel dialogs run and EnableSystem afterwards, and they
 * remember the folder in the TransferLogFilePath setting.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    using Code;
    using ConfigFile;
    using Garlavia.Sollerix.HEPI;
    using Service;
    using Settings;
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.IO;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Forms;
    using ViewModel.Common;
    using View.Common;
    using View;

    /// <summary>
    /// Declares no base type or interface, so setting a property here raises no change
    /// notification; bound views see new values only when they read again.
    /// </summary>
    public class LogFileViewModel 
    {
        #region Constants and Readonly Values

        /// <summary>
        /// Extension of all log files (*.hlf)
        /// </summary>
        private const string LogExt = ".hlf";


        #endregion

        #region Constructors

        /// <summary>
        /// Starts with an empty LogFile so that the forwarding properties have a model to use.
        /// </summary>
        public LogFileViewModel()
        {
            _logFile = new LogFile();
        }

        /// <summary>
        /// Keeps the caller's object as given. If it is null, only Name, NextMeasurementMsg,
        /// StartDate and EndDate check for that; the other accessors use _logFile directly.
        /// </summary>
        public LogFileViewModel(LogFile log)
        {
            _logFile = log;
        }

        #endregion

        #region Read-only Properties

        public LogStatusEnum Status
        {
            get { return _logFile.Status; }
            set
            {
                _logFile.Status = value;
            }
        }

        /// <summary>
        /// Returns an empty string for a null log without creating one, unlike StartDate and
        /// EndDate.
        /// </summary>
        public string Name
        {
            get
            {
                if (_logFile == null)
                {
                    return string.Empty;
                }
                return _logFile.Name;
            }
            set { _logFile.Name = value; }
        }

        public string Username 
        {
            get { return _logFile.Username; }
            set { _logFile.Username = value; }
        }


        public string OfficeName 
        {
            get { return _logFile.OfficeName; }
            set { _logFile.OfficeName = value; }
        }

        public string OfficeDetail 
        {
            get { return _logFile.OfficeDetail; }
            set { _logFile.OfficeDetail = value; }
        }

        public string LocationName 
        {
            get { return _logFile.LocationName; }
            set { _logFile.LocationName = value; }
        }

        public string LocationDetail 
        {
            get { return _logFile.LocationDetail; }
            set { _logFile.LocationDetail = value; }
        }

        /// <summary>
        /// Each of the three visibility properties is Visible only for its own status and Hidden
        /// otherwise, so at most one shows at a time. Hidden items still take up their layout
        /// space.
        /// </summary>
        public Visibility ScheduledLoggingVisibility
        {
            get
            {
                if (Status == LogStatusEnum.Scheduled)
                {
                    return Visibility.Visible;
                }
                    return Visibility.Hidden;
            }
        }

        public Visibility CurrentlyLoggingVisibility
        {
            get
            {
                if (Status == LogStatusEnum.CurrentlyLogging)
                {
                    return Visibility.Visible;
                }
                    return Visibility.Hidden;
            }
        }

        public Visibility FinishedLoggingVisibility
        {
            get
            {
                if (Status == LogStatusEnum.FinishedLogging)
                {
                    return Visibility.Visible;
                }
                    return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Counts down to StartDate from HepiCom.GetSystemDateTime, which is queried on every read.
        /// A start already past gives an empty string. Otherwise the unit steps up from seconds to
        /// minutes, hours and days, using the singular text for values below two units. For
        /// example, 90 s is 1.5 minutes and gives the one-minute text, and 150 minutes is 2.5
        /// hours, which the int cast cuts to 2 hours.
        /// </summary>
        public string LoggingWillBeginMsg
        {
            get 
            {
                DateTime dt = GlobalSettings.Instance.HepiCom.GetSystemDateTime();
                TimeSpan diff = StartDate.Subtract(dt);
                if (diff.TotalSeconds < 0)
                {
                    return string.Empty;
                }
                
                if (diff.TotalSeconds < 60)
                {
                    // Under a minute, this reuses the next-measurement seconds text with the
                    // seconds rounded, so 45.6 s shows 46.
                    return String.Format(UIStrings.Logging_NextMeasurementInSeconds, Math.Round(diff.TotalSeconds, 0));
                }
                
                if (diff.TotalMinutes < 2)
                {
                    return UIStrings.Overview_LoggingBegin1Minute;
                }
                
                if (diff.TotalMinutes < 60)
                {
                    return String.Format(UIStrings.Overview_LoggingBeginMinutes, (int)diff.TotalMinutes);
                }
                
                if (diff.TotalHours < 2)
                {
                    return UIStrings.Overview_LoggingBegin1Hour;
                }
                
                if (diff.TotalHours < 24)
                {
                    return String.Format(UIStrings.Overview_LoggingBeginHours, (int)diff.TotalHours);
                }
                
                if (diff.TotalDays < 2)
                {
                    return UIStrings.Overview_LoggingBegin1Day;
                }
                
                return String.Format(UIStrings.Overview_LoggingBeginDays, (int)diff.TotalDays);
            }
        }

        /// <summary>
        /// The same countdown as LoggingWillBeginMsg, but towards the log's NextMeasurement and
        /// only in seconds or minutes. From 60 s upward the minutes go through Math.Round's default
        /// half-to-even rounding, so 150 s (2.5 min) shows 2 and 210 s (3.5 min) shows 4. Both
        /// remaining branches format the same minutes text.
        /// </summary>
        public string NextMeasurementMsg
        {
            get
            {
                if (_logFile == null)
                {
                    return string.Empty;
                }

                DateTime dt = GlobalSettings.Instance.HepiCom.GetSystemDateTime();
                TimeSpan diff = _logFile.NextMeasurement.Subtract(dt);
                if (diff.TotalSeconds < 0)
                {
                    return string.Empty;
                }
                
                if (diff.TotalSeconds < 60)
                {
                    return String.Format(UIStrings.Logging_NextMeasurementInSeconds, Math.Round(diff.TotalSeconds, 0));
                }
                
                if (diff.TotalMinutes < 2)
                {
                    return String.Format(UIStrings.Logging_NextMeasurementInMinutes, Math.Round(diff.TotalMinutes, 0));
                }
          
                return String.Format(UIStrings.Logging_NextMeasurementInMinutes, Math.Round(diff.TotalMinutes, 0));
            }
        }

        public DateTime StartDate
        {
            get
            {
                // Creates an empty LogFile when none is held, so this getter does not throw for a
                // null log; the setter writes to _logFile directly.
                if (_logFile == null)
                {
                    _logFile = new LogFile();
                }
                return _logFile.StartDate; 
            }
            set { _logFile.StartDate = value;}
        }

        public string StartDateTimeLocalString
        {
            get
            {
                // Full date and time in the user's current culture, whereas StartDateLocalString
                // uses only the short date pattern "d". The EndDate strings follow the same split.
                return this.StartDate.ToString(CultureInfo.CurrentCulture);
            }
        }

        public string StartDateLocalString
        {
            get
            {
                DateTime dt = this.StartDate;

                return dt.ToString("d", CultureInfo.CurrentCulture);
            }
        }

        public DateTime EndDate
        {
            get
            {
                if (_logFile == null)
                {
                    _logFile = new LogFile();
                }
                    
                return _logFile.EndDate;
            }
            set { _logFile.EndDate  = value;}
        }

        public string EndDateTimeLocalString
        {
            get
            {
                return this.EndDate.ToString(CultureInfo.CurrentCulture);
            }
        }

        public string EndDateLocalString
        {
            get
            {
                var dt = this.EndDate;

                return dt.ToString("d", CultureInfo.CurrentCulture);
            }
        }

        /// <summary>
        /// Plain auto-properties held only in this view model, not in the LogFile.
        /// </summary>
        public bool IsSelected { get; set; }
        
        public ushort Index { get; set; }

        public string LogCompletedMsg
        {
            // EndDate is passed as a DateTime, so its shape comes from the placeholder's format in
            // the resource string, or else from the current culture's default.
            get { return string.Format(UIStrings.Logging_LogCompletedOn, EndDate); }
        }

        #endregion // Read-only Properties

        #region Public Properties

        public uint FileSize
        {
            get { return _logFile.FileSize; }
            set { _logFile.FileSize = value; }
        }

        public ushort LogTagIndex
        {
            get { return _logFile.LogTagIndex; }
            set
            {
                // Writes only when the value differs. With no notification here, the check only
                // skips a redundant assignment.
                if (_logFile.LogTagIndex != value)
                {
                    _logFile.LogTagIndex = value;
                }
            }
        }

        /// <summary>
        /// Replaces the wrapped object. A null assigned here leaves only the null-checking members
        /// usable until StartDate or EndDate recreate a LogFile.
        /// </summary>
        public LogFile Log
        {
            get { return _logFile; }
            set { _logFile = value; }
        }

        #endregion // Public Properties

        #region Public Methods

        /// <summary>
        /// Shows one save dialog for all the logs, listing their cleaned names, then transfers each
        /// log into the chosen folder one after another, each with its own progress dialog.
        /// </summary>
        public static void TransferMultiple(Collection<LogFile> logFiles)
        {
            IDialogService svc = ServiceLocator.Resolve<IDialogService>();
            SaveMultipleFilesViewModel saveMultipleFilesViewModel= new SaveMultipleFilesViewModel(UIStrings.FileSaveAs_SaveAs);
            saveMultipleFilesViewModel.Filter = "*.hlf";
            saveMultipleFilesViewModel.FilterName = UIStrings.FileAccess_LogFileSpecification;
            // Starts empty so that the length check below puts ", " only between entries, never
            // before the first one.
            saveMultipleFilesViewModel.FileNameList = String.Empty;

            foreach (LogFile log in logFiles)
            {
                if (saveMultipleFilesViewModel.FileNameList.Length > 0)
                {
                    saveMultipleFilesViewModel.FileNameList += ", ";
                }
                string name = LogFileViewModel.ReplaceIllegalCharacters(log.Name);
                saveMultipleFilesViewModel.FileNameList += Code.Utility.AppendHLFIfNeeded(name);
            }

            // The last folder used is offered as the starting path only if it still exists on
            // disk.
            if (saveMultipleFilesViewModel.SettingExists("TransferLogFilePath"))
            {
                String transferPath = saveMultipleFilesViewModel.GetSettingFromDB("TransferLogFilePath");
                if (Directory.Exists(transferPath))
                {
                    saveMultipleFilesViewModel.StartingPath = transferPath;
                }
            }

            if (svc.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, saveMultipleFilesViewModel) == true)
            {
                string folderPath = saveMultipleFilesViewModel.FilePath;
                // The dialog was accepted but no folder was chosen. Returning here, before
                // DisableSystem, means no matching enable call is needed.
                if (folderPath == null)
                {
                    return;
                }

                // Disabled once for the whole batch and re-enabled after the loop. The break below
                // leaves only the loop, so EnableSystem still runs.
                GlobalSettings.Instance.HepiCom.DisableSystem(GlobalSettings.Instance.CurrentDevice.DeviceType);

                foreach (LogFile log in logFiles)
                {
                    String filename = LogFileViewModel.ReplaceIllegalCharacters(log.Name);
                    // A log whose cleaned name is empty is skipped, so nothing is transferred for
                    // it.
                    if (!string.IsNullOrEmpty(filename))
                    {
                        TransferringLogFileViewModel transferringLogFileViewModel = new TransferringLogFileViewModel();
                            
                        filename = Code.Utility.AppendHLFIfNeeded(filename);
                        // The extension is stripped so that GetUniqueFileName receives the base
                        // name and LogExt as separate parts; its result is then joined to the
                        // folder.
                        string baseFilename = Path.GetFileNameWithoutExtension(filename);
                        filename = Code.Utility.GetUniqueFileName(folderPath, baseFilename, LogFileViewModel.LogExt);
                        string fullPath = Path.Combine(folderPath, filename);
                        transferringLogFileViewModel.TransferLogFile(log, fullPath);
                        transferringLogFileViewModel.DisplayName = UIStrings.Common_TransferDots;
                        // A false result from this progress dialog ends the batch, so any later
                        // logs are not transferred.
                        Nullable<bool> result = svc.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, transferringLogFileViewModel);
                        if (result.Value == false) break;
                        // The folder is saved again after each log whose dialog did not return
                        // false.
                        saveMultipleFilesViewModel.SaveSettingToDB("TransferLogFilePath", folderPath);
                    }
                }
                GlobalSettings.Instance.HepiCom.EnableSystem(GlobalSettings.Instance.CurrentDevice.DeviceType);
            }
        }


        /// <summary>
        /// Single-log variant that uses the Windows Forms SaveFileDialog. The
        /// OpenOrSaveFileViewModel is used here only to read and write the TransferLogFilePath
        /// setting and to hold StartingPath.
        /// </summary>
        public static void Transfer(LogFile log)
        {
            IDialogService svc = ServiceLocator.Resolve<IDialogService>();
            OpenOrSaveFileViewModel vm = new OpenOrSaveFileViewModel(UIStrings.FileSaveAs_SaveAs, UIStrings.Common_Save, false);
            // Suggests the cleaned log name and shows no overwrite prompt; the chosen name is
            // still passed through GetUniqueFileName before use.
            SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog
                                            {
                                                Filter = Code.Utility.HLF_FILTER_STRING,
                                                OverwritePrompt = false,
                                                FileName = ReplaceIllegalCharacters(log.Name)
                                            };

            if (vm.SettingExists("TransferLogFilePath"))
            {
                String transferPath = vm.GetSettingFromDB("TransferLogFilePath");
                if (Directory.Exists(transferPath))
                {
                    vm.StartingPath = transferPath;
                    saveFileDialog.InitialDirectory = transferPath;
                }
            }

            DialogResult result = saveFileDialog.ShowDialog();
            // Any result other than OK ends here without touching the system's enabled state.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                TransferringLogFileViewModel transferringLogFileViewModel = new TransferringLogFileViewModel();
                string full_path = saveFileDialog.FileName;
                string baseFilename = Path.GetFileName(full_path);
                string folderPath = Path.GetDirectoryName(full_path);
                string fileName = Path.GetFileNameWithoutExtension(baseFilename);

                // A path with no file-name part, or a root path for which GetDirectoryName returns
                // null, stops here before DisableSystem.
                if (string.IsNullOrEmpty(baseFilename) || folderPath == null)
                {
                    return;
                }

                baseFilename = Code.Utility.AppendHLFIfNeeded(baseFilename);
                // The unique name is built from the name with ".hlf" appended, without that
                // extension, plus the log extension.
                baseFilename = Code.Utility.GetUniqueFileName(folderPath, Path.GetFileNameWithoutExtension(baseFilename), LogFileViewModel.LogExt);
                full_path = Path.Combine(folderPath, baseFilename);
                // Disables the system only around this one transfer, and re-enables it afterwards
                // whatever the dialog returns.
                GlobalSettings.Instance.HepiCom.DisableSystem(GlobalSettings.Instance.CurrentDevice.DeviceType);
                transferringLogFileViewModel.TransferLogFile(log, full_path);
                transferringLogFileViewModel.DisplayName = UIStrings.Common_TransferDots;
                Nullable<bool> transferResult = svc.ShowDialog<PopupWindowView>(GlobalSettings.Instance.MasterViewModel, transferringLogFileViewModel);
                // The folder is remembered only when the transfer dialog returns true.
                if(transferResult.Value)
                {
                    vm.SaveSettingToDB("TransferLogFilePath", folderPath);
                }
                GlobalSettings.Instance.HepiCom.EnableSystem(GlobalSettings.Instance.CurrentDevice.DeviceType);
            }
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// This does not work with file paths, just for a file name
        /// </summary>
        /// <param name="logName"></param>
        /// <returns></returns>
        static private string ReplaceIllegalCharacters(string logName)
        {
            string filename = "";
            foreach (char c in logName)
            {
                // Each character is tested on its own against a class holding slash, colon,
                // asterisk, question mark, angle brackets, pipe and two hex-escaped characters. A
                // match becomes an underscore, so the length never changes; for example "a:b?c"
                // becomes "a_b_c".
                if (Regex.IsMatch(c.ToString(), "[/:*?<>|\\x5C\\x22]"))
                {
                    filename += "_";
                }
                else
                {
                    filename += c;
                }
            }

            return filename;
        }
        #endregion // Private Methods

        #region Fields

        /// <summary>
        /// The wrapped log. It can become null only through the LogFile constructor or the Log
        /// setter, and StartDate or EndDate replace a null with a new LogFile.
        /// </summary>
        private LogFile _logFile;

        #endregion // Fields
    }
}
