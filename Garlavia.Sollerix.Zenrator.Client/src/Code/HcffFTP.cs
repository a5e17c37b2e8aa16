using System;
using Chilkat;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;


namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    /// <summary>
    /// Same connection pattern as FirmwareFTP, but for HCFF_&lt;hex&gt;.db files in configFiles.
    /// </summary>
    public class HcffFTP : ViewModelBase
    {
        Ftp2.FtpPercentDoneEventHandler _percentDoneHandler;//This is a reference to the function that should be used to return the percentage
        public event Ftp2.FtpPercentDoneEventHandler DownloadHcffPercentUpdated
        {
            add
            {
                _percentDoneHandler += new Ftp2.FtpPercentDoneEventHandler(value);
            }
            remove
            {
                _percentDoneHandler -= new Ftp2.FtpPercentDoneEventHandler(value);
            }
        }
        
        public bool CancelDownload
        {
            get;
            set;
        }

        Ftp2 _chilkatFTP; //an OOB library for handling FTP transfers
        TFTPElement _myHcffConfig;//A struct that holds our FTP configuration elements

        public HcffFTP() : base(Client.Settings.GlobalSettings.Instance.ClientLogger)
        {
            _chilkatFTP = new Ftp2();
        }

        //Configure this for our environment
        public void Init(TFTPElement elem)
        {
            _myHcffConfig = elem;
        }

        //Connect to the configured server. Return true if successful or false on failure
        public bool Connect()
        {
            string message = string.Empty;

            bool success;

            success = _chilkatFTP.UnlockComponent("YOUR_CHILKAT_UNLOCK_CODE");
            if (success != true)
            {
                Logger.Warn(_chilkatFTP.LastErrorText);
                return false;
            }

      

            //set properties
            _chilkatFTP.Username = _myHcffConfig.Username;
            _chilkatFTP.Password = _myHcffConfig.Password;
            _chilkatFTP.Port = _myHcffConfig.Port;
            _chilkatFTP.Hostname = _myHcffConfig.IP;
            _chilkatFTP.Passive = true;
            _chilkatFTP.ConnectTimeout = _myHcffConfig.Timeout;
            // Limits the listing used by GetHcffFileName to *.db entries.
            _chilkatFTP.ListPattern = "*.db";
            _chilkatFTP.EnableEvents = true;
            _chilkatFTP.AutoGetSizeForProgress = true;

            // Every Connect call adds another subscription, so progress is raised once per Connect
            // made on this instance.
            _chilkatFTP.OnFtpPercentDone += new Ftp2.FtpPercentDoneEventHandler(_chilkatFTP_OnFtpPercentDone);
            //  Connect to the FTP server.

            success = _chilkatFTP.Connect();
            if (success != true)
            {
                Logger.Warn(_chilkatFTP.LastErrorText);
                return false;
            }



            //  Set the current remote directory.
            success = _chilkatFTP.ChangeRemoteDir("configFiles");
            if (success != true)
            {
                _chilkatFTP.Disconnect();
                // Unlike the firmware client, this failure is logged at Debug, not Warn.
                Logger.Debug(_chilkatFTP.LastErrorText);
                return false;
            }
            return true;
        }

        //Disconnect the session for this FTP client
        public void Disconnect()
        {
            _chilkatFTP.Disconnect();
        }

        //Get the count of the files available on the server
        public int GetFileCount()
        {
            //  Count the remote files.
            int i;


            int nFiles = 0;
            bool isDir;
            int numFilesAndDirs = _chilkatFTP.NumFilesAndDirs;
            // A negative count means the listing failed; it is logged and reported as zero.
            // Directories are not counted.
            if (numFilesAndDirs < 0)
            {
                Logger.Warn(_chilkatFTP.LastErrorText);
                return 0;
            }
            for (i = 0; i <= numFilesAndDirs - 1; i++)
            {
                isDir = _chilkatFTP.GetIsDirectory(i);
                if (isDir == false)
                {
                    nFiles = nFiles + 1;
                }
            }
            return nFiles;
        }

        //Download the file specified to this directory
        public bool DownloadFile(string remoteFile, string localFile)
        {
            _chilkatFTP.Passive = true;
            // Binary mode is set before every get, so the database bytes are not altered.
            if (_chilkatFTP.SetTypeBinary() == false)
            {
                Logger.Warn(_chilkatFTP.LastErrorText);
                return false;
            }

            //  Download the file.
            if (_chilkatFTP.GetFile(remoteFile, localFile) == true)
            {
                return true;
            }
            else
            {
                Logger.Warn(_chilkatFTP.LastErrorText);
                return false;
            }
        }

        //Get the name of the newest Hcff file on the server that is later than the current version
        public string GetHcffFileName(long currentVersion)
        {
            // Returns the highest hex version strictly above currentVersion. Example: with current
            // 0x25, HCFF_26.db beats HCFF_1F.db, and an equal version is never returned. An empty
            // or failed listing skips the loop and returns empty.
            long tmp = currentVersion;
            long hex;
            string targetFilename = string.Empty;
            string hcffPrefix = "HCFF_";
            string hcffExt = ".db";
            string str = string.Empty;

            for (int i = 0; i < _chilkatFTP.NumFilesAndDirs; i++)
            {
                str = _chilkatFTP.GetFilename(i);
                //If it has the known Hcff prefix and extension, compare its hex version
                if (str.StartsWith(hcffPrefix) && str.EndsWith(hcffExt))
                {
                    string strHex = str.Substring(hcffPrefix.Length, str.Length - hcffPrefix.Length - hcffExt.Length);
                    // Read as hex without "0x": "HCFF_1A.db" gives 26. A name that is not hex
                    // throws FormatException out of this method.
                    hex = int.Parse(strHex, System.Globalization.NumberStyles.AllowHexSpecifier);
                    if (hex > tmp)
                    {
                        tmp = hex;
                        targetFilename = str;
                    }
                }
            }

            //If no newer file was found, we'll return empty string
            return targetFilename;
        }

        void _chilkatFTP_OnFtpPercentDone(object sender, FtpPercentDoneEventArgs args)
        {

            // CancelDownload is not cleared here, so later transfers also abort until the caller
            // resets it.
            if (CancelDownload)
            { args.Abort = true; }

            if (_percentDoneHandler != null)//if the event is subscribed to
            { _percentDoneHandler(sender, args); }



        }
    }
}
