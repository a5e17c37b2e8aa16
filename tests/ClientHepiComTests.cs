using System.Linq;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Xunit;
using static Garlavia.Sollerix.Zenrator.Tests.PlayedDevice;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>The client's HEPICom with a device played over the USB stand-in.</summary>
    public class ClientHepiComTests {
        /// <summary>A com module with a sonde behind it: the broadcast ping is answered from the host address.</summary>
        static PlayedDevice ComModuleWithSonde(bool inBootloader = false) {
            return new PlayedDevice(p => {
                switch (p[1]) {
                    case 0x55: return Reply(0, new byte[0], p[0] == 0 ? HEPI_SlaveEnum.CMD_HOST_ADDR : (HEPI_SlaveEnum)p[0]);
                    case 0xF1: return Reply(inBootloader ? (byte)0 : (byte)1, inBootloader ? Bytes((ushort)0x0185, (ushort)256, (ushort)64) : new byte[0]);
                    case 0x0A: return Ok(Text("Harbour sonde", 20), Text("SN-1", 20));
                    default: return null;
                }
            });
        }

        [Fact]
        public void AttachedDevice_IsFoundPingedAndIdentified() {
            Client.Ready();
            using (var dev = ComModuleWithSonde()) {
                var hepi = new HEPICom();
                CommunicationModule port = hepi.GetAttachedDevices.Single(m => m.Descriptor.PathName == dev.Module.Descriptor.PathName);
                DeviceTypeEnum type = DeviceTypeEnum.Unknown;
                Assert.Equal(HEPI_ErrorCodesEnum.HEPI_NO_ERROR, hepi.PingDevice(port, ref type));
                Assert.Equal(DeviceTypeEnum.Sonde, type);
                string name = null, serial = null;
                Assert.True(hepi.GetDeviceNameAndSerialNo(ref name, ref serial, port));
                Assert.Equal(new[] { "Harbour sonde", "SN-1" }, new[] { name, serial });
            }
        }

        [Fact]
        public void ComModuleInBootloader_StaysAComModule() {
            Client.Ready();
            using (var dev = ComModuleWithSonde(inBootloader: true)) {
                var hepi = new HEPICom();
                CommunicationModule port = hepi.GetAttachedDevices.Single(m => m.Descriptor.PathName == dev.Module.Descriptor.PathName);
                DeviceTypeEnum type = DeviceTypeEnum.Unknown;
                hepi.PingDevice(port, ref type);
                Assert.Equal(DeviceTypeEnum.ComModule, type);
                Assert.DoesNotContain(dev.Received, p => p[1] == 0x55 && p[0] == (byte)HEPI_SlaveEnum.CMD_DEVICE_ADDR);
            }
        }
    }
}
