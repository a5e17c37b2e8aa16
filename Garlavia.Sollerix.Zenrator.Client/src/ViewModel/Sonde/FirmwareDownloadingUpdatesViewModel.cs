using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using Garlavia.Sollerix.Zenrator.Client.View.Common;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.Service;
using System.Windows;
using System.ComponentModel;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Code;
using System.Globalization;
using log4net;
using Chilkat;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using System.Net;


namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class FirmwareDownloadingUpdatesViewModel : ViewModelBase
    {
        #region Fields
        private const string crcListFName = "CRCList.txt";
        #endregion
        #region Events
        public event EventHandler DownloadFirmwareFinished;

        // Kept so that the HTTP download-completed handler can be unsubscribed once all updates are done
        public AsyncCompletedEventHandler _httpDownloadCompleteHandler;
        #endregion
        #region Private variables
        /** This will be the background worker for downloading the firmware updates */
        private BackgroundWorker _downloadingUpdateWorker;
        /** Holds the expected CRC values of all of the files we are trying to download*/
        Dictionary<String, uint> _crcDictionary;
        /** This is the command front end for the input command box to download the firmware updates */
        private RelayCommand _cancelCmd;
        private FirmwareFTP _ftp;
        private AlvoviaHTTP _http;
        protected string _downloadSourceString = "";
        // Rounding the top of the progress bar gets dependant on the percentage done 
        private CornerRadius _progressBarCornerRadius = new CornerRadius(8, 0, 0, 8);
        private int _downloadingPercent;
        #endregion
        private byte _updateNum;
        #region Constructors
        public FirmwareDownloadingUpdatesViewModel() : base(GlobalSettings.Instance.UpdateFirmwareLogger) {
            _ftp = new FirmwareFTP();

            _ftp.DownloadFirmwarePercentUpdated += _ftp_DownloadFirmwarePercentUpdated;
            _ftp.Init(GlobalSettings.Instance.FTPElement);     // Make sure we have a configured FTP element

            // Now we need an AlvoVia connection in case FTP is not available

            _http = new AlvoviaHTTP();
            _http.DownloadAlvoviaPercentUpdated += _http_DownloadAlvoviaPercentUpdate;
        }
        #endregion
        #region Commands
        public ICommand CancelDownloadCommand
        {
            get
            {
                if (_cancelCmd == null)
                    _cancelCmd = new RelayCommand(param => this.CancelDownload());
                return _cancelCmd;
            }
        }
        #endregion
        #region Public properties
              /// <summary>
        /// Percentage indicator for download file
        /// </summary>
        public int DownloadingPercent
        {
            get { return _downloadingPercent; }
            set 
            { 
                _downloadingPercent = value;
                OnPropertyChanged("DownloadingPercent");
            }
        }
        /// <summary>
        /// Shows the current download progress String (ie "1 of 4")
        /// </summary>
        public string DownloadingProgressString
        {
            get
            {
                return string.Format(UIStrings.UpdateFirmware_UpdateXOfY, UpdateNum, TotalUpdates);
            }
        }
        public string DownloadSourceString
        {
            get { return _downloadSourceString; }
        }
        /** This gets set to true/false after the download has finished, depending on whether it's successful or not */
        public bool DownloadSuccess { get; set; }
        /// <summary>
        /// Rounding the top of the download progress bar
        /// </summary>
        public CornerRadius ProgressBarCornerRadius
        {
            get { return _progressBarCornerRadius; }
            set { _progressBarCornerRadius = value; OnPropertyChanged("ProgressBarCornerRadius"); }
        }
        /** The name of the firmware file currently being downloaded. */
        public String FirmwareFileName { get; set; }

        public byte UpdateNum
        {
            get { return _updateNum; }
            set
            {
                if (_updateNum != value)
                {
                    _updateNum = value;
                    OnPropertyChanged("DownloadingProgressString");
                }
            }
        }

        public byte TotalUpdates { get; set; }

        /// <summary>
        /// Returns true when the user canceled the download
        /// </summary>
        public bool DownloadCanceled { get; set; }
        public List<SensorViewModel> SensorsToUpdate { get; set; }
        #endregion
        #region Public methods
        public void DownloadUpdates(List<SensorViewModel> sensorsToUpdate)
        {
            // Before we do that we need to make sure we have the CRC list file from the server and parse it
            this.SensorsToUpdate = sensorsToUpdate;
            this.DownloadCRCListFile();

            TotalUpdates = (byte)sensorsToUpdate.Count;

            // but only if we succeeded in getting the CRC list file
            if (this._crcDictionary != null)
            {
                UpdateNum = 0;
                DownloadNextUpdate();
            }
        }

        public void DownloadAllFirmwareUpdates()
        {
            // Before we do that we need to make sure we have the CRC list file from the server and parse it
            this.DownloadCRCListFile();

            // Make sure we have the CRC list file by this time

            if (!File.Exists(Path.Combine(GlobalSettings.Instance.FirmwareFilePath, crcListFName)))
                return;

            ParseCRCListFile(Path.Combine(GlobalSettings.Instance.FirmwareFilePath, crcListFName));

            // We try FTP first
            // We need to try to connect...
            bool bHTTP = true;  // assume we'll have to use HTTP

            if (_ftp.Connect())
            {
                // CRC List file already downloaded earlier ... 
                try
                {
                    foreach (string fName in this._crcDictionary.Keys)
                    {
                        var localFilePath = Path.Combine(GlobalSettings.Instance.FirmwareFilePath, fName);

                        if (!IsInsideFolder(GlobalSettings.Instance.FirmwareFilePath, localFilePath))
                        {
                            _logger.WarnFormat("Skipping firmware file outside the firmware folder: {0}", fName);
                            continue;
                        }

                        if (!File.Exists(localFilePath))
                        {
                            try
                            {
                                bool bDownload = _ftp.DownloadFile(fName, localFilePath);
                                // if any fail, we'll have to resort to HTTP
                                if (bDownload == false)
                                {
                                    File.Delete(localFilePath);
                                    bHTTP = true;
                                    break;
                                }
                            }
                            catch (Exception)
                            {
                                // Ignore this file and carry on with the next one
                            }
                        }
                        bHTTP = false;
                    }
                }
                catch (FtpConnectionException)
                {
                    bHTTP = true;   // Could not download, so try HTTP 
                }
                // Now get rid of the FTP connection
                finally
                {
                    _ftp.Disconnect();
                }
            }

            // Fall back to HTTP when the FTP connect failed or one of the downloads failed
            if (bHTTP)
            {
                // Now try downloading via HTTP
                foreach (string fName in this._crcDictionary.Keys)
                {
                    String fPath = Path.Combine(GlobalSettings.Instance.FirmwareFilePath, fName);

                    if (!IsInsideFolder(GlobalSettings.Instance.FirmwareFilePath, fPath))
                    {
                        _logger.WarnFormat("Skipping firmware file outside the firmware folder: {0}", fName);
                        continue;
                    }

                    _http.DownloadFile(new Uri(_http.BaseUri, _http.FirmwareFolderRelative(fName)), fPath);
                } // end foreach fName
            }
        }

        // We need to download 'CRCList.txt' and parse it

        /// <summary>
        /// Method retrieves the CRCList.txt file from the server, via FTP or else via HTTP,
        /// and parses it if it was retrieved.
        /// </summary>
        private void DownloadCRCListFile()
        {
            var crcListFName2 = Path.Combine(GlobalSettings.Instance.FirmwareFilePath, crcListFName);

            // Try FTP first... 
            bool ftp = _ftp.Connect();

            if (ftp)
            {
                bool downloaded = _ftp.DownloadFile(crcListFName, crcListFName2);

                if (downloaded == false)
                {
                    // Couldn't download via FTP
                    ftp = false;
                }

                _ftp.Disconnect();
            }

            if (ftp == false)
            {
                // Couldn't get the CRC FILE through FTP - so use HTTP
                AlvoviaHTTP http;

                http = new AlvoviaHTTP();
                using (http)
                {
                    http.DownloadAlvoviaPercentUpdated += _http_DownloadAlvoviaPercentUpdate;
                    http.DownloadFile(http.FFCrcListFilePath, crcListFName2);
                }
            }

            if (File.Exists(crcListFName2))
            {
                ParseCRCListFile(crcListFName2);
            }
        }

        /// <summary>
        /// Returns true if the given file path resolves to a location inside the given folder.
        /// </summary>
        private static bool IsInsideFolder(string folder, string filePath)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseFull += Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(filePath);
            return fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        private void ParseAndDownloadHTTP(object sender, AsyncCompletedEventArgs e)
        {
            var crcListFName2 = Path.Combine(GlobalSettings.Instance.FirmwareFilePath, crcListFName);
            ParseCRCListFile(crcListFName2);
            _http.DownloadFileCompleted -= ParseAndDownloadHTTP;
            UpdateNum = 0;
            DownloadNextUpdate();
        }

        private void ParseCRCListFile(string crcListFName)
        {
            using (StreamReader sr = new StreamReader(File.OpenRead(crcListFName)))
            {
                _crcDictionary = new Dictionary<String, uint>();
                while (!sr.EndOfStream)
                {
                    String line = sr.ReadLine();
                    String[] parts = line.Split(',');
                    if (parts.Length < 2)
                    { continue; }
                    _crcDictionary[parts[0]] = uint.Parse(parts[1], NumberStyles.HexNumber);
                }
            }
        }

        private void DownloadNextUpdate()
        {
            UpdateNum += 1;
            FirmwareFileName = SensorsToUpdate[UpdateNum - 1].FirmwareFileName;

            SensorsToUpdate[UpdateNum - 1].LocalFirmwareFilePath = Path.Combine(GlobalSettings.Instance.FirmwareFilePath, FirmwareFileName);

            _downloadingUpdateWorker = new BackgroundWorker();
            _downloadingUpdateWorker.WorkerReportsProgress = true;
            _downloadingUpdateWorker.WorkerSupportsCancellation = true;

            // Define the background worker thread thing...
            _downloadingUpdateWorker.DoWork += StartDownloading;

            _downloadingUpdateWorker.RunWorkerAsync();

        }

        private void _ftp_DownloadFirmwarePercentUpdated(object sender, Chilkat.FtpPercentDoneEventArgs args)
        {
            _downloadSourceString = "FTP";
            DownloadingPercent = args.PercentDone;
            if (DownloadingPercent > 97)
            {
                ProgressBarCornerRadius = new CornerRadius(8);
            }
            OnPropertyChanged("DownloadSourceString");
        }

        private void _http_DownloadAlvoviaPercentUpdate(object sender, DownloadProgressChangedEventArgs e)
        {
            _downloadSourceString = "HTTP";
            DownloadingPercent = e.ProgressPercentage;
            if (DownloadingPercent > 97)
            {
                ProgressBarCornerRadius = new CornerRadius(8);
            }
            OnPropertyChanged("DownloadSourceString");
        }

        #endregion
        #region Private properties
        #endregion
        #region Private methods
        /** This will be the thread that actually does the downloading*/
        private async void StartDownloading(object sender, EventArgs e)
        {
            // Set the download file cornerRadius and reset our progress bar percentage
            ProgressBarCornerRadius = new CornerRadius(8, 0, 0, 8);
            DownloadingPercent = 0;
            bool bHTTP = true;
            bool bDownload;
            uint serverCRC;
            uint localCRC;

            // It doesn't matter what order this happens in - but we want to try FTP first:
            if (_ftp.Connect())
            {
                try
                {
                    // Now try to download via FTP
                    bDownload = _ftp.DownloadFile(FirmwareFileName, SensorsToUpdate[UpdateNum - 1].LocalFirmwareFilePath);
                    if (bDownload)
                    {
                        // We succeeded!  Now verify the CRC!
                        if (_crcDictionary.TryGetValue(FirmwareFileName, out serverCRC))
                        {
                            localCRC = Utility.CalculateCRC(SensorsToUpdate[UpdateNum - 1].LocalFirmwareFilePath);
                            if (serverCRC == localCRC)
                            {
                                SensorsToUpdate[UpdateNum - 1].FirmwareFileIsValid = true;
                                DownloadSuccess = true;
                                bHTTP = false;

                                _downloadingUpdateWorker.RunWorkerCompleted += _downloadingUpdatesWorker_RunWorkerCompleted;
                            }
                            else
                            {
                                // We got a file that has a CRC mismatch, so delete it and try again
                                File.Delete(SensorsToUpdate[UpdateNum - 1].LocalFirmwareFilePath);
                                SensorsToUpdate[UpdateNum - 1].FirmwareFileIsValid = false;

                                _logger.WarnFormat("Install firmware CRC mismatch: {0} != {1}", serverCRC, localCRC);

                                // Now try the HTTP Download
                                bHTTP = true;
                            }
                        }
                    }
                    else
                    {
                        // Otherwise something failed above - try the HTTP Download
                        bHTTP = true;
                    }
                }
                catch (Exception)
                {
                    bHTTP = true;
                }
                // Now disconnect from the FTP server
                finally
                {
                    _ftp.Disconnect();
                }
            }

            if (bHTTP)
            {
                if (_httpDownloadCompleteHandler == null)
                {
                    _httpDownloadCompleteHandler = new AsyncCompletedEventHandler(_http_DownloadFileCompleted);
                    _http.DownloadFileCompleted += _httpDownloadCompleteHandler;
                }

                // Now try downloading via HTTP
                try
                {
                    await _http.DownloadFileAsync(
                        new Uri(_http.BaseUri, _http.FirmwareFolderRelative(FirmwareFileName)),
                        SensorsToUpdate[UpdateNum - 1].LocalFirmwareFilePath);
                }
                catch (Exception ex)
                {
                    _logger.Error("HTTP firmware download failed", ex);
                    DownloadSuccess = false;
                }

            } // end if (bHTTP)
        }

        /// <summary>
        /// Method to handle HTTP firmware download completion removes handlers and calls method to
        /// download additional updates if needed.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _http_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            UInt32 serverCrc;
            UInt32 localCrc;

            // Check to see if the key exists first... as it MIGHT not be there
            if (_crcDictionary.TryGetValue(FirmwareFileName, out serverCrc))
            {
                // We got the file via HTTP, so verify its CRC too
                localCrc = Utility.CalculateCRC(SensorsToUpdate[UpdateNum - 1].LocalFirmwareFilePath);
                if (serverCrc == localCrc)
                {
                    SensorsToUpdate[UpdateNum - 1].FirmwareFileIsValid = true;
                    DownloadSuccess = true;
                }
                else
                {
                    // We got a file that has a CRC mismatch, so delete it
                    File.Delete(SensorsToUpdate[UpdateNum - 1].LocalFirmwareFilePath);
                    SensorsToUpdate[UpdateNum - 1].FirmwareFileIsValid = false;
                    _logger.WarnFormat("Install firmware CRC mismatch: {0} != {1}", serverCrc, localCrc);
                    DownloadSuccess = false;
                }
            }

            if (UpdateNum < TotalUpdates && !DownloadCanceled)
            {
                DownloadNextUpdate();
            }
            else
            {
                if (DownloadCanceled)
                {
                    DownloadSuccess = false;
                }

                // the DownloadFirmwareFinished event is located in FirmwareInstallViewModel
                if (this.DownloadFirmwareFinished != null)
                {
                    this.DownloadFirmwareFinished(this, null);
                }
                _http.DownloadFileCompleted -= _httpDownloadCompleteHandler;

                _httpDownloadCompleteHandler = null;
            }
        }

        private void _downloadingUpdatesWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (UpdateNum < TotalUpdates && !DownloadCanceled)
            {
                DownloadNextUpdate();
            }
            else
            {
                if (DownloadCanceled)
                {
                    DownloadSuccess = false;
                }

                // the DownloadFirmwareFinished event is located in FirmwareInstallViewModel
                if (this.DownloadFirmwareFinished != null)
                {
                    this.DownloadFirmwareFinished(this, null);
                }
            }

        }

        private void CancelDownload()
        {
            DownloadCanceled = true;
            _ftp.CancelDownload = true;
            if (_downloadingUpdateWorker != null)
            {
                _downloadingUpdateWorker.CancelAsync();
            }
        }
        #endregion
    }
}
