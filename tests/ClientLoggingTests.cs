using System;
using System.Collections.Generic;
using System.Linq;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Xunit;
using static Garlavia.Sollerix.Zenrator.Tests.PlayedDevice;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>The logging page without WPF: a log started on a played sonde from a template and the checked trigger rows.</summary>
    public class ClientLoggingTests {
        [Fact]
        public void StartSendsTheCheckedTriggersAndTheSecondaryInterval_ThoughTheTemplateHasNone() {
            string cnn = Client.NewDatabase();
            new LoggingTemplateRepository(cnn).AddTemplate(LogFileTemplate.CreateLogFileTemplate(0, "Hourly", "lake", DateTime.Today, DateTime.Today.AddDays(1),
                30, 3600, 600, "ann", "HQ", "", "North pier", "", LogStatusEnum.None, new List<SecondaryTrigger>()));
            // The sonde holds no log (every read is answered with zeros) and takes the setup.
            using (var dev = new PlayedDevice(p => p[1] == 0x18 ? Reply(0, new byte[0]) : Ok(new byte[64]))) {
                GlobalSettings.Instance.HepiCom = new HEPICom { USBPort = dev.Module };
                GlobalSettings.Instance.SensorsList = null;
                var page = new LoggingViewModel();
                page.Triggers.Add(new LoggingViewModel.TriggerViewModel { ParamID = 0x8011, IsChecked = true, TriggerType = TriggerTypeEnum.Between, Val1 = 1.5, Val2 = 2.5 });
                page.StartLogCmd.Execute(null);
                byte[] setup = PayloadOf(dev.Received.Last(p => p[1] == 0x18), 0x18);
                Assert.Equal(Bytes(600u, (byte)0x31, (byte)1, (ushort)0x8011, (ushort)TriggerTypeEnum.Between, 1.5f, 2.5f), setup.Skip(464));
            }
        }
    }
}
