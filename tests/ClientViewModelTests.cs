/*
 * Tests drive the client's view models and models directly, without a window. The ones that talk
 * to hardware create a PlayedDevice whose function answers each request by looking at its leading
 * bytes. They then put a new HEPICom into the shared GlobalSettings.Instance and assert on the
 * resulting view-model state or on the bytes the device received. The constructor seeds the
 * stability checks that only the stability test reads. Ok, Reply, Text, Bytes and PayloadOf come
 * in through the static import of PlayedDevice.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Startup;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using Xunit;
using static Garlavia.Sollerix.Zenrator.Tests.PlayedDevice;
using StatusEnum = Garlavia.Sollerix.Zenrator.Client.Model.StatusEnum;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The client's view models without WPF: the start screen's device list, the comm-module page's setups, the
    /// sensors' status, the settings helpers, a
    /// parameter's live value (range precision, typed entry, stability), the unit chosen for a quantity, a
    /// setup input's value.
    /// Each test has a client database of its own, made by the client's script.
    /// </summary>
    public class ClientViewModelTests {
        /// <summary>
        /// xUnit builds a new instance for every test, so these rows are written into each test's
        /// own database before the test body runs.
        /// </summary>
        public ClientViewModelTests() {
            using (var con = new SQLiteConnection(Client.NewDatabase())) {
                con.Open();
                // Parameter 17: real time within 0.5 over 3 readings; depth profile within 10 % over 2.
                new SQLiteCommand("INSERT INTO tRealtimeStabilityCheck (ParameterID, MaxDelta, Samples, Units, Enabled, UsePercent) VALUES (17, 0.5, 3, '', 1, 0);" +
                    "INSERT INTO tDepthProfileStabilityCheck (ParameterID, MaxDelta, Samples, Units, Enabled, UsePercent) VALUES (17, 10, 2, '', 1, 1);", con).ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Calling UpdateDeviceList twice checks that a second scan of the same attached module
        /// does not add a duplicate entry.
        /// </summary>
        [Fact]
        public void StartScreenListsAnAttachedDeviceOnceAcrossRefreshes() {
            // A com module with no sonde behind it: it answers the broadcast ping from the host address, and a
            // ping to the sonde with a failure status.
            var report = Ok((byte)1, (byte)1, (ushort)1, Text("CM-7", 20), 0u, 0u, 0u, (ushort)0, (byte)1, (byte)1,
                            0u, 0u, (ushort)1, (ushort)1, 0u, (byte)0, (byte)0, (ushort)0);
            // The reply depends on the second request byte, and for 0x55 also on the first. Any
            // other request gets null.
            using (var dev = new PlayedDevice(p => p[1] == 0x55 ? Reply(p[0] == 0 ? (byte)0 : (byte)1, new byte[0], HEPI_SlaveEnum.CMD_HOST_ADDR)
                : p[1] == 0xF1 ? Reply(1, new byte[0], (HEPI_SlaveEnum)p[0])
                : p[1] == (byte)HEPI_CmdId_Enum.DeviceReport ? report : null)) {
                // HepiCom lives on a shared singleton, so each device test installs a fresh
                // instance after its PlayedDevice exists.
                GlobalSettings.Instance.HepiCom = new HEPICom();
                var start = new StartupViewModel();
                start.UpdateDeviceList();
                start.UpdateDeviceList();
                var device = Assert.Single(start.AllDevices);
                Assert.Equal(new object[] { DeviceTypeEnum.ComModule, "CM-7" }, new object[] { device.DeviceType, device.SerialNumber });
                // With a single device found, that device also becomes the current one.
                Assert.Same(device, start.CurrentDeviceViewModel);
                start.Dispose();
            }
        }

        /// <summary>A device report of the seed's model (family 1, model 1) with one component state: one setup with one input, 7.</summary>
        static readonly byte[] ModelReport = Ok((byte)1, (byte)1, (ushort)1, Text("CM-7", 20), 0u, 0u, 0u, (ushort)0, (byte)1, (byte)1,
                            0u, 0u, (ushort)1, (ushort)1, 7u, (byte)0, (byte)0, (ushort)0);

        [Fact]
        public void CommModulePageListsTheSetupsOfItsComponent1_HoldingTheValuesTheModuleReports() {
            // Only the device report is answered, so the module and its setups come from
            // ModelReport plus the seeded database.
            using (var dev = new PlayedDevice(p => p[1] == (byte)HEPI_CmdId_Enum.DeviceReport ? ModelReport : null)) {
                GlobalSettings.Instance.HepiCom = new HEPICom();
                var module = ComponentRepository.LoadComModule(dev.Module, false);
                // The 7 is the single input value placed in ModelReport's one component state.
                Assert.Equal(7u, module.InitialSetupState[0].Inputs[0].uintVal);
                Assert.Equal(new[] { "Date/Time", "Audio" }, new SensorViewModel(module, false).AllSetups.Select(s => s.Name));
            }
        }

        [Fact]
        public void SensorStatusIsTakenFromTheStatusByteTheSondeReports() {
            // The system: the sonde itself (address 2) and, at address 3, the seed's model with its two components,
            // reporting the status bytes 2 (a warning) and 32 (an alarm).
            var system = Ok((byte)2, (byte)2, (byte)1, (byte)1, (byte)0, (byte)3, (byte)1, (byte)1, (byte)2,
                            (byte)1, (byte)2, (byte)0, (byte)2, (byte)32, (byte)0);
            // The system reply answers command 0x07, and device reports are answered for each
            // address that asks.
            using (var dev = new PlayedDevice(p => p[1] == 0x07 ? system : p[1] == (byte)HEPI_CmdId_Enum.DeviceReport ? ModelReport : null)) {
                var hepi = new HEPICom { USBPort = dev.Module };
                GlobalSettings.Instance.HepiCom = hepi;
                // The report is loaded before the repository is queried, so GetComponents sees the
                // components it produced. Their order follows the system reply: status 2 first,
                // then 32.
                hepi.LoadDeviceReport(dev.Module, DeviceTypeEnum.Sonde);
                Assert.Equal(new[] { StatusEnum.Warning, StatusEnum.Alarm }, new ComponentRepository().GetComponents().Select(c => c.Status).ToArray());
            }
        }

        [Fact]
        public void SensorStatusMessageFollowsANewStatusByte() {
            // No device is needed here because the status text comes from the status byte alone.
            var sensor = new SensorViewModel(new Component { Name = "pH", DeviceAddress = 3, ComponentNumber = 1 }, false);
            sensor.StatusByte = 2;
            // Reading the message between the two writes makes sure a message built for byte 2 is
            // not returned again after the byte becomes 8. Component clears its cached text
            // whenever StatusBits changes.
            string first = sensor.StatusMessage;
            sensor.StatusByte = 8;
            Assert.Equal(new[] { "Calibration Due", "Sensor Fault" }, new[] { first, sensor.StatusMessage });
        }

        [Fact]
        public void SensorsAreToldApartByAddressAndComponentNumber() {
            // Component.ID for these two would be 12003 and 1023, since the component number is
            // padded to three digits. Without the padding, both would read 123.
            var pH = new SensorViewModel(new Component { Name = "pH", DeviceAddress = 12, ComponentNumber = 3 }, false);
            var oxygen = new SensorViewModel(new Component { Name = "DO", DeviceAddress = 1, ComponentNumber = 23 }, false);
            Assert.NotEqual(pH.ID, oxygen.ID);
        }

        [Fact]
        public void LastCalibrationIsLeftAsItWasWhenTheReportHoldsNoStateForTheSensor() {
            using (var dev = new PlayedDevice(p => p[1] == (byte)HEPI_CmdId_Enum.DeviceReport ? ModelReport : null)) {
                GlobalSettings.Instance.HepiCom = new HEPICom { USBPort = dev.Module };
                // The report holds one component state; the sensor is the second component.
                var sensor = new SensorViewModel(new Component { Name = "pH", DeviceAddress = 3, ComponentNumber = 2, ComponentIndex = 1 }, false);
                // The report's only component state belongs to ComponentIndex 0. Index 1 therefore
                // finds nothing, and the default of 0 is expected to remain.
                sensor.UpdateLastCalibrationType();
                Assert.Equal(0, sensor.LastCalibrationIndex);
            }
        }

        /// <summary>
        /// Every parameter made here has the range 0 to 100, and its ID decides which seeded
        /// stability checks apply.
        /// </summary>
        static ParameterViewModel Param(ushort id, string units = "C") {
            return new ParameterViewModel(Parameter.CreateParameter(id, "Temperature", units, 0, 100));
        }

        [Fact]
        public void SettingsReadBackWhatWasSaved() {
            var vm = Param(1);
            // An unsaved key reports as missing rather than throwing.
            Assert.False(vm.SettingExists("VmTests_Missing"));
            vm.SaveSettingToDB("VmTests_Bool", true);
            vm.SaveSettingToDB("VmTests_Enum", DayOfWeek.Friday);
            vm.SaveSettingToDB("VmTests_Int", 42);
            // Saving the same key twice must leave one value, the later one, so 43 is read back.
            vm.SaveSettingToDB("VmTests_Int", 43);
            // Values come back as strings, so each is parsed to its original type.
            Assert.True(bool.Parse(vm.GetSettingFromDB("VmTests_Bool")));
            Assert.Equal(DayOfWeek.Friday, Enum.Parse(typeof(DayOfWeek), vm.GetSettingFromDB("VmTests_Enum")));
            Assert.Equal(43, int.Parse(vm.GetSettingFromDB("VmTests_Int")));
        }

        [Theory]
        [InlineData(5.24f, "5.2")]   // range 0-10, one decimal
        [InlineData(42.6f, "43")]    // range 10-100, no decimals
        [InlineData(float.NaN, "")]  // no reading
        public void LiveValueIsShownWithItsRangesPrecision(float value, string shown) {
            var p = Param(1);
            p.Ranges = new List<Range> { new Range { Min = 0, Max = 10, Precision = 1 }, new Range { Min = 10, Max = 100, Precision = 0 } };
            p.LiveValue = value;
            // Replacing the comma keeps the assertion independent of the culture's decimal
            // separator.
            Assert.Equal(shown, p.LiveValueString.Replace(',', '.'));
        }

        [Fact]
        public void TypedExternalValueIsValidatedBeforeUse() {
            var p = Param(1);
            p.UpdateValue("7");
            Assert.True(p.LiveValueValidated);
            Assert.Equal(7f, p.LiveValue);
            // A string that does not parse clears the validated flag and sets the live value to
            // NaN rather than keeping 7.
            p.UpdateValue("seven");
            Assert.False(p.LiveValueValidated);
            Assert.True(float.IsNaN(p.LiveValue));
        }

        /// <summary>
        /// Trace against the seeded rows for parameter 17. After 10 alone, neither check has enough
        /// samples. After 10.5, the last two readings differ by 0.5, within 10 %, so the depth
        /// profile is stable. After 10.3, the last three span 0.5, so real time is stable. At 12,
        /// real time spans 1.7 and depth differs by about 14 to 17 %, so both fail.
        /// </summary>
        [Fact]
        public void ReadingIsStableOnceItsLastSamplesLieWithinTheDelta() {
            var p = Param(17);
            var t = DateTime.Now;
            var first = p.AddLiveData(10f, t, true, 0);
            Assert.False(first.IsRealTimeStable);
            Assert.False(first.IsDepthProfileStable);
            Assert.True(p.AddLiveData(10.5f, t, true, 0).IsDepthProfileStable);
            Assert.True(p.AddLiveData(10.3f, t, true, 0).IsRealTimeStable);
            var jump = p.AddLiveData(12f, t, true, 0);
            Assert.False(jump.IsRealTimeStable);
            Assert.False(jump.IsDepthProfileStable);
            // Without the check, and for a parameter with none, a reading counts as stable.
            Assert.True(Param(18).AddLiveData(1f, t, true, 0).IsRealTimeStable);
            Assert.True(Param(17).AddLiveData(1f, t, false, 0).IsRealTimeStable);
        }

        [Fact]
        public void ChosenUnitIsKeptAndAnUndoneEditIsDropped() {
            // 0x0031 and 0x0032: category 3 in two units.
            var units = new List<Parameter> { Parameter.CreateParameter(0x31, "Depth", "m", 0, 1), Parameter.CreateParameter(0x32, "Depth", "ft", 0, 1) };
            // Both parameters share category 3 and merge into one entry. The first, metres, is
            // chosen when nothing has been saved.
            var merged = MergedParameters.Merge(units)[0];
            Assert.Equal(0x31, merged.CurrentParameter.ID);
            merged.InitParameterEdit();
            merged.CurrentParameter = units[1];
            Assert.True(merged.IsDirty);
            // Clearing an edit restores the unit chosen before InitParameterEdit.
            merged.ClearParameterEdit();
            Assert.Equal(0x31, merged.CurrentParameter.ID);
            merged.InitParameterEdit();
            merged.CurrentParameter = units[1];
            merged.SaveParameterEdit();
            // A fresh Merge picks feet, so SaveParameterEdit stored the choice where Merge reads
            // it.
            Assert.Equal(0x32, MergedParameters.Merge(units)[0].CurrentParameter.ID);
        }

        [Fact]
        public void SetupInputsAreWrittenBackAsTheSensorReportedThem() {
            // The values as the device report holds them, one per data type the setup screens edit.
            var reported = new[] {
                Input(DataType.Float, new TValue { floatVal = 2.5f }),
                Input(DataType.SignedInt16, new TValue { shortVal = -5 }),
                Input(DataType.UnSignedInt32, new TValue { uintVal = 70000 }),
                Input(DataType.EnumeratedList, new TValue { uintVal = 3 }),
                Input(DataType.Time, new TValue { uintVal = 86400 }),
                Input(DataType.ParameterID, new TValue { ushortVal = 0x123 }) };
            var inputs = reported.Select(i => new InputStructureViewModel(i)).ToList();
            int changes = 0;
            inputs[0].InputChanged += (o, e) => changes++;
            // Assigning the value the input already holds still raises InputChanged exactly once.
            inputs[0].Value1 = 2.5f;
            Assert.Equal(1, changes);
            // Every request gets reply status 0, which DeviceSetup must report as HEPI_NO_ERROR.
            using (var dev = new PlayedDevice(p => Reply(0, new byte[0]))) {
                var hepi = new HEPICom { USBPort = dev.Module };
                Assert.Equal(HEPI_ErrorCodesEnum.HEPI_NO_ERROR, hepi.DeviceSetup("Sonde", 4, 2, 1, inputs));
                // DeviceSetup must send exactly one request, and its payload is taken from it.
                byte[] sent = PayloadOf(dev.Received.Single(), (byte)HEPI_CmdId_Enum.DeviceSetup);
                // The expected payload is 4, 2 and 1, the input count 6 as a ushort, then four
                // bytes per input read through uintVal. Every type, float and short included, must
                // go out with the same bits the report held.
                Assert.Equal(Bytes((byte)4, (byte)2, (byte)1, (ushort)6).Concat(reported.SelectMany(i => Bytes(i.inputVal.uintVal))), sent);
            }
        }

        /// <summary>
        /// Only the data type and the value are set; the test needs no other TInput fields.
        /// </summary>
        static TInput Input(DataType type, TValue value) {
            return new TInput { dataType = (byte)type, inputVal = value };
        }
    }
}
