/*
 * Fetches installer, firmware and config file lists from an update server over HTTP and downloads
 * chosen files through one shared WebClient. Each server folder holds a CRC list of
 * "name,hexvalue" lines, and the lazily loaded dictionaries built from those lists are scanned by
 * the Get...FileName methods. Those methods pick the newest installer or config database, or the
 * firmware matching a device's family and model. Downloads go to a "temp"-suffixed file that
 * replaces the target only on success. The async path reports progress and completion through this
 * class's events, while a network-loss listener cancels the transfer and marks ConnectionLost.
 */
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    public class AlvoviaHTTP : ViewModelBase
    {
        /// <summary>
        /// This initializer runs for both constructors, so the configured ServerAddress must parse
        /// as an absolute URI even when the address overload replaces it.
        /// </summary>
        protected Uri httpPath = new Uri(GlobalSettings.Instance.HttpDetails.ServerAddress);
        /// <summary>
        /// The checksum list file expected in each of the three server folders.
        /// </summary>
        protected string crcListName = "CRCList.txt";
        /// <summary>
        /// One client is shared by the list fetches and every download, and a WebClient runs one
        /// operation at a time, which is why the async path checks IsBusy.
        /// </summary>
        private WebClient _client;
        /// <summary>
        /// These cached name-to-CRC maps are null until first read, and they stay empty for the
        /// instance's lifetime if that first fetch fails.
        /// </summary>
        private Dictionary<string, UInt32> _softwareInstallFiles;
        private Dictionary<string, UInt32> _firmwareInstallFiles;
        /// <summary>
        /// Non-null while a network-availability subscription is active; DownloadFileAsync sets it
        /// and the completion handler clears it once a completion is reported.
        /// </summary>
        private NetworkAvailabilityChangedEventHandler _networkChangeHandler;

        public AlvoviaHTTP() : base(GlobalSettings.Instance.ClientLogger)
        {
            this._client = new WebClient();
            _client.DownloadProgressChanged += _client_DownloadProgressChanged;
        }

        /// <summary>
        /// Builds a one-shot completion handler bound to these paths. The lambda captures the
        /// handler variable, which is assigned below before the event can fire, so the handler can
        /// unsubscribe itself and later downloads don't run handlers holding old file paths.
        /// </summary>
        protected AsyncCompletedEventHandler DownloadFileCompletedAction(string localFilePath, string localTempFilePath)
        {
            AsyncCompletedEventHandler handler = null;
            Action<object, AsyncCompletedEventArgs> action = new Action<object, AsyncCompletedEventArgs>((object sender, AsyncCompletedEventArgs e) =>
            {
                _client.DownloadFileCompleted -= handler;
                if (File.Exists(localTempFilePath))
                {
                    // A cancelled, failed or empty transfer leaves the target untouched; only the
                    // temp copy is removed.
                    if (e.Cancelled || e.Error != null || new FileInfo(localTempFilePath).Length == 0)
                    {
                        File.Delete(localTempFilePath);
                    }
                    else
                    {
                        // RenameFile fails if the target name exists, so the old file is deleted
                        // first. RenameFile takes a bare name and keeps the temp file's directory,
                        // which is the target's directory because the temp path is the target path
                        // plus a suffix.
                        if (File.Exists(localFilePath))
                        {
                            File.Delete(localFilePath);
                        }
                        Microsoft.VisualBasic.FileIO.FileSystem.RenameFile(localTempFilePath, Path.GetFileName(localFilePath));
                    }
                }
                // The file has its final name before the completion is raised.
                _client_DownloadFileCompleted(sender, e);
            });
            handler = new AsyncCompletedEventHandler(action);
            return handler;
        }

        /// <summary>
        /// Uses the given address instead of the configured one; the field initializer still runs
        /// before this body.
        /// </summary>
        public AlvoviaHTTP(string address) : base(GlobalSettings.Instance.ClientLogger)
        {
            this.httpPath = new Uri(address);

            this._client = new WebClient();
            _client.DownloadProgressChanged += _client_DownloadProgressChanged;
        }

        /// <summary>
        /// A cancel with ConnectionLost unset counts as a user cancel and raises nothing.
        /// Network-loss cancels and normal completions drop the network subscription and forward to
        /// DownloadFileCompleted.
        /// </summary>
        private void _client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled && !ConnectionLost)
            {
                return;
            }
            if (_networkChangeHandler != null)
            {
                NetworkChange.NetworkAvailabilityChanged -= _networkChangeHandler;
                _networkChangeHandler = null;
            }

            if (DownloadFileCompleted != null)
            {
                DownloadFileCompleted(sender, e);
            }
        }

        /// <summary>
        /// Only loss of availability matters here. ConnectionLost is set before CancelAsync so that
        /// the completion handler, which checks it, reports this cancel.
        /// </summary>
        private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
        {
            if (e.IsAvailable)
            {
                return;
            }

            this.ConnectionLost = true;

            if (_client.IsBusy)
            {
                _client.CancelAsync();
            }
        }

        /// <summary>
        /// Relays the WebClient's progress events unchanged, sender included.
        /// </summary>
        public event DownloadProgressChangedEventHandler DownloadAlvoviaPercentUpdated;

        public event AsyncCompletedEventHandler DownloadFileCompleted;

        private void _client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            if (DownloadAlvoviaPercentUpdated != null)
            {
                DownloadAlvoviaPercentUpdated(sender, e);
            }
        }

        public bool CancelDownload { get; set; }
        /// <summary>
        /// Set when the network drops during a download; the completion handler reads it.
        /// </summary>
        public bool ConnectionLost { get; set; }

        private bool VersionCompare(VersionInfo v1, VersionInfo v2)
        {
            bool result = false;
            if (v2.major > v1.major)
            {
                result = true;
            }
            else if (v2.major == v1.major)
            {
                if (v2.minor > v1.minor)
                {
                    result = true;
                }
                else if (v2.minor == v1.minor)
                {
                    if (v2.bugfix > v1.bugfix)
                    {
                        result = true;
                    }
                    else if (v2.bugfix == v1.bugfix)
                    {
                        if (v2.point > v1.point)
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns a new Uri on each call, built from the absolute form of the server address.
        /// </summary>
        public Uri BaseUri
        {
            get
            {
                return new Uri(this.httpPath.AbsoluteUri);
            }
        }

        public string AlvoviaFolderRelative(string fileName = "")
        {
            return GlobalSettings.Instance.HttpDetails.ServerPath + "/softwareInstall/" + fileName;
        }

        public string FirmwareFolderRelative(string fileName = "")
        {
            return GlobalSettings.Instance.HttpDetails.ServerPath + "/deviceFirmware/" + fileName;
        }

        public Uri ConfigFolder
        {
            get
            {
                return new Uri(this.httpPath, "configFiles");
            }
        }

        public string ConfigFolderRelative(string fileName = "")
        {
            return GlobalSettings.Instance.HttpDetails.ServerPath + "/configFiles/" + fileName;
        }

        /// <summary>
        /// Each CRC list URI joins BaseUri with its folder path and crcListName.
        /// </summary>
        protected Uri SICrcListFilePath
        {
            get
            {
                return new Uri(BaseUri, AlvoviaFolderRelative(crcListName));
            }
        }

        public Uri FFCrcListFilePath
        {
            get
            {
                return new Uri(BaseUri, FirmwareFolderRelative(crcListName));
            }
        }

        public Uri CFCrcListFilePath
        {
            get
            {
                return new Uri(BaseUri, ConfigFolderRelative(crcListName));
            }
        }

        /// <summary>
        /// Downloads and parses the installer CRC list on first use. Any failure, whether network
        /// or parse, is swallowed and an empty map is cached, so there is no retry and later
        /// lookups find nothing.
        /// </summary>
        private Dictionary<string, UInt32> SoftwareInstallFiles
        {
            get
            {
                if (this._softwareInstallFiles == null)
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(_client.OpenRead(SICrcListFilePath)))
                        {
                            _softwareInstallFiles = ParseCRCListFile(sr);
                        }
                    }
                    catch (Exception)
                    {
                        _softwareInstallFiles = new Dictionary<string, UInt32>();
                    }
                }
                return _softwareInstallFiles;
            }
        }

        /// <summary>
        /// Uses the same lazy, failure-to-empty pattern as SoftwareInstallFiles, for the firmware
        /// folder list.
        /// </summary>
        private Dictionary<string, UInt32> FirmwareInstallFiles
        {
            get
            {
                if (this._firmwareInstallFiles == null)
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(_client.OpenRead(FFCrcListFilePath)))
                        {
                            _firmwareInstallFiles = ParseCRCListFile(sr);
                        }
                    }
                    catch(Exception)
                    {
                        _firmwareInstallFiles = new Dictionary<string, UInt32>();
                    }
                }
                return _firmwareInstallFiles;
            }
        }

        private Dictionary<string, UInt32> _configInstallFiles;
        /// <summary>
        /// Uses the same lazy, failure-to-empty pattern, for the config folder list.
        /// </summary>
        private Dictionary<string, UInt32> ConfigInstallFiles
        {
            get
            {
                if (this._configInstallFiles == null)
                {
                    try
                    {
                        using (StreamReader sr = new StreamReader(_client.OpenRead(CFCrcListFilePath)))
                        {
                            _configInstallFiles = ParseCRCListFile(sr);
                        }
                    }
                    catch(Exception)
                    {
                        _configInstallFiles = new Dictionary<string, uint>();
                    }
                }
                return _configInstallFiles;
            }
        }

        /// <summary>
        /// Probes the server by fetching and parsing the installer list and then discarding the
        /// result. Failures surface as exceptions rather than false, and the cached map is not
        /// filled.
        /// </summary>
        public bool Connect()
        {
            using (StreamReader sr = new StreamReader(_client.OpenRead(SICrcListFilePath)))
            {
                this.ParseCRCListFile(sr);
            }
            return true;
        }

        /// <summary>
        /// Each line is "name,hexvalue", so "a.msi,1F" stores 0x1F = 31 under "a.msi". Lines
        /// without a comma are skipped, a repeated name keeps its last value, extra fields are
        /// ignored, and a non-hex value throws.
        /// </summary>
        private Dictionary<string, UInt32> ParseCRCListFile(StreamReader reader)
        {
            Dictionary<string, UInt32> result = new Dictionary<string, uint>();
            result = new Dictionary<string, uint>();
            while (!reader.EndOfStream)
            {
                string line = reader.ReadLine();
                string[] parts = line.Split(',');
                if (parts.Length < 2)
                { continue; }
                result[parts[0]] = UInt32.Parse(parts[1], System.Globalization.NumberStyles.HexNumber);
            }

            return result;
        }

        /// <summary>
        /// Returns the newest listed installer above currentVersion, or an empty string if none is
        /// newer. ver is raised to each better match, so the scan ends on the highest version.
        /// </summary>
        public string GetAlvoviaFileName(string currentVersion)
        {
            VersionInfo ver = ParseVersion(currentVersion);

            VersionInfo newVersion;
            string result = string.Empty;

            string alvoviaPrepend = "ALVOVIA-";
            string fileName = string.Empty;

            string alvoviaPostpend = "_x86.msi";
            // IntPtr.Size is 8 in a 64-bit process, so the installer's bitness follows the running
            // process.
            if (IntPtr.Size == 8)
            {
                alvoviaPostpend = "_x64.msi";
            }

            foreach (string key in SoftwareInstallFiles.Keys)
            {
                fileName = key;

                if (fileName.StartsWith(alvoviaPrepend) && fileName.EndsWith(alvoviaPostpend))
                {
                    newVersion = ParseVersion(fileName.Substring(alvoviaPrepend.Length, fileName.Length - alvoviaPrepend.Length - alvoviaPostpend.Length));

                    if (VersionCompare(ver, newVersion))
                    {
                        ver = newVersion;
                        result = fileName;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the same newest-wins scan over config databases named HCFF_&lt;hex&gt;.db,
        /// comparing the hex number with currentVersion.
        /// </summary>
        public string GetHcffFileName(Int64 currentVersion)
        {
            Int64 curVersion = currentVersion;

            string result = string.Empty;

            string hcffPrepend = "HCFF_";
            string hcffPostpend = ".db";

            string fileName = string.Empty;
            Int64 keyVer;
            string tempStr;

            foreach (string key in ConfigInstallFiles.Keys)
            {
                fileName = key;


                if (fileName.StartsWith(hcffPrepend) && fileName.EndsWith(hcffPostpend))
                {
                    tempStr = fileName.Substring(hcffPrepend.Length, fileName.Length - hcffPrepend.Length - hcffPostpend.Length);
                    // AllowHexSpecifier parses bare hex digits, so "HCFF_1A.db" gives 26 and is
                    // picked over a current version of 20. A middle part that isn't hex throws out
                    // of this method.
                    keyVer = Int64.Parse(tempStr, NumberStyles.AllowHexSpecifier);

                    if (keyVer > curVersion)
                    {
                        curVersion = keyVer;
                        result = fileName;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Splits on dots into major, minor, bugfix and point. Parts past the fourth are ignored,
        /// and a non-numeric part throws from Convert.ToInt32.
        /// </summary>
        public VersionInfo ParseVersion(string version)
        {
            VersionInfo result;
            result = new VersionInfo();
            string[] parts = version.Split('.');

            int verpart = 0;
            foreach (string part in parts)
            {
                switch (verpart)
                {
                    case 0:
                        result.major = Convert.ToInt32(part);
                        break;
                    case 1:
                        result.minor = Convert.ToInt32(part);
                        break;
                    case 2:
                        {
                            int cnt = 0;
                            int beta = 0;

                            // If "Beta" appears anywhere in the third part, its first four
                            // characters are dropped, so "Beta7" parses as 7.
                            if (part.IndexOf("Beta", StringComparison.OrdinalIgnoreCase) >= 0)
                            {
                                beta = "Beta".Length;
                                cnt = beta;
                            }
                            result.bugfix = Convert.ToInt32(part.Substring(cnt, part.Length - beta));
                        }
                        break;
                    case 3:
                        result.point = Convert.ToInt32(part);
                        break;
                }
                verpart++;
            }

            return result;
        }

        /// <summary>
        /// Starts the download on a thread-pool task whose result only says whether the transfer
        /// began: false if the client is busy or setup threw. Completion arrives later through
        /// DownloadFileCompleted.
        /// </summary>
        public Task<bool> DownloadFileAsync(Uri remoteFile, string localFile)
        {
            Task<bool> downloadTask = new Task<bool>(() =>
            {
                bool result = true;
                try
                {
                    _logger.DebugFormat("Attempting to download async {0} to {1}", remoteFile, localFile);

                    if (_client.IsBusy)
                    {
                        return false;
                    }
                    // Subscribed once per active download; the completion handler removes it.
                    if (_networkChangeHandler == null)
                    {
                        _networkChangeHandler = new NetworkAvailabilityChangedEventHandler(NetworkChange_NetworkAvailabilityChanged);
                        NetworkChange.NetworkAvailabilityChanged += _networkChangeHandler;
                    }

                    // The download lands beside the target, for example "C:\d\a.msi" goes to
                    // "C:\d\a.msitemp", so a partial file never replaces the target.
                    string localTempFile = localFile + "temp";
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFile)));

                    if (File.Exists(localTempFile))
                    {
                        File.Delete(localTempFile);
                    }

                    // The handler is attached before the start call so that it sees this
                    // download's completion.
                    _client.DownloadFileCompleted += DownloadFileCompletedAction(localFile, localTempFile);
                    _client.DownloadFileAsync(remoteFile, localTempFile);
                }
                catch (Exception)
                {
                    result = false;
                }
                return result;
            });

            downloadTask.Start();

            return downloadTask;
        }

        /// <summary>
        /// A blocking version of the same temp-then-rename scheme that returns false on any
        /// exception instead of throwing.
        /// </summary>
        public bool DownloadFile(Uri remoteFile, string localFile)
        {
            bool result = true;
            try
            {
                _logger.DebugFormat("Attempting to download {0} to {1}", remoteFile, localFile);
                string localTempFile = localFile + "temp";
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(localFile)));

                if (File.Exists(localTempFile))
                {
                    File.Delete(localTempFile);
                }

                _client.DownloadFile(remoteFile, localTempFile);

                if (!File.Exists(localTempFile))
                {
                    return false;
                }

                if (File.Exists(localFile))
                {
                    File.Delete(localFile);
                }
                Microsoft.VisualBasic.FileIO.FileSystem.RenameFile(localTempFile, Path.GetFileName(localFile));

                File.Delete(localTempFile);
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Picks the first firmware file whose name starts with the two-digit uppercase hex family
        /// and model; for example, family 5 and model 26 give the prefix "05_1A_". Matching follows
        /// dictionary enumeration order, and no match returns an empty string.
        /// </summary>
        public string GetFirmwareFileName(byte family, byte model)
        {
            string result = string.Empty;

            string fam = string.Format("{0:X}", family);
            string mod = string.Format("{0:X}", model);

            if (fam.Length == 1)
            {
                fam = "0" + fam;
            }

            if (mod.Length == 1)
            {
                mod = "0" + mod;
            }
            string firmPrepend = fam + "_" + mod + "_";
            string fileName = string.Empty;

            foreach (string key in FirmwareInstallFiles.Keys)
            {
                fileName = key;

                if (fileName.StartsWith(firmPrepend))
                {
                    result = fileName;
                    break;
                }
            }

            return result;
        }
    }
}
