using System;
using System.Linq;
using Chilkat;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    public class FirmwareFTP : ViewModelBase
    {
    
        Ftp2.FtpPercentDoneEventHandler _percentDoneHandler;//This is a reference to the function that should be used to return the percentage
        public event Ftp2.FtpPercentDoneEventHandler DownloadFirmwarePercentUpdated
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
        TFTPElement _myConfig;//A struct that holds our FTP configuration elements

        public FirmwareFTP() : base(Client.Settings.GlobalSettings.Instance.ClientLogger)
        {
            _chilkatFTP = new Ftp2();
        }

        //Configure this for our environment
        public void Init(TFTPElement elem)
        {
            _myConfig = elem;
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
            _chilkatFTP.Username = _myConfig.Username;
            _chilkatFTP.Password = _myConfig.Password;
            _chilkatFTP.Port = _myConfig.Port;
            _chilkatFTP.Hostname = _myConfig.IP;
            _chilkatFTP.Passive = true;
            _chilkatFTP.ConnectTimeout = _myConfig.Timeout;
            _chilkatFTP.ListPattern = "*.bin";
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
            success = _chilkatFTP.ChangeRemoteDir("deviceFirmware");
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
            if (_chilkatFTP.GetFile(remoteFile, localFile) != true)
            {
                Logger.Warn(_chilkatFTP.LastErrorText);
                return false;
            }

            return true;
        }

        //Get the file name that matches the family/model present on the server
        public string GetFirmwareFileName(byte family, byte model)
        {
            string targetFilename = string.Empty;
            string firmwarePrefix;

            string fmh = string.Format("{0:X}", family);
            string mdh = string.Format("{0:X}", model);

            //If the hex value is only one character (ie, '5'), we need to prefix a zero to it to make it seem like a hex value instead of part of a decimal value
            if (fmh.Length == 1)
            { fmh = "0" + fmh; }

            if (mdh.Length == 1)
            { mdh = "0" + mdh; }            

            firmwarePrefix = fmh + "_" + mdh + "_"; //Build a string with the correct format - `01_08_XXXX.bin
            string str = string.Empty;

            if (_chilkatFTP.NumFilesAndDirs == 0 || _chilkatFTP.NumFilesAndDirs == -1)
            { throw new Exception("Couldn't get firmware listing from FTP"); }

            for (int i = 0; i < _chilkatFTP.NumFilesAndDirs; i++)
            {
                str = _chilkatFTP.GetFilename(i);
                //If it starts with the portion of firmware file name that is known, then we can break
                if (str.StartsWith(firmwarePrefix))
                {
                    targetFilename = str;
                    break;
                }
            }

            //If none was found with the correct first part of the name, we'll return empty string
            return targetFilename;

        }

        void _chilkatFTP_OnFtpPercentDone(object sender, FtpPercentDoneEventArgs args)
        {

            if (CancelDownload)
            { args.Abort = true; }

            if (_percentDoneHandler != null)//if the event is subscribed to
            { _percentDoneHandler(sender, args); }
         


        }

    }
    
   
}
