using System.Linq;
using System.Threading;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Xunit;
using static Garlavia.Sollerix.Zenrator.Tests.PlayedDevice;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The calibration and sensors pages' data without WPF: a sensor's calibration log read from a played
    /// sonde, its calibrations beside one hidden from the user, a sensor's service run on it, and the external value (e.g. barometric pressure) that
    /// calibrating a sensor waits for.
    /// </summary>
    public class ClientCalibrationTests {
        public ClientCalibrationTests() {
            Client.NewDatabase();
        }

        [Fact]
        public void HistoryIsReadNewestFirst_ACheckIsTold_ACalibrationNamedByItsNumber() {
            var sensor = new Component { Name = "pH", SerialNumber = "S1", DeviceAddress = 2, ComponentNumber = 1 };
            var cal = new CalibrationViewModel(new TCalib { nameStringIndex = 80 }, sensor) { CalNumber = 1 };
            // Log 1: calibration 1 with standards 4 and 7 by "ann"; log 2: a check (calibration 0) by "bob".
            using (var dev = new PlayedDevice(p => p[1] == 0x93 ? Ok((ushort)2)
                : Ok((byte)1, p[6] == 1 ? (byte)1 : (byte)0, p[6], (byte)0, (ushort)1, 0u, 0u, Text(p[6] == 1 ? "ann" : "bob", 40),
                     Text("", 80), Bytes(4f, 7f, 0f, 0f), Bytes(1f, 0f, 0f, 0f, 0f, 0f)))) {
                GlobalSettings.Instance.HepiCom = new HEPICom { USBPort = dev.Module };
                var history = CalibrationHistoryRepository.GetAllCalibrationHistory(sensor, new[] { cal }.ToList()).ToList();
                Assert.Equal(new[] { "bob", "ann" }, history.Select(h => h.UserID));
                Assert.Equal(new[] { true, false }, history.Select(h => h.EventType == EventTypeEnum.Check));
                Assert.Equal(new[] { "", cal.Name }, history.Select(h => h.CalibrationType));
                Assert.Equal("4; 7; 0; 0", history[1].Standards);
            }
        }

        [Fact]
        public void CalibrationHiddenFromTheUser_TheNextReadsItsOwnStatesAndIsSentUnderItsOwnNumber() {
            // Calibration 1 of the temperature sensor is for primary access only; calibration 2, for everyone.
            Client.WithChangedConfig("UPDATE calibration SET accessConfig_enum_id = 13 WHERE id = 1;" +
                "INSERT INTO calibration VALUES (2,2,12,16,80,81); INSERT INTO calibrationStep VALUES (2,2,82,83,4);", parser => {
                var states = new[] { 4f, 7f }.Select(v => new THEPICalState { NumCals = 1, CalInput = new[] { new TValue { floatVal = v } } }).ToArray();
                var sensor = new SensorViewModel(new Component { Name = "Temperature", DeviceFamily = 1, DeviceModel = 1, ComponentNumber = 2, InitialCalStates = states }, false);
                for (int i = 0; i < 100 && sensor.AllCalibrations.Count == 0; i++)
                    Thread.Sleep(50);
                CalibrationViewModel cal = Assert.Single(sensor.AllCalibrations);
                Assert.Equal(2, cal.CalNumber);
                Assert.Equal(new[] { 7f }, cal.PreviousInputs);
            });
        }

        [Fact]
        public void SensorServiceIsRunOnTheSensorsDeviceAndComponent() {
            using (var dev = new PlayedDevice(p => Reply(0, new byte[0]))) {
                GlobalSettings.Instance.HepiCom = new HEPICom { USBPort = dev.Module };
                var service = new ServiceViewModel(new TService { serviceID = 0x8021 }, new Component { Name = "pH", DeviceAddress = 2, ComponentNumber = 3 });
                service.RunServiceCmd.Execute(null);
                Assert.Equal(Bytes((byte)2, (byte)3, (ushort)0x8021), PayloadOf(dev.Received.Single(), 0x89));
            }
        }

        [Fact]
        public void ExternalValueTypedForASensorIsKeptAcrossReloadsAndCountsAsValid() {
            // The sensor depends on parameter 1 from outside the sonde (component 255), which the sonde lists
            // as a system external dependency; the sonde reports no value for it.
            using (var dev = new PlayedDevice(p => p[1] == 0x19 ? Ok((byte)1, (ushort)1, (byte)255) : Ok((byte)1, (ushort)1))) {
                GlobalSettings.Instance.HepiCom = new HEPICom { USBPort = dev.Module };
                var sensor = new SensorViewModel(new Component { Name = "DO", DeviceAddress = 3, ComponentNumber = 1 }, false);
                ParameterViewModel dependency = Assert.Single(sensor.ExternalDependencies);
                Assert.False(dependency.LiveValueValidated);
                dependency.LiveValue = 1013.25f;
                dependency = Assert.Single(sensor.ExternalDependencies);
                Assert.Equal(1013.25f, dependency.LiveValue);
                Assert.True(dependency.LiveValueValidated);
            }
        }
    }
}
