/*
 * OnOk accepts the popup only when a file name is given and SavePath is an existing folder.
 * SaveCapturedData, called separately, writes into FilePath, which the caller must set. The user,
 * office and location combo view models are created only when the view first reads them; one that
 * was never read makes the save use the matching GlobalSettings value. Writing goes through a
 * LogFileGenerator in a fixed order: create the log, write the header tags, write one entry per
 * row from oldest to newest, then call LogFileCompleted in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;
using Garlavia.Sollerix.Zenrator.GenerateLogFile;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Popup (SaveDataCapturePopup) that names the file for captured data and the user, office and
    /// location written into it; SaveCapturedData writes the rows as an .hlf log.
    /// </summary>
    public class SaveDataCaptureViewModel : DialogViewModelBase
    {
        /// <summary>
        /// The three combo fields below stay null until their property is first read, and
        /// SaveCapturedData uses that null as the signal to fall back.
        /// </summary>
        private string _fileName;
        private ComboBoxUserViewModel _userComboVM;
        private ComboBoxOfficeViewModel _officeComboVM;
        private ComboBoxLocationViewModel _locationComboVM;

        public SaveDataCaptureViewModel()
            : base(GlobalSettings.Instance.MonitoringLogger)
        {
            DisplayName = UIStrings.FileSaveAs_SaveAs;
            // Environment.SpecialFolder.Personal is the user's documents folder.
            StartingPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        }

        public int WindowWidth { get { return 720; } }

        public int WindowHeight { get { return 520; } }

        public string FileName
        {
            get { return _fileName; }
            set
            {
                _fileName = value;
                OnPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// Folder the file is written to.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Folder selected in the popup's folder view.
        /// </summary>
        public string SavePath { get; set; }

        /// <summary>
        /// Folder the popup's folder view opens at.
        /// </summary>
        public string StartingPath { get; set; }

        public ComboBoxUserViewModel UserComboVM
        {
            get { return _userComboVM ?? (_userComboVM = new ComboBoxUserViewModel()); }
        }

        public ComboBoxOfficeViewModel OfficeComboVM
        {
            get { return _officeComboVM ?? (_officeComboVM = new ComboBoxOfficeViewModel()); }
        }

        public ComboBoxLocationViewModel LocationComboVM
        {
            get { return _locationComboVM ?? (_locationComboVM = new ComboBoxLocationViewModel()); }
        }

        protected override bool OnOk
        {
            // FilePath is not checked here.
            get { return !string.IsNullOrEmpty(FileName) && !string.IsNullOrEmpty(SavePath) && Directory.Exists(SavePath); }
        }

        /// <summary>
        /// Writes the captured rows (newest first in the list, oldest first in the file) into a new
        /// .hlf file in FilePath; an existing file is never overwritten. Returns false when the
        /// file could not be written.
        /// </summary>
        public bool SaveCapturedData(IList<List<DataPoint>> rows, List<ParameterViewModel> columns, bool isDepthProfile)
        {
            // Each row holds its timestamp point at index 0 and then one DataPoint per column. An
            // empty list, a missing name or a missing folder returns false before any file is
            // created.
            if (rows == null || rows.Count == 0 || string.IsNullOrEmpty(FileName) || string.IsNullOrEmpty(FilePath))
            {
                return false;
            }

            // Adding the extension and then stripping it leaves the name without its extension;
            // that name is also written into the log as its file name.
            string name = Path.GetFileNameWithoutExtension(Code.Utility.AppendHLFIfNeeded(FileName));
            string fullPath = Path.Combine(FilePath, Code.Utility.GetUniqueFileName(FilePath, name, ".hlf"));
            // A null combo means the view never read it, so the current user from GlobalSettings
            // is written. Office and location fall back the same way.
            string user = _userComboVM != null ? _userComboVM.Username : GlobalSettings.Instance.CurrentUser;
            string office = _officeComboVM != null ? _officeComboVM.OfficeName : GlobalSettings.Instance.CurrentOffice;
            string officeDetail = _officeComboVM != null ? _officeComboVM.OfficeDetail : GlobalSettings.Instance.CurrentOfficeDetail;
            string location = _locationComboVM != null ? _locationComboVM.LocationName : GlobalSettings.Instance.CurrentLocation;
            string locationDetail = _locationComboVM != null ? _locationComboVM.LocationDetail : GlobalSettings.Instance.CurrentLocationDetail;

            LogFileGenerator generator = new LogFileGenerator();
            // The method returns before the try block, so LogFileCompleted runs only for a log
            // that was created.
            if (!generator.CreateNewLog(fullPath))
            {
                Logger.Error("Unable to create " + fullPath);
                return false;
            }
            try
            {
                // Rows are newest first: rows stored as [10:02, 10:01, 10:00] give a start time of
                // 10:00 and a stop time of 10:02. The first point of every row must carry a
                // timestamp.
                DateTime first = rows[rows.Count - 1][0].TimeStamp.Value;
                DateTime last = rows[0][0].TimeStamp.Value;
                // The chain of header writes below stops at the first write that fails, leaving ok
                // false.
                LogTypeEnum logType = isDepthProfile ? LogTypeEnum.DepthProfile : LogTypeEnum.ManualLog;
                // 0xFF marks the times as local.
                bool ok = generator.WriteLogTagHeader((byte)logType, 0xFF, 0)
                    && generator.WriteUserID(user)
                    && generator.WriteOfficeName(office)
                    && generator.WriteOfficeDetail(officeDetail)
                    && generator.WriteLocationName(location)
                    && generator.WriteLocationDetail(locationDetail)
                    && generator.WriteLogFileName(name)
                    && generator.WriteLogStartTime(first, 0)
                    && generator.WriteLogStopTime(last, 0)
                    && generator.WritePrimaryInterval(0, (ushort)rows.Count)
                    && generator.WriteSecondaryInterval(0, 0, 0);

                // Walks the rows from oldest to newest. The ok test ends the loop after any failed
                // write.
                for (int r = rows.Count - 1; ok && r >= 0; r--)
                {
                    List<DataPoint> row = rows[r];
                    ok = generator.BeginLogEntry(row[0].TimeStamp.Value);
                    // Column c maps to row[c + 1] because index 0 holds the timestamp. The loop
                    // stops at whichever ends first: with 4 columns and a row of 3 points, only
                    // columns 0 and 1 are written.
                    for (int c = 0; ok && c < columns.Count && c + 1 < row.Count; c++)
                    {
                        DataPoint dp = row[c + 1];
                        // Points without a value and columns with ID 0 are skipped, so an entry
                        // can hold fewer packets than there are columns.
                        if (dp.Value.HasValue && columns[c].ID != 0)
                        {
                            ok = generator.WriteDataPacket(dp.Status, columns[c].ID, dp.Value.Value);
                        }
                    }
                    // Called even after a failed packet write, so each entry opened by
                    // BeginLogEntry is closed.
                    generator.EndLogEntry();
                }
                if (!ok)
                {
                    Logger.Error("Unable to write captured data to " + fullPath);
                }
                return ok;
            }
            finally
            {
                // Runs on success, on failure and on an exception once the log exists.
                generator.LogFileCompleted();
            }
        }
    }
}
