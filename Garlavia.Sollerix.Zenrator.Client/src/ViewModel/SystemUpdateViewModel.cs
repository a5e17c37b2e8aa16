/*
 * Checks whether the network is reachable and, if it is, looks first for an operating-software
 * update and then for a database update. The results go into GlobalSettings file names, which the
 * bound properties read. A dispatcher timer started in the constructor fires once and drives the
 * whole sequence: CheckForNetwork pings, CheckForALVOVIAUpdates tries FTP and falls back to HTTP,
 * and CheckForHCFFUpdates runs only when no software update was found, comparing the local HCFF.db
 * revision with the server's. Setting StatusMessage raises no change notification, so UpdateUI is
 * called after each change to refresh the view.
 */
using System;
using System.Linq;
using System.Text;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.Code;
using System.Windows.Threading;
using System.Threading.Tasks;
using System.Net.NetworkInformation;
using System.Data.SQLite;
using Garlavia.Sollerix.Zenrator.Client.Service;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel
{
    public class SystemUpdateViewModel : DialogViewModelBase
    {
        #region Class/Static Variables
        private readonly IDialogService _dialogService;
        private DispatcherTimer _startupTimer;
        private VersionInfo ALVOVIAUpdateVersion;
        private long HCFFUpdateVersion;
        /// <summary>
        /// Static, so every subscriber hears from every instance. It is raised on each
        /// NetworkAvailable assignment, including assignments that leave the value unchanged.
        /// </summary>
        public static EventHandler<UpdateServerCommunicationArgs> OnNetworkConnectionChanged;
        private bool _networkAvailable;
        private string _statusMessage = string.Empty;
        #endregion

        public SystemUpdateViewModel()
            : base(GlobalSettings.Instance.ClientLogger)
        {
            DisplayName = UIStrings.Look_For_Updates;
            _dialogService = ServiceLocator.Resolve<IDialogService>();
            StatusMessage = UIStrings.Finding_Updates;
            // The update checks run once, half a second after this view model is made.
            _startupTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 500), DispatcherPriority.Normal, Timer_Startup, Dispatcher.CurrentDispatcher);
        }
        public int WindowWidth
        {
            get { return 400; }
        }
        public int WindowHeight
        {
            get { return 150; }
        }
        public string StatusMessage
        {
            get { return _statusMessage; }
            // Plain setter: the view only sees a new message after UpdateUI raises
            // "StatusMessage".
            set
            {
                _statusMessage = value;
            }
        }
        public bool NetworkAvailable
        {
            get { return _networkAvailable; }
            // Besides storing the value, this raises InstallOk, which mirrors this flag, so
            // anything bound to InstallOk is enabled exactly when the last ping check succeeded.
            set
            {
                _networkAvailable = value;
                if (OnNetworkConnectionChanged != null)
                {
                    OnNetworkConnectionChanged(this, new UpdateServerCommunicationArgs(_networkAvailable));
                }
                OnPropertyChanged("InstallOk");
            }
        }
        public bool InstallOk
        {
            get { return _networkAvailable; }
        }
        /// <summary>
        /// The software update takes precedence. When both file names are set, only the software
        /// entry is reported, and with neither set the plain database label is shown.
        /// </summary>
        public string SystemUpdate_Message
        {
            get 
            {
                if (!String.IsNullOrEmpty(GlobalSettings.Instance.AlvoviaUpdateFileName))
                {
                    return UIStrings.StartView_SelvenorOperatingSoftware + " (" + UIStrings.Settings_UpdateAvailable + ")";
                }

                if (!String.IsNullOrEmpty(GlobalSettings.Instance.HcffUpdateFileName))
                {
                    return UIStrings.HCFF_Database + " (" + UIStrings.Settings_UpdateAvailable + ")";
                }
                
                return UIStrings.HCFF_Database;
            }
        }
        public string AssemblyVersion
        {
            get 
            {
                return Utility.getVersion();            
            }
        }
        private void UpdateUI()
        {
            OnPropertyChanged("StatusMessage");
            OnPropertyChanged("NetworkAvailable");
            OnPropertyChanged("SystemUpdate_Message");
        }
        /// <summary>
        /// Returns true only when an ICMP echo gets a successful reply within 300 ms. Any
        /// exception, such as an unresolvable host, yields false.
        /// </summary>
        private bool PingHost(string hostName = "")
        {
            // A host set in the configuration (NetworkCheckHost) is pinged instead of the DNS
            // server and the public resolver.
            string checkHost = Garlavia.Sollerix.Zenrator.Config.Util.CnnStringRetreiver.GetKeyValue("NetworkCheckHost");
            // The configured host overrides the argument, so when it is set, both calls in
            // CheckForNetwork and nw ping that same host.
            if (!String.IsNullOrEmpty(checkHost))
                hostName = checkHost;
            try
            {
                // With no host given, the target is the first DNS server address of the first
                // interface that lists one. The fixed fallback is used only when no interface
                // reports a DNS server.
                if (hostName == "")
                {
                    foreach (NetworkInterface n in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        IPInterfaceProperties p = n.GetIPProperties();
                        IPAddressCollection addr = p.DnsAddresses;

                        if (addr.Count > 0)
                        {
                            hostName = addr[0].ToString();
                            break;
                        }
                    }

                    if (hostName == "")
                    {
                        hostName = "8.8.8.8";  //Default to Google
                    }
                }

                Ping pingSender = new Ping();

                PingOptions options = new PingOptions();

                // Use the default Ttl value which is 128,
                // but change the fragmentation behavior.
                options.DontFragment = true;

                // Create a buffer of 32 bytes of data to be transmitted.
                string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                byte[] buffer = Encoding.ASCII.GetBytes(data);
                int timeout = 300; //Milliseconds
                PingReply reply = pingSender.Send(hostName, timeout, buffer, options);

                return (reply.Status == IPStatus.Success);
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Tries FTP first and uses HTTP only when the FTP connection fails or a step on the FTP
        /// path throws. An FTP session that succeeds but finds nothing leaves the name empty and
        /// does not try HTTP. The result lands in GlobalSettings.Instance.AlvoviaUpdateFileName.
        /// </summary>
        public void CheckForALVOVIAUpdates()
        {
            AlvoviaFTP hosftp = new AlvoviaFTP();
            AlvoviaHTTP hoshttp = new AlvoviaHTTP();
            hosftp.Init(GlobalSettings.Instance.FTPElement);
            bool useHttpProtocol = true;

            if (hosftp.Connect())
            {
                try
                {
                    GlobalSettings.Instance.AlvoviaUpdateFileName = hosftp.GetAlvoviaFileName(AssemblyVersion);

                    if (!string.IsNullOrEmpty(GlobalSettings.Instance.AlvoviaUpdateFileName))
                    {
                        // The version is the text between the first '-' and the next '_', e.g.
                        // "pkg-1.4.2_setup" gives "1.4.2". A name without '-' makes parts1[1]
                        // throw, which sends control to the HTTP fallback.
                        var parts1 = GlobalSettings.Instance.AlvoviaUpdateFileName.Split('-');
                        var parts2 = parts1[1].Split('_');
                        var verString = parts2[0];
                        ALVOVIAUpdateVersion = hosftp.ParseVersion(verString);
                    }
                    useHttpProtocol = false;
                }
                catch (Exception)
                {
                    useHttpProtocol = true;
                }
                finally
                {
                    // Runs on both success and failure, so the FTP session is closed before any
                    // HTTP attempt.
                    hosftp.Disconnect();
                }
            }

            if (useHttpProtocol)
            {
                // A failure on the HTTP path is treated as no update found.
                try
                {
                    // AssemblyVersion returns this same Utility.getVersion() value, so both paths
                    // compare against the running version.
                    GlobalSettings.Instance.AlvoviaUpdateFileName = hoshttp.GetAlvoviaFileName(Utility.getVersion());

                    if (!string.IsNullOrEmpty(GlobalSettings.Instance.AlvoviaUpdateFileName))
                    {
                        var parts1 = GlobalSettings.Instance.AlvoviaUpdateFileName.Split('-');
                        var parts2 = parts1[1].Split('_');
                        var verString = parts2[0];
                        ALVOVIAUpdateVersion = hoshttp.ParseVersion(verString);
                    }
                }
                catch (Exception)
                {
                    // Clearing the name makes the startup check treat this as no software update
                    // and go on to the database check.
                    GlobalSettings.Instance.AlvoviaUpdateFileName = string.Empty;
                }
            }
        }
        /// <summary>
        /// Reads the revision of the local HCFF.db and asks the FTP server for a newer database
        /// file name, or the HTTP service when FTP cannot connect. If the local revision cannot be
        /// read, the method returns early and leaves HcffUpdateFileName as it was.
        /// </summary>
        public void CheckForHCFFUpdates()
        {
            //Get the HCFF version currently active on the system
            SQLiteConnection currentDatabaseVersion = null;
            int currentVersionNumber = 0;

            try
            {
                string sondeConfigPath = Garlavia.Sollerix.Zenrator.Config.Util.CnnStringRetreiver.GetKeyValue("SondeConfig");

                // Opens HCFF.db inside the folder named by the SondeConfig key, with the rollback
                // journal kept in persist mode.
                string cnn = string.Format("data source=\"{0}\\HCFF.db\"; Journal Mode = Persist;", sondeConfigPath);
                currentDatabaseVersion = new SQLiteConnection(cnn);

                currentDatabaseVersion.Open();
                SQLiteCommand cmd = currentDatabaseVersion.CreateCommand();
                cmd.CommandText = "select database_rev from header where rowid= 1";
                cmd.CommandType = System.Data.CommandType.Text;

                var result = cmd.ExecuteScalar();
                // Characters 5 to 12 of the revision are read as eight hex digits, e.g. a slice of
                // "0000001A" gives 26. A null, short or non-hex value throws and ends in the catch
                // below.
                var verString = ((string)result).Substring(5, 8);
                currentVersionNumber = int.Parse(verString, System.Globalization.NumberStyles.AllowHexSpecifier);
                currentDatabaseVersion.Close();
            }
            catch (Exception)
            {
                // Closes the connection only when it got as far as opening, since Open itself may
                // be what threw.
                if (currentDatabaseVersion != null && currentDatabaseVersion.State == System.Data.ConnectionState.Open)
                {
                    currentDatabaseVersion.Close();
                }
                return;
            }
            HcffFTP hcffFTP = new HcffFTP();
            AlvoviaHTTP httpFTP = new AlvoviaHTTP();
            hcffFTP.Init(GlobalSettings.Instance.FTPElement);
            // Unlike the software check, this part has no catch, so an exception from the FTP or
            // HTTP client reaches the caller, Timer_Startup.
            if (hcffFTP.Connect())
            {
                GlobalSettings.Instance.HcffUpdateFileName = hcffFTP.GetHcffFileName(currentVersionNumber);
                if (!string.IsNullOrEmpty(GlobalSettings.Instance.HcffUpdateFileName))
                {
                    // The server file name carries its revision at the same offset as the local
                    // value and is read the same way.
                    var verString = GlobalSettings.Instance.HcffUpdateFileName.Substring(5, 8);
                    HCFFUpdateVersion = int.Parse(verString, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
                hcffFTP.Disconnect();
            }
            else
            {
                GlobalSettings.Instance.HcffUpdateFileName = httpFTP.GetHcffFileName(currentVersionNumber);
                if (!string.IsNullOrEmpty(GlobalSettings.Instance.HcffUpdateFileName))
                {
                    var verString = GlobalSettings.Instance.HcffUpdateFileName.Substring(5, 8);
                    HCFFUpdateVersion = int.Parse(verString, System.Globalization.NumberStyles.AllowHexSpecifier);
                }
            }
        }

        /// <summary>
        /// Record the Last time this was called, so we don't have to do this a lot.
        /// </summary>
        DateTime LastPingTime { get; set; }
        /// <summary>
        /// Sync method to ping a server.
        /// </summary>
        /// <returns>true if a host responded</returns>
        public bool CheckForNetwork()
        {
            // To reduce the # times we do this, limit it to every 30 seconds.
            DateTime now = DateTime.Now;
            // LastPingTime starts at DateTime.MinValue, so the first call always pings. Within 30
            // seconds of the last real check, the cached flag is returned without touching the
            // network or the status text.
            if (LastPingTime.AddSeconds(30) > now)
            {
                return NetworkAvailable;
            }

            LastPingTime = DateTime.Now;

            // Up to two rounds, each trying the default host and then the fixed fallback, so at
            // most four pings of 300 ms each, stopping at the first success. This blocks the
            // calling thread.
            int retry = 2;
            bool bFinished = false;
            while ((retry-- > 0) && (!bFinished))
            {
                bFinished = PingHost("");
                if (!bFinished)
                    bFinished = PingHost("8.8.8.8");
            }

            if (bFinished)
            {
                NetworkAvailable = true;
                UpdateUI();
            }
            else
            {
                // Set before NetworkAvailable so that the following UpdateUI publishes the message
                // and the flag together.
                StatusMessage = UIStrings.File_Update_Site_Not_Found;
                NetworkAvailable = false;
                UpdateUI();
            }

            return NetworkAvailable;
        }
        /// <summary>
        /// Async version of the method, so we won't block the UI
        /// </summary>
        public async Task<bool> CheckForNetworkAsync()
        {
            // Runs nw on a thread-pool thread: a single round with no 30-second throttle and no
            // LastPingTime update, so it always pings. Its property setters and change
            // notifications therefore run off the dispatcher thread.
            var t = new Task<bool>(() => nw());

            t.Start();
            return await t; 
        }
        #region Event Handlers
        /// <summary>
        /// Fires once: the timer is stopped and cleared first, and the null check makes any later
        /// tick do nothing.
        /// </summary>
        private void Timer_Startup(object sender, EventArgs a)
        {
            if (_startupTimer != null)
            {
                _startupTimer.Stop();
                _startupTimer = null;

                // When no host answers, CheckForNetwork has already set the not-found message, so
                // no update check runs.
                if (CheckForNetwork())
                {
                    CheckForALVOVIAUpdates();

                    // The database check is skipped while a software update is pending, so
                    // SystemUpdate_Message then reports only the software update.
                    if (String.IsNullOrEmpty(GlobalSettings.Instance.AlvoviaUpdateFileName))
                        CheckForHCFFUpdates();

                    if (String.IsNullOrEmpty(GlobalSettings.Instance.AlvoviaUpdateFileName) &&
                        String.IsNullOrEmpty(GlobalSettings.Instance.HcffUpdateFileName))
                    {
                        StatusMessage = UIStrings.No_Updates_Found;
                    }else{
                        // An empty status leaves SystemUpdate_Message as the only text describing
                        // the update that was found.
                        StatusMessage = string.Empty;
                    }

                    UpdateUI();
                }
            }
        }
        #endregion
        /// <summary>
        /// Same as the loop in CheckForNetwork but with one round, so at most two pings.
        /// </summary>
        private bool nw()
        {
            int retry = 1;
            bool bFinished = false;
            while ((retry-- > 0) && (!bFinished))
            {
                bFinished = PingHost("");
                if (!bFinished)
                    bFinished = PingHost("8.8.8.8");
            }

            if (bFinished)
            {
                NetworkAvailable = true;
                UpdateUI();
            }
            else
            {
                StatusMessage = UIStrings.File_Update_Site_Not_Found;
                NetworkAvailable = false;
                UpdateUI();
            }

            return NetworkAvailable;
        }
    }
}
