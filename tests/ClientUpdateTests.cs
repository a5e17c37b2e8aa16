using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Garlavia.Sollerix.Zenrator.Client.Code;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>The update check's choice of files and a download, against an update server on 127.0.0.1 laid out as the client reads it.</summary>
    public class ClientUpdateTests {
        /// <summary>Serves the given paths (CRC lists) on 127.0.0.1 until disposed.</summary>
        sealed class UpdateServer : IDisposable {
            readonly HttpListener _listener = new HttpListener();
            public readonly string Address;

            public UpdateServer(Dictionary<string, string> files) {
                // Binding to port 0 lets the operating system pick a free port; the probe is
                // stopped at once so HttpListener can take that same port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                // HttpListener prefixes must end in a slash, and the same string is handed to the
                // client as its ServerAddress.
                Address = "http://127.0.0.1:" + port + "/";
                _listener.Prefixes.Add(Address);
                _listener.Start();
                // Requests are served one at a time and looked up by URL path alone, so dictionary
                // keys need the leading slash; an unknown path gets 404 with an empty body.
                // GetContext throws once the listener is closed, and the catch then ends the
                // thread.
                new Thread(() => {
                    while (_listener.IsListening) {
                        try {
                            HttpListenerContext context = _listener.GetContext();
                            string text;
                            context.Response.StatusCode = files.TryGetValue(context.Request.Url.AbsolutePath, out text) ? 200 : 404;
                            byte[] body = Encoding.ASCII.GetBytes(text ?? "");
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        } catch (Exception) { return; }
                    }
                }) { IsBackground = true }.Start();
            }

            /// <summary>
            /// Closing the listener makes the waiting GetContext throw, which stops the serving
            /// thread.
            /// </summary>
            public void Dispose() { _listener.Close(); }
        }

        [Fact]
        public void HttpServer_NewestNewerInstallerConfigAndFirmwareChosen() {
            Client.Ready();
            // A process with 8-byte pointers is 64-bit and is offered the _x64.msi installers; the
            // _arm entry, though its version is highest, is not picked here.
            string arch = IntPtr.Size == 8 ? "_x64.msi" : "_x86.msi";
            using (var server = new UpdateServer(new Dictionary<string, string> {
                { "/updates/softwareInstall/CRCList.txt", "ALVOVIA-1.2.3.4" + arch + ",1A2B3C4D\nALVOVIA-1.3.0.1" + arch + ",00000001\nALVOVIA-1.2.9.9" + arch + ",00000002\nALVOVIA-9.0.0.0_arm.msi,00000003" },
                { "/updates/configFiles/CRCList.txt", "HCFF_0000000A.db,00000004\nHCFF_00000010.db,00000005\nHCFF_0000000C.db,00000006" },
                { "/updates/deviceFirmware/CRCList.txt", "02_01_0101.bin,00000007\n01_01_0105.bin,00000008" } })) {
                GlobalSettings.Instance.HttpDetails = new HTTPInfo { ServerAddress = server.Address, ServerPath = "updates" };
                var http = new AlvoviaHTTP();
                Assert.Equal("ALVOVIA-1.3.0.1" + arch, http.GetAlvoviaFileName("1.2.5.0"));
                Assert.Equal("", new AlvoviaHTTP().GetAlvoviaFileName("1.3.0.1"));
                // HCFF numbers are hex: from 0x0B, both 0x0C and 0x10 are newer and 0x10 is
                // highest; from 0x10 none is newer.
                Assert.Equal("HCFF_00000010.db", http.GetHcffFileName(0x0B));
                Assert.Equal("", http.GetHcffFileName(0x10));
                // Of the two firmware files, only 01_01_0105.bin is returned for arguments 1 and
                // 1.
                Assert.Equal("01_01_0105.bin", http.GetFirmwareFileName(1, 1));
            }
        }

        [Fact]
        public void ConfigurationUpdate_DownloadedIntoANewFolderUnderItsFinalName_CrcChecked() {
            Client.Ready();
            // The listed CRC is computed from a temp file holding the same text as the served body
            // and written as eight uppercase hex digits, so the download's CRC check can pass.
            string served = Path.GetTempFileName();
            File.WriteAllText(served, "configuration database");
            using (var server = new UpdateServer(new Dictionary<string, string> {
                { "/updates/configFiles/CRCList.txt", "HCFF_00000010.db," + Utility.CalculateCRC(served).ToString("X8") },
                { "/updates/configFiles/HCFF_00000010.db", "configuration database" } })) {
                GlobalSettings.Instance.HttpDetails = new HTTPInfo { ServerAddress = server.Address, ServerPath = "updates" };
                // A fresh GUID-named folder that does not exist yet, so the download has to create
                // it.
                GlobalSettings.Instance.HcffFilePath = Path.Combine(Path.GetTempPath(), "hcff-" + Guid.NewGuid().ToString("N"));
                GlobalSettings.Instance.HcffUpdateFileName = "HCFF_00000010.db";
                var dialog = new HcffDownloadingUpdatesViewModel();
                // Nothing but constructing the view model happens before polling; the loop waits
                // up to about 10 seconds, 100 polls of 100 ms each.
                for (int i = 0; i < 100 && dialog.StatusMessage != UIStrings.System_Download_Complete; i++)
                    Thread.Sleep(100);
                Assert.Equal(UIStrings.System_Download_Complete, dialog.StatusMessage);
                Assert.True(dialog.InstallOk);
                string saved = Path.Combine(GlobalSettings.Instance.HcffFilePath, "HCFF_00000010.db");
                Assert.Equal("configuration database", File.ReadAllText(saved));
                // No file with a "temp" suffix may remain beside the saved database.
                Assert.False(File.Exists(saved + "temp"));
            }
        }

        [Fact]
        public void FtpUpdate_StopsAtTheLicenceCheck() {
            Client.Ready();
            // A listener on a free port that never accepts; Pending() then tells whether any
            // client tried to connect.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            var ftp = new AlvoviaFTP();
            ftp.Init(new TFTPElement { IP = "127.0.0.1", Port = ((IPEndPoint)server.LocalEndpoint).Port, Username = "anonymous", Password = "", Timeout = 1 });
            // Connect returns false while no connection is pending, so it fails before opening a
            // socket to the configured address.
            Assert.False(ftp.Connect());
            Assert.False(server.Pending());
            server.Stop();
        }
    }
}
