/*
 * Downloads the Alvovia update file into FirmwareFilePath for a progress dialog, trying FTP first
 * and falling back to HTTP. The constructor wires progress events from both transport helpers,
 * initialises FTP from the global settings and immediately starts a BackgroundWorker whose DoWork
 * handler runs the transfer. Whichever transport finishes sets DownloadSuccess, and its completion
 * handler derives InstallOk, CancelOk and StatusMessage from it, raises DownloadAlvoviaFinished
 * and notifies the view.
 */
using Chilkat;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

using System.Net;
using System.Windows;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class AlvoviaDownloadingUpdatesViewModel : DialogViewModelBase
    {
        /// <summary>
        /// Raised with null event args by whichever completion handler runs, before InstallOk,
        /// CancelOk and StatusMessage are updated, so subscribers still see the earlier values of
        /// those properties.
        /// </summary>
        public event EventHandler DownloadAlvoviaFinished;

        private BackgroundWorker _downloadingUpdateWorker;
        private RelayCommand _cancelCmd;
        private AlvoviaFTP _ftp;
        private AlvoviaHTTP _http;
        private CornerRadius _progressBarCornerRadius = new CornerRadius(8, 0, 0, 8);
        private int _downloadingPercent;
        private string _statusMessage = UIStrings.UpdateFirmware_DownloadingUpdatesDots;
        private bool _installOk;
        private bool _cancelOk;

        /// <summary>
        /// Progress handlers are attached and Init runs before DownloadAlvoviaUpdate, because the
        /// worker starts at once and its first step is an FTP connect that relies on this setup.
        /// </summary>
        public AlvoviaDownloadingUpdatesViewModel()
            : base(GlobalSettings.Instance.UpdateFirmwareLogger)
        {
            _ftp = new AlvoviaFTP();
            _http = new AlvoviaHTTP();

            _ftp.DownloadAlvoviaPercentUpdated += new Ftp2.FtpPercentDoneEventHandler(_ftp_DownloadAlvoviaPercentUpdated);
            _http.DownloadAlvoviaPercentUpdated += new DownloadProgressChangedEventHandler(_http_DownloadAlvoviaPercentUpdate);

            _ftp.Init(GlobalSettings.Instance.FTPElement);


            DownloadAlvoviaUpdate();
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

        #region method
        /// <summary>
        /// Only DoWork is attached here; RunWorkerCompleted gets its handler later, from inside
        /// StartDownloading, and only when the FTP download succeeds.
        /// </summary>
        private void DownloadAlvoviaUpdate()
        {
            _downloadingUpdateWorker = new BackgroundWorker();
            _downloadingUpdateWorker.WorkerReportsProgress = true;
            _downloadingUpdateWorker.WorkerSupportsCancellation = true;
            _downloadingUpdateWorker.DoWork += new DoWorkEventHandler(StartDownloading);
            _downloadingUpdateWorker.RunWorkerAsync();
        }
        #endregion


        #region event subscription
        private void _ftp_DownloadAlvoviaPercentUpdated(object sender, FtpPercentDoneEventArgs args)
        {
            DownloadingPercent = args.PercentDone;
            UpdateProgressBar();
        }

        private void _http_DownloadAlvoviaPercentUpdate(object sender, DownloadProgressChangedEventArgs e)
        {
            DownloadingPercent = e.ProgressPercentage;
            UpdateProgressBar();

        }

        /// <summary>
        /// Above 97 percent all four corners get radius 8, e.g. 98 gives CornerRadius(8) while 97
        /// keeps the left-only (8,0,0,8); lower values never restore the left-only shape here, only
        /// StartDownloading does.
        /// </summary>
        protected void UpdateProgressBar()
        {
            if (DownloadingPercent > 97)
            {
                ProgressBarCornerRadius = new System.Windows.CornerRadius(8);
            }
        }

        #endregion

        #region event handler
        /// <summary>
        /// Runs as the worker's DoWork handler. Being async void, it hands control back to the
        /// worker at the first await that does not finish at once, which only happens on the HTTP
        /// fallback; the FTP path runs synchronously to the end.
        /// </summary>
        private async void StartDownloading(object sender, EventArgs e)
        {
            ProgressBarCornerRadius = new System.Windows.CornerRadius(8, 0, 0, 8);
            DownloadingPercent = 0;

            // Starts as true so that a failed Connect, a false DownloadFile result or an exception
            // all lead to the HTTP fallback.
            bool downloadingAlvoviaViaFtpHasError = true;

            //start try downloading via FTP
            if (_ftp.Connect())
            {
                try
                {
                    String filePath = Path.Combine(GlobalSettings.Instance.FirmwareFilePath, GlobalSettings.Instance.AlvoviaUpdateFileName);
                    bool ftpDownloadRet = _ftp.DownloadFile(GlobalSettings.Instance.AlvoviaUpdateFileName, filePath);
                    if (ftpDownloadRet)
                    {
                        DownloadSuccess = true;
                 

                        downloadingAlvoviaViaFtpHasError = false;
                        // Attached while DoWork is still running; this path never awaits, so the
                        // handler returns right after and the worker then raises
                        // RunWorkerCompleted into this handler.
                        _downloadingUpdateWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(_downloadingUpdatesWorker_RunWorkerCompleted);
                    }
                }
                catch (Exception ex)
                {
                    downloadingAlvoviaViaFtpHasError = true;
                }
                finally
                {
                    _ftp.Disconnect();
                }
            }

            //if FTP download is not successfull, start try downloading via HTTP
            if (downloadingAlvoviaViaFtpHasError)
            {
                // On this path no RunWorkerCompleted handler is attached, so the HTTP completion
                // event is the one that reports the result.
                _http.DownloadFileCompleted += new AsyncCompletedEventHandler(_http_DownloadFileCompleted);

                String filePath = Path.Combine(GlobalSettings.Instance.FirmwareFilePath, GlobalSettings.Instance.AlvoviaUpdateFileName);
                Uri urlAlvoviaUri = new Uri(_http.BaseUri, _http.AlvoviaFolderRelative(GlobalSettings.Instance.AlvoviaUpdateFileName));


                await _http.DownloadFileAsync(urlAlvoviaUri, filePath);
            }
        }

        private void _downloadingUpdatesWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.DownloadAlvoviaFinished != null)
            {
                DownloadAlvoviaFinished(this, null);
            }

            

            CancelOk = true;
            // CancelOk is always set, while InstallOk mirrors DownloadSuccess, which on this path
            // was set to true before the handler was attached.
            InstallOk = DownloadSuccess;

            if (InstallOk)
            {
                StatusMessage = UIStrings.System_Download_Complete;
            }
            else
            {
                StatusMessage = UIStrings.System_Download_Failed;
            }

            OnPropertyChanged("CancelOk");
            OnPropertyChanged("InstallOk");
            OnPropertyChanged("StatusMessage");
        }

        void _http_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Success means no error and no cancellation; a failed or cancelled transfer yields
            // the failed status message.
            DownloadSuccess = e.Error == null && !e.Cancelled;
            if (this.DownloadAlvoviaFinished != null)
            {
                DownloadAlvoviaFinished(this, null);
            }

            CancelOk = true;
            InstallOk = DownloadSuccess;

            if (InstallOk)
            {
                StatusMessage = UIStrings.System_Download_Complete;
            }
            else
            {
                StatusMessage = UIStrings.System_Download_Failed;
            }
            
            OnPropertyChanged("CancelOk");
            OnPropertyChanged("InstallOk");
            OnPropertyChanged("StatusMessage");
        }

        #endregion


    }
}
