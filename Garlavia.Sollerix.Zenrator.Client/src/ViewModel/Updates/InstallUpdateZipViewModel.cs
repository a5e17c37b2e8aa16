/*
 * Lets the user pick a firmware zip, validates it and copies its files into the firmware folder,
 * reporting progress through bindable properties. Picking a file in the browse command runs
 * CheckZipFile and then ExtractFirmware, each on a background task. The check step reads the
 * archive's CRC list into UpdateFileInfo and extracts the verified entries into a temp subfolder.
 * The extract step depends on that state and moves the temp files into the firmware folder. Any
 * exception in either step is caught by the caller and shown as a failure, and OkEnabled then
 * swaps the Cancel button for OK.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Windows.Input;
using System.Globalization;
using System;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;
using Garlavia.Sollerix.Zenrator.Client.Code;
using System.Threading.Tasks;
using System.Windows;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Updates
{
    public class InstallUpdateZipViewModel : DialogViewModelBase
    {
        private RelayCommand _browseCmd;
        private string ZIP_FILE_EXT = ".zip";
        private int _installPercent;
        protected bool _okEnabled;
        private CornerRadius _progressBarCornerRadius1 = new CornerRadius(8.0, 0.0, 0.0, 8.0);
        private CornerRadius _progressBarCornerRadius2 = new CornerRadius(8.0);
        public string _zipFilePath = "";
        protected string _progressLabelText = "";
        protected string crcListName = "CRCList.txt";
        protected readonly string CRC_FILE_NAME = "CRCList.txt";

        public InstallUpdateZipViewModel() : base(GlobalSettings.Instance.ClientLogger)
        {
            this.DisplayName = UIStrings.Zip_Offline_Firmware_Update;
        }

        /// <summary>
        /// Below 97 percent only the left corners are rounded; from 97 upward all four corners are
        /// rounded, so the filled bar meets the track's right edge.
        /// </summary>
        public CornerRadius ProgressBarCornerRadius => this.InstallingPercent < 0x61 ? this._progressBarCornerRadius1 : this._progressBarCornerRadius2;

        public string ZipLabel => string.Format(UIStrings.Zip_FirmwareFiles, new object[] { this.ZIP_FILE_EXT });

        public string ZipFilePath
        {
            get => 
                this._zipFilePath;
            set
            {
                this._zipFilePath = value;
                base.OnPropertyChanged("ZipFilePath");
            }
        }

        public string ButtonText => 
            this.OkEnabled ? UIStrings.ViewOptionsPopup_OK : UIStrings.Common_Cancel;

        /// <summary>
        /// The command is created on first access and reused afterwards, so bindings always see the
        /// same instance.
        /// </summary>
        public ICommand BrowseCommand =>
            this._browseCmd ?? (this._browseCmd = new RelayCommand(param => this.ShowFileBrowser()));

        public int InstallingPercent
        {
            get => 
                this._installPercent;
            // Also notifies ProgressBarCornerRadius, because that value is derived from the
            // percentage.
            protected set
            {
                this._installPercent = value;
                base.OnPropertyChanged("InstallingPercent");
                base.OnPropertyChanged("ProgressBarCornerRadius");
            }
        }

        public bool OkEnabled
        {
            get => 
                this._okEnabled;
            // ButtonText, CancelEnabled and both visibilities are computed from this flag, so each
            // one is re-announced here to refresh the view.
            set
            {
                this._okEnabled = value;
                base.OnPropertyChanged("OkEnabled");
                base.OnPropertyChanged("ButtonText");
                base.OnPropertyChanged("CancelEnabled");
                base.OnPropertyChanged("OkVisibility");
                base.OnPropertyChanged("CancelVisibility");
            }
        }

        public Visibility CancelVisibility => 
            this.CancelEnabled ? Visibility.Visible : Visibility.Collapsed;

        public Visibility OkVisibility => 
            this.OkEnabled ? Visibility.Visible : Visibility.Collapsed;

        public bool CancelEnabled =>
            !this.OkEnabled;

        public string ProgressLabelText
        {
            get => 
                this._progressLabelText;
            set
            {
                this._progressLabelText = value;
                base.OnPropertyChanged("ProgressLabelText");
            }
        }

        public string FirmwareFolder =>
            GlobalSettings.Instance.FirmwareFilePath;

        /// <summary>
        /// Entries are staged here before they move into the firmware folder; DoCheckZipFile
        /// deletes and recreates this folder each time it finds the list.
        /// </summary>
        public string FirmwareTempFolder =>
            Path.Combine(this.FirmwareFolder, "temp");

        public string FFCrcListFilePath =>
            Path.Combine(this.FirmwareFolder, this.crcListName);

        /// <summary>
        /// Maps each entry name in the CRC list to its expected CRC value. It is set by
        /// DoCheckZipFile and then read by DoExtractFirmware.
        /// </summary>
        public Dictionary<string, uint> UpdateFileInfo { get; set; }

        public string DownloadFirmwareUrlLabel =>
            UIStrings.Logging_DownloadDots;

        public string DownloadFirmwareUrl =>
            "https://firmware.example/release1/deviceFirmware";

        /// <summary>
        /// The progress bar resets to zero before the dialog opens. On a failed check the bar still
        /// ends at 100, and the label shows the failure text instead.
        /// </summary>
        private async void ShowFileBrowser()
        {
            OpenFileDialog diag = new OpenFileDialog {
                Filter = Garlavia.Sollerix.Zenrator.Client.Code.Utility.ZIP_FILTER_STRING
            };
            this.InstallingPercent = 0;
            // The saved setting holds the folder of the last chosen zip rather than the file path,
            // and it is used only if that folder still exists.
            if (this.SettingExists("ZipFilePath"))
            {
                string settingFromDB = this.GetSettingFromDB("ZipFilePath");
                if (Directory.Exists(settingFromDB))
                {
                    diag.InitialDirectory = settingFromDB;
                }
            }
            if (diag.ShowDialog() == DialogResult.OK)
            {
                string fileName = diag.FileName;
                Path.GetFileName(fileName);
                string directoryName = Path.GetDirectoryName(fileName);
                Path.GetFileNameWithoutExtension(fileName);
                this.ZipFilePath = fileName;
                // If the chosen name has no extension, ".zip" is appended before the archive is
                // opened.
                if (Path.GetExtension(this.ZipFilePath) == string.Empty)
                {
                    this.ZipFilePath = Path.Combine(new string[] { fileName }) + ".zip";
                }
                this.SaveSettingToDB("ZipFilePath", directoryName);
                this.ProgressLabelText = UIStrings.Calibration_Check;
                bool success;
                // Extraction runs only if the check passed. An exception from either step, such as
                // a malformed list line, ends up here as a failure.
                try
                {
                    success = await this.CheckZipFile(this.ZipFilePath);
                    if (success)
                    {
                        success = await this.ExtractFirmware(this.ZipFilePath);
                    }
                }
                catch (Exception)
                {
                    success = false;
                }
                if (success)
                {
                    this.ProgressLabelText = UIStrings.PopupView_Ok;
                    this.InstallingPercent = 100;
                }
                else
                {
                    this.ProgressLabelText = UIStrings.Calibration_Failed;
                    this.InstallingPercent = 100;
                }
                this.OkEnabled = success;
                UIServices.SetBusyState();
            }
        }

        public async Task<bool> CheckZipFile(string filepath)
        {
            Task<bool> task;
            // Task.Start queues DoCheckZipFile on the thread pool, so the dialog stays responsive.
            // Awaiting it resumes in the caller's context.
            task = new Task<bool>(new Func<bool>(this.DoCheckZipFile));
            task.Start();
            return (await task);
        }

        public async Task<bool> ExtractFirmware(string filepath)
        {
            Task<bool> task;
            task = new Task<bool>(new Func<bool>(this.DoExtractFirmware));
            task.Start();
            return (await task);
        }

        /// <summary>
        /// Runs in two passes over the archive. The first pass finds the CRC list and parses it,
        /// and the second pass extracts and verifies every other entry.
        /// </summary>
        private bool DoCheckZipFile()
        {
            bool retVal = true;
            ZipFile zip = null;
            try
            {
                zip = new ZipFile(File.OpenRead(this.ZipFilePath));
                this.InstallingPercent = 0;
                // Each entry is worth 100 / (2 × entry count) percent, so 5 entries give 10 each.
                // With more than 50 entries, integer division gives 0 and only the floors below
                // move the bar.
                int percentPerFile = 100 / ((int)(((long)zip.Count) * 2L));
                foreach (ZipEntry entry in zip)
                {
                    // Only the first entry whose name exactly matches the list file name is used,
                    // because the loop breaks after parsing it.
                    if (entry.IsFile && (entry.Name == this.CRC_FILE_NAME))
                    {
                        string outputFile = Path.Combine(this.FirmwareTempFolder, entry.Name);
                        if (Directory.Exists(this.FirmwareTempFolder))
                        {
                            Directory.Delete(this.FirmwareTempFolder, true);
                        }
                        Directory.CreateDirectory(this.FirmwareTempFolder);
                        byte[] buffer = new byte[0x1000];
                        Stream zipStream = zip.GetInputStream(entry);
                        string fullPath = Path.Combine(this.FirmwareTempFolder, entry.Name);
                        string directoryName = Path.GetDirectoryName(fullPath);
                        if (directoryName.Length > 0)
                        {
                            Directory.CreateDirectory(directoryName);
                        }
                        using (FileStream fs = File.Create(fullPath))
                        {
                            StreamUtils.Copy(zipStream, fs, buffer);
                        }
                        using (StreamReader reader = new StreamReader(outputFile))
                        {
                            this.UpdateFileInfo = this.ParseCRCListFile(reader);
                        }
                        this.InstallingPercent++;
                        break;
                    }
                }
                // Without a parsed list nothing is extracted, so the temp folder is left
                // untouched.
                if (this.UpdateFileInfo == null)
                {
                    return false;
                }
                foreach (ZipEntry entry in zip)
                {
                    if (entry.Name != this.CRC_FILE_NAME)
                    {
                        string path = Path.Combine(this.FirmwareTempFolder, entry.Name);
                        // Entry names may contain relative segments such as "..\". Any name that
                        // resolves outside the temp folder stops the check before anything is
                        // written.
                        if (!IsInsideFolder(path, this.FirmwareTempFolder))
                        {
                            return false;
                        }
                        byte[] dataBuffer = new byte[0x1000];
                        Stream stream2 = zip.GetInputStream(entry);
                        using (FileStream fileStream = File.Create(path))
                        {
                            StreamUtils.Copy(stream2, fileStream, dataBuffer);
                        }
                        uint fileCRC = Garlavia.Sollerix.Zenrator.Client.Code.Utility.CalculateCRC(path);
                        if (this.UpdateFileInfo.ContainsKey(entry.Name))
                        {
                            // A CRC mismatch removes the extracted file and fails the whole check.
                            // Files already extracted stay in the temp folder.
                            if (this.UpdateFileInfo[entry.Name] != fileCRC)
                            {
                                File.Delete(path);
                                return false;
                            }
                        }
                        else
                        {
                            // Entries that are not in the list are removed, but the check still
                            // passes.
                            File.Delete(path);
                        }
                        this.InstallingPercent += percentPerFile;
                    }
                }
                // Whatever the per-file increments added up to, the check step leaves the bar at
                // 33 percent or more.
                if (this.InstallingPercent < 0x21)
                {
                    this.InstallingPercent = 0x21;
                }
                if ((this.UpdateFileInfo == null) || (this.UpdateFileInfo.Keys.Count == 0))
                {
                    retVal = false;
                }
            }
            finally
            {
                if (zip != null)
                {
                    // Setting the zip as stream owner makes Close also dispose the FileStream from
                    // File.OpenRead.
                    zip.IsStreamOwner = true;
                    zip.Close();
                }
            }
            return retVal;
        }

        /// <summary>
        /// The archive is opened only to count its entries. The files are moved from the temp
        /// folder, not read from the zip again.
        /// </summary>
        private bool DoExtractFirmware()
        {
            if (this.UpdateFileInfo == null)
            {
                return false;
            }
            using (ZipFile zip = new ZipFile(File.OpenRead(this.ZipFilePath)))
            {
                // Each entry is worth 50 / entry count percent. With 4 entries each moved file
                // adds 12, and an archive with more than 50 entries gives 0.
                int percentPerFile = 50 / ((int)zip.Count);
                // Only files directly inside the temp folder are moved, and an existing file with
                // the same name in the firmware folder is replaced.
                foreach (string tempFile in Directory.EnumerateFiles(this.FirmwareTempFolder))
                {
                    FileInfo info = new FileInfo(tempFile);
                    string destination = Path.Combine(this.FirmwareFolder, info.Name);
                    if (File.Exists(destination))
                    {
                        File.Delete(destination);
                    }
                    File.Move(tempFile, destination);
                    this.InstallingPercent += percentPerFile;
                }
                // After the move the bar is at least 66 percent. The caller then sets it to 100.
                if (this.InstallingPercent < 0x42)
                {
                    this.InstallingPercent = 0x42;
                }
                if (Directory.Exists(this.FirmwareTempFolder))
                {
                    Directory.Delete(this.FirmwareTempFolder, true);
                }
                this.InstallingPercent += percentPerFile;
                return true;
            }
        }

        /// <summary>
        /// Each line must have the form "name,crc" with the CRC in hex, so "fw.bin,1A2B" maps
        /// fw.bin to 0x1A2B. A line without a comma, a bad hex value or a repeated name throws.
        /// </summary>
        private Dictionary<string, uint> ParseCRCListFile(StreamReader reader)
        {
            Dictionary<string, uint> parsedData = new Dictionary<string, uint>();
            while (!reader.EndOfStream)
            {
                string prop = reader.ReadLine();
                string[] data = prop.Split(new char[] { ',' });
                parsedData.Add(data[0], uint.Parse(data[1], NumberStyles.HexNumber));
            }
            return parsedData;
        }

        protected int SetupProgressBar() => 
            0;

        /// <summary>
        /// The folder is normalized to end in one separator before the prefix test. That way
        /// "C:\fw\temp2\a" does not count as inside "C:\fw\temp". Case is ignored in the
        /// comparison.
        /// </summary>
        private static bool IsInsideFolder(string path, string folder)
        {
            string root = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
    }
}
