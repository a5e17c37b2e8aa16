using System;
using System.Collections.Generic;
using System.Linq;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Xunit;
using static Garlavia.Sollerix.Zenrator.Tests.PlayedDevice;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The system, log and device-write commands that the client's HEPICom sends, run through
    /// CommunicationModule.ExecuteCommand against a device played over the USB stand-in: what each sent, what each decoded.
    /// </summary>
    public class HepiSystemCommandTests {
        const HEPI_SlaveEnum Sonde = HEPI_SlaveEnum.CMD_DEVICE_ADDR;

        /// <summary>A device that answers command id → reply data (no entry: no reply).</summary>
        static PlayedDevice Device(Func<byte, byte[], byte[]> answer) {
            return new PlayedDevice(packet => {
                byte[] data = answer(packet[1], PayloadOf(packet, packet[1]));
                return data == null ? null : Reply(0, data);
            });
        }

        [Fact]
        public void IdentificationStrings_WrittenThenRead_ComeBackCutToTheirField() {
            byte[] stored = null;
            using (var dev = Device((id, payload) => {
                if (id == 0x0B) stored = payload;
                return id == 0x0B ? new byte[0] : id == 0x0A ? stored : null;
            })) {
                var write = new SystemIdentificationStringWriteCommand(Sonde) { SystemName = "Harbour sonde", SystemSerialNumber = "SN-0123456789-ABCDEFGH" };
                Assert.Equal(Bytes(Text("Harbour sonde", 20), Text("SN-0123456789-ABCDE", 20)), dev.Run(write));

                var read = new SystemIdentificationStringReadCommand(Sonde);
                dev.Run(read);
                Assert.Equal(new[] { "Harbour sonde", "SN-0123456789-ABCDE" }, new[] { read.SystemName, read.SystemSerialNumber });
            }
        }

        [Fact]
        public void LogSetup_WrittenThenRead_GivesBackTheLog() {
            byte[] stored = null;
            using (var dev = Device((id, payload) => {
                if (id == 0x18) stored = payload;
                return id == 0x18 ? new byte[0] : id == 0x17 ? stored : null;
            })) {
                var log = new LogFile {
                    Name = "Pier 4", Username = "jo", OfficeName = "Lab", OfficeDetail = "2nd floor", LocationName = "Pier", LocationDetail = "east",
                    StartDate = new DateTime(2026, 5, 1, 10, 0, 0), EndDate = new DateTime(2026, 5, 8, 10, 0, 0),
                    WarmUpTime = 30, PrimaryInterval = 900, SecondaryInterval = 60
                };
                log.SecondaryTriggers.Add(SecondaryTrigger.CreateTrigger(212, (long)TriggerTypeEnum.Between, 1.5, 2.5));
                log.SecondaryTriggers.Add(SecondaryTrigger.CreateTrigger(7, (long)TriggerTypeEnum.LessThan, -3, 0));
                dev.Run(new SystemLogSetupWriteCommand(Sonde) { LogType = HEPI_LogTypeEnum.NewLog, log = log });

                var read = new SystemLogSetupReadCommand(Sonde);
                Assert.Empty(dev.Run(read));
                Assert.Equal(new[] { "Pier 4", "jo", "Lab", "2nd floor", "Pier", "east" },
                    new[] { read.LogName, read.UserID, read.OfficeName, read.OfficeDetail, read.LocationName, read.LocationDetail });
                Assert.Equal(new[] { log.StartDate, log.EndDate }, new[] { read.StartTime, read.StopTime });
                Assert.Equal(new uint[] { 30, 900, 60 }, new[] { read.Warmup, read.PrimaryInterval, read.SecondaryInterval });
                Assert.Equal(2, read.NumChecks);
                Assert.Equal(new ushort[] { 212, 7 }, read.LogParamID);
                Assert.Equal(new ushort[] { (ushort)TriggerTypeEnum.Between, (ushort)TriggerTypeEnum.LessThan }, read.LogCheck);
                Assert.Equal(new[] { 1.5f, -3f, 2.5f, 0f }, read.LogValue1.Concat(read.LogValue2));
            }
        }

        [Fact]
        public void SystemDeviceReport_ListsDevicesAndTheirComponents() {
            byte[] report = { 2, /* device 0 */ 0, 1, 2, 0, /* device 1 */ 5, 3, 4, 2, 1, 0, 0, 2, 33, 7 };
            using (var dev = Device((id, payload) => id == 0x07 ? report : null)) {
                var cmd = new SystemDeviceReportCommand(Sonde);
                Assert.Empty(dev.Run(cmd));
                TSMDevices devices = cmd.System.Devices;
                Assert.Equal(2, devices.NumOfDevices);
                Assert.Empty(devices.SMDevice[0].SMComponent);
                THEPIDevInfoSys info = devices.SMDevice[1].DevInfoSys;
                Assert.Equal(new byte[] { 5, 3, 4 }, new[] { info.DevAddress, info.DevFamily, info.DevModel });
                TSMComponent second = devices.SMDevice[1].SMComponent[1];
                Assert.Equal(new byte[] { 2, 33, 7 }, new[] { second.ComponentNumInDevice, second.CompStatus, second.DiagCode });
            }
        }

        [Fact]
        public void ParameterGroup_SetUpThenReported_GivesValuesInSetupOrder() {
            var ids = new List<ushort>();
            using (var dev = Device((id, payload) => {
                if (id == 0x0C) {
                    for (int i = 2; i < payload.Length; i += 4) ids.Add(BitConverter.ToUInt16(payload, i));
                    return new byte[0];
                }
                return id == 0x0D ? Bytes((ushort)ids.Count).Concat(ids.SelectMany(p => Bytes((byte)1, (byte)(p % 7), p * 0.5f))).ToArray() : null;
            })) {
                var setup = new SystemDeviceParameterGroupSetupCommand(Sonde) {
                    ParameterIDList = new List<ParameterItem> { new ParameterItem(20, 3, 1), new ParameterItem(515, 4, 2) }
                };
                Assert.Equal(Bytes((ushort)2, (ushort)20, (byte)3, (byte)1, (ushort)515, (byte)4, (byte)2), dev.Run(setup));

                var values = new SystemDeviceParameterGroupValueReportCommand(Sonde);
                dev.Run(values);
                Assert.Equal(2, values.ParameterCount);
                Assert.Equal(new[] { 10f, 257.5f }, values.ParameterValueList.Select(v => v.ParamVal));
                Assert.Equal(new byte[] { 6, 4 }, values.ParameterValueList.Select(v => v.ParamStatus));
            }
        }

        [Fact]
        public void Dependencies_AreReportedAndExternalValuesSent() {
            byte[] deviceDependencies = Bytes((byte)2, (ushort)1, (byte)1, (ushort)300, (byte)255);
            using (var dev = Device((id, payload) => id == 0x19 ? deviceDependencies : id == 0x12 ? Bytes((byte)2, (ushort)300, (ushort)301) : id == 0x13 ? new byte[0] : null)) {
                var deps = new SystemDeviceDependencyReportCommand(Sonde) { DeviceAddress = 6, ComponentNumber = 2 };
                Assert.Equal(new byte[] { 6, 2 }, dev.Run(deps));
                Assert.Equal(new ushort[] { 1, 300 }, deps.DependencyReports.Select(d => d.ParamID));
                Assert.Equal(new byte[] { 1, 255 }, deps.DependencyReports.Select(d => d.CompNum));

                var ext = new SystemExternalDependencyIDReportCommand(Sonde);
                dev.Run(ext);
                Assert.Equal(new ushort[] { 300, 301 }, ext.ParameterIDs.Take(ext.NumExtDependency));

                var transfer = new SystemExternalDependencyIDValueTransferCommand(Sonde) { ParameterStatus = 3, ParameterID = 300, ParameterValue = 12.25f };
                Assert.Equal(Bytes((byte)0, (byte)3, (ushort)300, 12.25f), dev.Run(transfer));

                // A count that disagrees with the reply's length is a parse error, not a shorter list.
                deviceDependencies = Bytes((byte)3, (ushort)1, (byte)1);
                var bad = new SystemDeviceDependencyReportCommand(Sonde);
                dev.Run(bad, HEPI_ErrorCodesEnum.UNKNOWN_ERROR);
                Assert.True(bad.ParseError);
            }
        }

        [Fact]
        public void LogContent_IsSetUpThenReadInPieces() {
            byte[] content = Enumerable.Range(0, 700).Select(i => (byte)(i * 7)).ToArray();
            using (var dev = Device((id, payload) =>
                id == 0x23 ? Bytes((ushort)9216) :
                id == 0x25 ? Bytes((uint)content.Length) :
                id == 0x26 ? content.Skip((int)BitConverter.ToUInt32(payload, 0)).Take(BitConverter.ToUInt16(payload, 4)).ToArray() : null)) {
                var attributes = new SystemLogFileSystemAttributesCommand(Sonde);
                dev.Run(attributes);
                Assert.Equal(9216, attributes.MaxDataBufferSz);

                var setup = new SystemLogReportSetupCommand(Sonde) { ReportType = 1, LogTagIndex = 3 };
                Assert.Equal(new byte[] { 1, 0, 3, 0 }, dev.Run(setup).Take(4));
                Assert.Equal(700u, setup.LogContentSize);

                // One command object is reused for every piece, as the client does.
                var report = new SystemLogReportCommand(Sonde) { LogOffset = 512, BytesToRead = 512 };
                Assert.Equal(Bytes((uint)512, (ushort)512), dev.Run(report));
                Assert.Equal(188, report.DataLength);
                Assert.Equal(content.Skip(512), report.LogContent);
                report.LogOffset = 0;
                dev.Run(report);
                Assert.Equal(content.Take(512), report.LogContent);
            }
        }

        [Fact]
        public void DeviceWrites_SendTheirFields() {
            using (var dev = Device((id, payload) => new byte[0])) {
                var inputs = new TValue[2];
                inputs[0].floatVal = 1.5f;
                inputs[1].ushortVal = 1;
                var setup = new DeviceSetupCommand(Sonde);
                setup.devSetup.Device.DevInfoSys.DevAddress = 4;
                setup.devSetup.Component.ComponentNumInDevice = 1;
                setup.devSetup.Setup.SetupNum = 3;
                setup.devSetup.Setup.Inputs = inputs;
                Assert.Equal(Bytes((byte)4, (byte)1, (byte)3, (ushort)2, 1.5f, (uint)1), dev.Run(setup));

                DateTime maintained = new DateTime(2026, 3, 1, 8, 0, 0);
                var maintenance = new DeviceSetDateOfMaintenanceCommand(Sonde) { DeviceAddress = 4, MaintenanceDate = maintained, MaintenanceInterval = 86400 };
                Assert.Equal(Bytes((byte)4, (byte)0, Utility.GetTotalSecondsUTCFromLocalDate(maintained), (uint)86400), dev.Run(maintenance));

                var interval = new DeviceSetCalibrationIntervalCommand(Sonde) { DeviceAddress = 4, ComponentNumber = 1, CalibrationNumber = 2, TimeInterval = 3600 };
                Assert.Equal(Bytes((byte)4, (byte)1, (byte)2, (byte)0, (uint)3600), dev.Run(interval));

                Assert.Empty(dev.Run(new SystemDeviceDisableCommand(Sonde)));
                Assert.Empty(dev.Run(new SystemDeviceEnableCommand(Sonde)));
                Assert.Equal(new byte[] { 0x82, 0x8C, 0x95, 0x08, 0x09 }, dev.Received.Select(p => p[1]));
            }
        }

        [Fact]
        public void SystemReports_DecodeFeaturesInformationAndBootloaderDelay() {
            using (var dev = Device((id, payload) =>
                id == 0x01 ? Bytes((ushort)2) :
                id == 0x1C ? Bytes((ushort)0x0203, (ushort)40, (uint)123456, (ushort)15) :
                id == (byte)HEPI_CmdId_Enum.EnterDeviceBootLoader ? Bytes((ushort)1500) : null)) {
                var features = new SystemFeatureCommand(Sonde);
                dev.Run(features);
                Assert.Equal(new[] { false, true }, new[] { features.Features.Parameters, features.Features.Logging });

                var info = new SystemInformationReportCommand(Sonde);
                dev.Run(info);
                Assert.Equal(new[] { 0x0203, 40, 123456, 15 }, new[] { info.HEPIVersion, info.MaximumParameters, (int)info.UpTime, info.MeasurementInterval });

                var boot = new EnterDeviceBootLoaderCommand(Sonde) { DeviceAddress = 5 };
                Assert.Equal(new byte[] { 5, 0 }, dev.Run(boot));
                Assert.Equal(1500, boot.MillisecondsToActivate);
            }
        }
    }
}
