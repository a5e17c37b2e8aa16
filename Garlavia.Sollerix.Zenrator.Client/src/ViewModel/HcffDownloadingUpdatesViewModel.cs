/*
 * Downloads the Hcff update file into HcffFilePath for a progress dialog and accepts it only when
 * its CRC matches the value listed in CRCList.txt. A BackgroundWorker started from the constructor
 * first fetches and parses the CRC list, then fetches the update, each time trying FTP before
 * HTTP. The completion handler of whichever transport delivered the update computes the file's
 * CRC, compares it with CurrentUpdateCRCValue and sets InstallOk, CancelOk and StatusMessage
 * before notifying the view.
 */
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Windows.Controls;
using System.Windows.Forms;
using Chilkat;
using System.Net;
using System.Windows;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class HcffDownloadingUpdatesViewModel : DialogViewModelBase
    {
        private const string crcListFName = "CRCList.txt";
        private BackgroundWorker _downloadingUpdateWorker;
        private HcffFTP _ftp;
        private AlvoviaHTTP _http;
        private CornerRadius _progressBarCornerRadius = new CornerRadius(8, 0, 0, 8);
        private int _downloadingPercent;
        private string _statusMessage = UIStrings.UpdateFirmware_DownloadingUpdatesDots;
        private bool _installOk;
        private bool _cancelOk;

        /// <summary>
        /// Init runs before the worker starts because the worker's first step connects the FTP
        /// helper; the progress handlers are attached before any transfer begins.
        /// </summary>
        public HcffDownloadingUpdatesViewModel()
            : base(GlobalSettings.Instance.UpdateFirmwareLogger)
        {
            _ftp = new HcffFTP();
            _ftp.Init(GlobalSettings.Instance.FTPElement);
            _ftp.DownloadHcffPercentUpdated += new Ftp2.FtpPercentDoneEventHandler(_ftp_DownloadHcffPercentUpdated);

            _http = new AlvoviaHTTP();
            _http.DownloadAlvoviaPercentUpdated += new DownloadProgressChangedEventHandler(_http_DownloadHcffPercentageUpdated);

            DownloadHcffUpdate();
        }
        public Int32 WindowWidth
        {
            get { return 300; }
        }
        public Int32 WindowHeight
        {
            get { return 250; }
        }
        #region properties
        public Int32 DownloadingPercent
        {
            get { return _downloadingPercent; }
            set
            {
                _downloadingPercent = value;
                OnPropertyChanged("DownloadingPercent");
            }
        }

        public Boolean DownloadSuccess
        {
            get;
            set;
        }

        /// <summary>
        /// Expected CRC of the update, set only by ParseCRCListFile; it stays 0 unless a list line
        /// parses, and both completion handlers compare the computed CRC with it.
        /// </summary>
        public UInt32 CurrentUpdateCRCValue
        {
            get;
            set;
        }

        public CornerRadius ProgressBarCornerRadius
        {
            get { return _progressBarCornerRadius; }
            set
            {
                _progressBarCornerRadius = value;
                OnPropertyChanged("ProgressBarCornerRadius");
            }
        }

        public byte TotalUpdates
        {
            get;
            set;
        }

        /// <summary>
        /// InstallOk, CancelOk and StatusMessage raise no change notification from their setters;
        /// the completion handlers assign all three and then raise the notifications together.
        /// </summary>
        public bool InstallOk
        {
            get { return _installOk; }
            set
            {
                _installOk = value;
            }
        }

        public bool CancelOk
        {
            get { return _cancelOk; }
            set
            {
                _cancelOk = value;
            }
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
            set { _statusMessage = value; }
        }
        #endregion

        #region methods
        private void DownloadHcffUpdate()
        {
            _downloadingUpdateWorker = new BackgroundWorker();
            _downloadingUpdateWorker.WorkerReportsProgress = true;
            _downloadingUpdateWorker.WorkerSupportsCancellation = true;
            _downloadingUpdateWorker.DoWork += new DoWorkEventHandler(StartDownloading);
            _downloadingUpdateWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Fetches CRCList.txt and parses it. Although marked async it contains no await, so it
        /// runs to completion synchronously and StartDownloading can rely on CurrentUpdateCRCValue
        /// being set, when parsing succeeds, before the update itself is fetched.
        /// </summary>
        private async void DownloadCRCListFile()
        {
            bool downloadingCrcFileViaFtpHasError = true;

            //start try downloading via FTP
            if (_ftp.Connect())
            {
                String crcListFileName = Path.Combine(GlobalSettings.Instance.HcffFilePath, crcListFName);
                bool ftpDownloadRet = _ftp.DownloadFile(crcListFName, crcListFileName);
                if (ftpDownloadRet)
                {
                    ParseCRCListFile(crcListFileName);
                    // Cleared only after a successful download and parse, so a failed Connect or a
                    // false DownloadFile result falls through to HTTP.
                    downloadingCrcFileViaFtpHasError = false;
                }
                _ftp.Disconnect();
            }

            //if FTP download is not successfull, start try downloading via HTTP
            if (downloadingCrcFileViaFtpHasError)
            {
                String alvoviaCrcListFileName = Path.Combine(GlobalSettings.Instance.HcffFilePath, crcListFName);
                Uri urlCrcFileUri = new Uri(_http.BaseUri, _http.ConfigFolderRelative(crcListFName));
                bool alvoviaHcffDownloadOk = _http.DownloadFile(urlCrcFileUri, alvoviaCrcListFileName);
                if (alvoviaHcffDownloadOk)
                {
                    ParseCRCListFile(alvoviaCrcListFileName);
                }
            }
        }

        /// <summary>
        /// Reads every line, splits on commas and takes the second field as a hexadecimal CRC,
        /// ignoring the first and any later fields. Lines without a comma or with a non-hex second
        /// field are skipped, and the last valid line wins. Example: "hcff.bin,1A2B3C4D" sets
        /// CurrentUpdateCRCValue to 0x1A2B3C4D (439041101); HexNumber does not accept a 0x prefix,
        /// so "hcff.bin,0x1A2B3C4D" is skipped.
        /// </summary>
        private void ParseCRCListFile(string crcListFName)
        {
            using (StreamReader reader = new StreamReader(crcListFName))
            {
                while (!reader.EndOfStream)
                {
                    String sourceLine = reader.ReadLine();
                    string[] crcInfo = sourceLine.Split(',');
                    UInt32 crcValue;
                    if (crcInfo.Length > 1 && UInt32.TryParse(crcInfo[1], NumberStyles.HexNumber, NumberFormatInfo.CurrentInfo, out crcValue))
                    {
                        CurrentUpdateCRCValue = crcValue;
                    }
                }
                reader.Close();
            }
        }
        #endregion

        #region event subscription
        private void _ftp_DownloadHcffPercentUpdated(object sender, FtpPercentDoneEventArgs args)
        {
            DownloadingPercent = args.PercentDone;
            UpdateProgressBar();
        }

        private void _http_DownloadHcffPercentageUpdated(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadingPercent = e.ProgressPercentage;
            UpdateProgressBar();

        }

        /// <summary>
        /// Above 97 percent all four corners get radius 8, e.g. 98 gives CornerRadius(8) while 97
        /// keeps the left-only (8,0,0,8); only StartDownloading restores the left-only shape.
        /// </summary>
        protected void UpdateProgressBar()
        {
            if (DownloadingPercent > 97)
            {
                ProgressBarCornerRadius = new System.Windows.CornerRadius(8);
            }
        }
        #endregion

        #region events handler
        /// <summary>
        /// Worker DoWork handler. The CRC list is fetched first so the expected value is known
        /// before either completion handler checks the update. Being async void, it returns to the
        /// worker at the first await that does not finish at once, which only happens on the HTTP
        /// fallback.
        /// </summary>
        private async void StartDownloading(object sender, EventArgs e)
        {
            ProgressBarCornerRadius = new System.Windows.CornerRadius(8, 0, 0, 8);
            DownloadingPercent = 0;

            DownloadCRCListFile();

            // True until FTP succeeds, so a failed Connect, a false DownloadFile result or an
            // exception all lead to HTTP.
            bool downloadingHcffViaFtpHasError = true;

            String filePath = Path.Combine(GlobalSettings.Instance.HcffFilePath, crcListFName);
            

             //start try downloading via FTP
            if (_ftp.Connect())
            {
                try
                {
                    String toBeStoredFilePath = Path.Combine(GlobalSettings.Instance.HcffFilePath, GlobalSettings.Instance.HcffUpdateFileName);
                    bool ftpDownloadRet = _ftp.DownloadFile(GlobalSettings.Instance.HcffUpdateFileName, toBeStoredFilePath);
                    if (ftpDownloadRet)
                    {
                        // Attached while DoWork is still running; this path has no await, so the
                        // worker raises RunWorkerCompleted into this handler after DoWork returns.
                        _downloadingUpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_downloadingUpdatesWorker_RunWorkerCompleted);

                        DownloadSuccess = true;
                        downloadingHcffViaFtpHasError = false;
                    }
                }
                catch (Exception ex)
                {
                    downloadingHcffViaFtpHasError = true;
                }
                finally
                {
                    _ftp.Disconnect();
                }
            }

            //if FTP download is not successfull, start try downloading via HTTP
            if (downloadingHcffViaFtpHasError)
            {
                // Only this handler reports the result on the HTTP path, since no
                // RunWorkerCompleted handler was attached.
                _http.DownloadFileCompleted += new AsyncCompletedEventHandler(_http_DownloadFileCompleted);

                String filePath1 = Path.Combine(GlobalSettings.Instance.HcffFilePath, GlobalSettings.Instance.HcffUpdateFileName);
                Uri urlHcffUri = new Uri(_http.BaseUri, _http.ConfigFolderRelative(GlobalSettings.Instance.HcffUpdateFileName));
                await _http.DownloadFileAsync(urlHcffUri, filePath1);
            }
        }

        /// <summary>
        /// Starts from the failed state and upgrades it only when the transfer neither errored nor
        /// was cancelled and the file's CRC equals CurrentUpdateCRCValue. A cancelled transfer gets
        /// a two-line message, the unable-to-download text plus the lost-connection text; an error
        /// or a CRC mismatch keeps the failed message.
        /// </summary>
        void _http_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            DownloadSuccess = e.Error == null && !e.Cancelled;
            CancelOk = true;
            InstallOk = false;
            StatusMessage = UIStrings.System_Download_Failed;

            if (DownloadSuccess && !e.Cancelled)
            {
                String filePath = Path.Combine(GlobalSettings.Instance.HcffFilePath, GlobalSettings.Instance.HcffUpdateFileName);
                UInt32 computedCrcValue = Code.Utility.CalculateCRC(filePath);

                if (CurrentUpdateCRCValue == computedCrcValue)
                {
                    InstallOk = true;
                    StatusMessage = UIStrings.System_Download_Complete;
                }
            }
            else if (e.Cancelled)
            {
                StatusMessage = UIStrings.UpdateFirmware_UnableToDownloadUpdates;
                StatusMessage += "\n";
                StatusMessage += UIStrings.LostConnectionDlg_LostConnectionMessage;
                InstallOk = false;
            }
            OnPropertyChanged("CancelOk");
            OnPropertyChanged("InstallOk");
            OnPropertyChanged("StatusMessage");
        }


        

        /// <summary>
        /// Handles the FTP path, where DownloadSuccess is already true; it runs the same CRC check,
        /// and on a match also executes OkCommand when it can execute, which the HTTP handler does
        /// not do.
        /// </summary>
        void _downloadingUpdatesWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            CancelOk = true;
            InstallOk = false;
            StatusMessage = UIStrings.System_Download_Failed;

            if (DownloadSuccess)
            {
                String filePath = Path.Combine(GlobalSettings.Instance.HcffFilePath, GlobalSettings.Instance.HcffUpdateFileName);
                UInt32 computedCrcValue = Code.Utility.CalculateCRC(filePath);

                if (CurrentUpdateCRCValue == computedCrcValue)
                {
                    InstallOk = true;
                    StatusMessage = UIStrings.System_Download_Complete;
                    if (this.OkCommand.CanExecute(null))
                    {
                        this.OkCommand.Execute(null);
                    }
                }
            }

            OnPropertyChanged("CancelOk");
            OnPropertyChanged("InstallOk");
            OnPropertyChanged("StatusMessage");
        }
        #endregion
    }
}
