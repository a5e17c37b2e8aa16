// Stand-in for Chilkat's FTP component (Chilkat.Ftp2, Chilkat.FtpPercentDoneEventArgs), a paid
// component that cannot be had here. It holds only the members the client calls. UnlockComponent
// always refuses, so the client's licence check stays in force; the other members do the FTP work
// through FluentFTP.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using FluentFTP;

namespace Chilkat
{
    /// <summary>The progress of a download; setting Abort stops it.</summary>
    public class FtpPercentDoneEventArgs : EventArgs
    {
        public int PercentDone { get; set; }
        public bool Abort { get; set; }
    }

    /// <summary>An FTP client session.</summary>
    public class Ftp2
    {
        public delegate void FtpPercentDoneEventHandler(object sender, FtpPercentDoneEventArgs args);

        public event FtpPercentDoneEventHandler OnFtpPercentDone;

        private FtpClient _client;
        private List<FtpListItem> _listing;

        public string Hostname { get; set; }
        public int Port { get; set; } = 21;
        public string Username { get; set; }
        public string Password { get; set; }
        public bool Passive { get; set; }
        /// <summary>Seconds.</summary>
        public int ConnectTimeout { get; set; } = 30;
        /// <summary>A wildcard pattern (* and ?) that the remote directory listing is filtered by.</summary>
        public string ListPattern { get; set; } = "*";
        public bool EnableEvents { get; set; }
        public bool AutoGetSizeForProgress { get; set; }
        public string LastErrorText { get; private set; } = "";

        /// <summary>Always refuses: this stand-in is not unlocked.</summary>
        public bool UnlockComponent(string unlockCode)
        {
            LastErrorText = "UnlockComponent: the component is not unlocked.";
            return false;
        }

        public bool Connect()
        {
            return Try(() =>
            {
                _client = new FtpClient(Hostname, Username, Password, Port);
                _client.Config.ConnectTimeout = ConnectTimeout * 1000;
                _client.Config.DataConnectionType = Passive ? FtpDataConnectionType.AutoPassive : FtpDataConnectionType.AutoActive;
                _client.Connect();
                _listing = null;
            });
        }

        public bool ChangeRemoteDir(string remoteDir)
        {
            return Try(() =>
            {
                Client.SetWorkingDirectory(remoteDir);
                _listing = null;
            });
        }

        public bool Disconnect()
        {
            return Try(() =>
            {
                if (_client != null)
                    _client.Disconnect();
                _listing = null;
            });
        }

        /// <summary>The number of entries of the remote directory that match ListPattern; -1 on an error.</summary>
        public int NumFilesAndDirs
        {
            get
            {
                if (_listing == null)
                {
                    Regex pattern = new Regex("^" + Regex.Escape(ListPattern ?? "*").Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                    if (!Try(() => _listing = Client.GetListing().Where(item => pattern.IsMatch(item.Name)).ToList()))
                        return -1;
                }
                return _listing.Count;
            }
        }

        public bool GetIsDirectory(int index)
        {
            return NumFilesAndDirs > index && _listing[index].Type == FtpObjectType.Directory;
        }

        public string GetFilename(int index)
        {
            return NumFilesAndDirs > index ? _listing[index].Name : null;
        }

        public bool SetTypeBinary()
        {
            return Try(() => Client.Config.DownloadDataType = FtpDataType.Binary);
        }

        /// <summary>Downloads a remote file of the current directory to a local path.</summary>
        public bool GetFile(string remoteFilename, string localFilename)
        {
            return Try(() =>
            {
                FtpStatus status = Client.DownloadFile(localFilename, remoteFilename, FtpLocalExists.Overwrite, FtpVerify.None, ReportProgress);
                if (status != FtpStatus.Success)
                    throw new InvalidOperationException("Download of " + remoteFilename + " failed.");
            });
        }

        private void ReportProgress(FtpProgress progress)
        {
            FtpPercentDoneEventHandler handler = OnFtpPercentDone;
            if (!EnableEvents || handler == null)
                return;
            FtpPercentDoneEventArgs args = new FtpPercentDoneEventArgs { PercentDone = (int)progress.Progress };
            handler(this, args);
            if (args.Abort)
                throw new OperationCanceledException("The download was aborted.");
        }

        private FtpClient Client
        {
            get
            {
                if (_client == null || !_client.IsConnected)
                    throw new InvalidOperationException("Not connected to an FTP server.");
                return _client;
            }
        }

        private bool Try(Action action)
        {
            try
            {
                action();
                LastErrorText = "";
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return false;
            }
        }
    }
}
