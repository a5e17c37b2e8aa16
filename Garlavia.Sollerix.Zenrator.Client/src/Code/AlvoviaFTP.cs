namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    using Chilkat;
    using Garlavia.Sollerix.Zenrator.Client.ViewModel;
    using System;
    using System.Diagnostics.CodeAnalysis;

    public class AlvoviaFTP : ViewModelBase
    {
        
        Ftp2.FtpPercentDoneEventHandler _percentDoneHandler;//This is a reference to the function that should be used to return the percentage
        public event Ftp2.FtpPercentDoneEventHandler DownloadAlvoviaPercentUpdated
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
        
        private Ftp2 _chilkatFTP; //an OOB library for handling FTP transfers
        private TFTPElement _myAlvoviaConfig;//A struct that holds our FTP configuration elements

        public AlvoviaFTP() : base(Client.Settings.GlobalSettings.Instance.ClientLogger)
        {
            _chilkatFTP = new Ftp2();
        }

        public bool CancelDownload
        {
            get;
            set;
        }

        private bool VersionCompare(VersionInfo v1, VersionInfo v2)
        {
            
            bool newerVersion = false;

            if (v2.major > v1.major)
            { newerVersion = true; }

            else if(v2.major == v1.major)
            {
                if (v2.minor > v1.minor)
                { newerVersion = true; }
                else if (v2.minor == v1.minor)
                {
                    if (v2.bugfix > v1.bugfix)
                    { newerVersion = true; }
                    else if (v2.bugfix == v1.bugfix)
                    {
                        if (v2.point > v1.point)
                        { newerVersion = true; }
                    }
                }
            }

            return newerVersion;

          
        }
       
        //Configure this for our environment
        public void Init(TFTPElement elem)
        {
            _myAlvoviaConfig = elem;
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
            _chilkatFTP.Username = _myAlvoviaConfig.Username;
            _chilkatFTP.Password = _myAlvoviaConfig.Password;
            _chilkatFTP.Port = _myAlvoviaConfig.Port;
            _chilkatFTP.Hostname = _myAlvoviaConfig.IP;
            _chilkatFTP.Passive = true;
            _chilkatFTP.ConnectTimeout = 2;
            _chilkatFTP.ListPattern = "*.msi";
            _chilkatFTP.EnableEvents = true;
            _chilkatFTP.AutoGetSizeForProgress = true;

            _chilkatFTP.OnFtpPercentDone += new Ftp2.FtpPercentDoneEventHandler(_chilkatFTP_OnFtpPercentDone);
            //  Connect to the FTP server.

            success = _chilkatFTP.Connect();
            if (success != true)
            {
                Logger.Warn(_chilkatFTP.LastErrorText);
                return false;
            }



            //  Set the current remote directory.
            success = _chilkatFTP.ChangeRemoteDir("softwareInstall");
            if (success != true)
            {
                _chilkatFTP.Disconnect();
                Logger.Warn(_chilkatFTP.LastErrorText);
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

        //Get the name of the newest installer on the server that is later than the current version
        public string GetAlvoviaFileName(string currentVersion)
        {
            VersionInfo webVer;
            VersionInfo tmp = this.ParseVersion(currentVersion); 

            string targetFilename = string.Empty;
            string alvoviaPrefix = "ALVOVIA-";
            string alvoviaPostFix = string.Empty;
            string str = string.Empty;

            //make sure we download the correct architecture for this machine
            if (IntPtr.Size == 8) //64-bit
            { alvoviaPostFix = "_x64.msi"; }
            else //32-bit
            { alvoviaPostFix = "_x86.msi"; }

            if (_chilkatFTP.NumFilesAndDirs <= 0)
            {
                //No files on the server - incorrect configuration
                throw new FtpConnectionException("No files on the FTP server");
            }

            for (int i = 0; i < _chilkatFTP.NumFilesAndDirs; i++)
            {
                str = _chilkatFTP.GetFilename(i);
                //If it has the known installer prefix and postfix, compare its version
                if (str.StartsWith(alvoviaPrefix) && (str.EndsWith(alvoviaPostFix)))
                {

                    webVer = ParseVersion(str.Substring(alvoviaPrefix.Length, str.Length - alvoviaPrefix.Length - alvoviaPostFix.Length));

                    //VersionCompare returns true if v2 arguement is a later version of the software
                    if (VersionCompare(tmp, webVer))
                    {
                        tmp = webVer;
                        targetFilename = str;
                    }
                }
            }

            //If no newer installer was found, we'll return empty string
            return targetFilename;

        }

        //The event call for our FTP percentage
        void _chilkatFTP_OnFtpPercentDone(object sender, FtpPercentDoneEventArgs args)
        {

            if (CancelDownload)
            { args.Abort = true; }

            if (_percentDoneHandler != null)//if the event is subscribed to
            { _percentDoneHandler(sender, args); }



        }

        //Parse the FTP version into its parts for easy comparison
        public VersionInfo ParseVersion(string version)
        {
            VersionInfo newVersionInfo = new VersionInfo();

            string[] verStrings = version.Split('.');

            int i = 0;
            int offset = 0;
            int beta = 0;
            int pos = 0;

            foreach (string verString in verStrings)
            {
                switch (i)
                {
                    case 0:
                        newVersionInfo.major = Convert.ToInt32(verString);
                        break;
                    case 1:
                        newVersionInfo.minor = Convert.ToInt32(verString);
                        break;
                    case 2:
                        beta = 0;
                        offset = 0;
                        pos = verString.IndexOf("Beta", StringComparison.OrdinalIgnoreCase);
                        if (pos >= 0)
                        {
                            offset = "Beta".Length;
                            beta = offset;
                        }

                        //offset will be zero if the software is not a release candidate (Beta)
                        newVersionInfo.bugfix = Convert.ToInt32(verString.Substring(beta, verString.Length - offset));
                        break;
                    case 3:
                        newVersionInfo.point = Convert.ToInt32(verString);
                        break;
                }

                i++;
            }

            return newVersionInfo;
        }
    }

    //Some helpful custom exceptions
    public class FtpConnectionException : Exception
    {
        public FtpConnectionException(string message)
            : base(message)
        { }
    }
}
