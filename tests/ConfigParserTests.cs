/*
 * A single Parser over the shipped HCFF.db answers lookups for strings, device and component
 * configuration, parameters, enumerations, services, setups, predefined setups and calibrations.
 * Each fact checks the values stored for family 1, model 1. Results come back either as return
 * values or through ref arrays filled by the Ret* methods. The static constructor must place the
 * database before the parser is built. One test instead applies SQL inserts through
 * Client.WithChangedConfig and checks the parser it receives, and the last facts pin what unknown
 * ids, models and component numbers give back.
 */
using System;
using System.IO;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Config.Util;
using Garlavia.Sollerix.Zenrator.ConfigSQLiteParser;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The configuration parser on the shipped HCFF.db (Garlavia.Sollerix.Zenrator.Client/HCFF/HCFF.sql): family 1, model 1,
    /// component 1 "System" (battery level, date/time and audio setups), component 2 "Temperature Sensor"
    /// (temperature, averaging setup with two predefined setups, a self-test service, a 1-point calibration).
    /// </summary>
    public class ConfigParserTests {
        /// <summary>
        /// Built once by the static constructor and shared by all facts, which only read from it.
        /// </summary>
        static readonly Parser P;

        static ConfigParserTests() {
            // The parser opens "<SondeConfig>\HCFF.db". On Linux the backslash stays in the file name, so the
            // shipped database (copied to the output's HCFF folder) is put where that path lands.
            string target = Path.GetFullPath(CnnStringRetreiver.GetKeyValue("SondeConfig") + "\\HCFF.db");
            string shipped = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HCFF", "HCFF.db");
            // Comparing full paths keeps File.Copy from copying the database onto itself when the
            // configured folder already is the output's HCFF folder.
            if (target != Path.GetFullPath(shipped))
                File.Copy(shipped, target, true);
            P = new Parser(0);
        }

        [Fact]
        public void UiAndDeviceStrings() {
            // System and device strings are separate lookups, as their different fallback texts
            // for unknown ids show.
            Assert.Equal("Overview", P.GetSystemString(2));
            Assert.Equal("Temperature", P.GetDeviceString(13));
        }

        [Fact]
        public void ResponseStatusString() => Assert.Equal("Failed", P.GetResponseStatusString(1));

        [Fact]
        public void ComponentStatusString() => Assert.Equal("Low Battery", P.GetComponentStatusString(2));

        [Fact]
        public void DiagCodeString() => Assert.Equal("Calibration Failed", P.GetDiagCodeString(3));

        [Fact]
        public void DeviceFamilyName() => Assert.Equal("Sonde", P.GetDeviceFamilyNameString(1));

        [Fact]
        public void DeviceConfiguration() {
            var dev = new TDevice();
            // The device is filled through ref; its name and abbreviation come back as device
            // string ids, not text.
            P.GetDeviceConfiguration(1, 1, ref dev);
            Assert.Equal("Multiparameter Sonde", P.GetDeviceString(dev.nameStringIndex));
            Assert.Equal("MPS", P.GetDeviceString(dev.abbreviationStringIndex));
            Assert.Equal(2, dev.noOfComponents);
            // Components are listed in component-number order, so index 1 is component 2, the
            // temperature sensor.
            Assert.Equal(new[] { "System", "Temperature Sensor" }, dev.components.Select(c => P.GetDeviceString(c.nameStringIndex)));
            TComponent temp = dev.components[1];
            // Collecting the counts into one int array lets one assertion check all five: one each
            // of parameters, setups, predefined setups, calibrations and services.
            Assert.Equal(new[] { 1, 1, 1, 1, 1 },
                new int[] { temp.noOfParams, temp.noOfSetups, temp.noOfSetupPredefines, temp.noOfCalibrations, temp.noOfServices });
            Assert.Equal(2, dev.components[0].noOfSetups);
        }

        [Fact]
        public void ParametersOfComponent() {
            // Single() also asserts that component 2 has exactly one parameter.
            TParameter p = P.GetParamsOfComponent(1, 1, 2).Single();
            Assert.Equal(1, p.parameterID);
            Assert.Equal("°C", P.GetDeviceString(p.unitStringIndex));
            Assert.Equal(1, p.noOfRanges);
            // Boxed values compare by type as well as value, so min and max must be floats and
            // precision a byte: -5 to 50 °C with 2 decimals.
            Assert.Equal(new object[] { -5f, 50f, (byte)2 }, new object[] { p.ranges[0].minVal, p.ranges[0].maxVal, p.ranges[0].precision });
        }

        [Fact]
        public void ParameterById() {
            var p = new TParameter();
            // 33266 is the id the shipped database gives the battery level parameter; an id with
            // no row returns false.
            Assert.True(P.GetParameter(33266, ref p));
            Assert.Equal("Battery Level", P.GetDeviceString(p.nameStringIndex));
            Assert.False(P.GetParameter(4711, ref p));
        }

        [Fact]
        public void Enumeration() {
            // Strings and values are parallel arrays, so "Low Battery" at index 2 has value 2.
            TEnumeration e = P.GetEnum(135);
            Assert.Equal(4, e.noOfItems);
            Assert.Equal(new[] { "Warming Up", "Calibration Due", "Low Battery", "Sensor Fault" }, e.strings);
            Assert.Equal(new[] { 0, 1, 2, 3 }, e.values);
        }

        [Fact]
        public void ServicesOfComponent() {
            TService[] services = null;
            // Services arrive through the ref array; component 2 has exactly one.
            P.RetServicesOfComponent(1, 1, 2, ref services);
            TService s = services.Single();
            Assert.Equal("Self Test", P.GetDeviceString(s.nameStrIndex));
            Assert.Equal(0x8021, s.serviceID); // corrupts readings, category 1, number 1
        }

        [Fact]
        public void SetupsOfComponent() {
            TSetup[] setups = null;
            P.RetSetupsOfComponent(1, 1, 1, ref setups);
            Assert.Equal(new[] { "Date/Time", "Audio" }, setups.Select(s => P.GetDeviceString(s.nameStrIndex)));
            // The Date/Time setup's single input has data type 6 and the Audio setup's has 5.
            Assert.Equal(6, setups[0].inputDesc.inputs.Single().dataType);
            TInput audio = setups[1].inputDesc.inputs.Single();
            Assert.Equal(5, audio.dataType);
            // minVal is a floating value, so it is cast to ushort to serve as an enumeration id.
            Assert.Equal(new[] { "Off", "On" }, P.GetEnum((ushort)audio.minVal).strings); // an enum input names its enum in minVal
        }

        [Fact]
        public void PredefinedSetupsOfComponent() {
            TComponentSetupPredefined[] predef = null;
            // Predefined setups are grouped by the setup they fill: component 2 has one group, for
            // setup 1, holding Fast and Accurate.
            P.RetSetupsPredefinedOfComponent(1, 1, 2, ref predef);
            TComponentSetupPredefined averaging = predef.Single();
            Assert.Equal(1, averaging.setupNumber);
            Assert.Equal(new[] { "Fast", "Accurate" }, averaging.setupPredefines.Select(s => P.GetDeviceString(s.nameStrIndex)));
            TSetupPredefined accurate = averaging.setupPredefines[1];
            // Each predefine also records its own component and setup number, 2 and 1 here.
            Assert.Equal(new[] { 2, 1 }, new int[] { accurate.componentNumber, accurate.setupNumber });
            TInputPredefined input = accurate.inputPredefinedDesc.inputPredefines.Single();
            // Accurate sets input 1 to 10 with data type 4.
            Assert.Equal(new object[] { (ushort)1, 10f, (byte)4 }, new object[] { input.inputNumber, input.inputValue, input.inputDataType });
        }

        [Fact]
        public void PredefinedInputsTakeTheDataTypeOfTheirOwnSetupInput() {
            // The averaging setup gets a second input, the Float reference (input 4), and "Accurate" a value for it.
            Client.WithChangedConfig("INSERT INTO componentSetupInput VALUES (4,3,4); INSERT INTO componentSetupPredefinedInput VALUES (3,2,2,25.5);", parser => {
                TComponentSetupPredefined[] predef = null;
                parser.RetSetupsPredefinedOfComponent(1, 1, 2, ref predef);
                // After the inserts, Accurate's values belong to two setup inputs of different
                // types, and each must carry its own input's type, 4 and 0, rather than one type
                // for both.
                TInputPredefined[] inputs = predef.Single().setupPredefines[1].inputPredefinedDesc.inputPredefines;
                // Inputs come back in input-number order, with the new reference second.
                Assert.Equal(new[] { 1, 2 }, inputs.Select(i => (int)i.inputNumber));
                Assert.Equal(new byte[] { 4, 0 }, inputs.Select(i => i.inputDataType)); // UInt16 samples, Float reference
            });
        }

        [Fact]
        public void CalibrationsOfComponent() {
            TCalib[] cals = null;
            // The 1-point calibration of component 2 defaults to parameter 1, the temperature.
            P.RetCalibrationsOfComponent(1, 1, 2, ref cals);
            TCalib cal = cals.Single();
            Assert.Equal("1-Point Calibration", P.GetDeviceString(cal.nameStringIndex));
            Assert.Equal(1, cal.defaultParameterID);
            TInput input = cal.calibSteps.Single().inputDesc.inputs.Single();
            // Input limits come back as doubles, -5.0 to 50.0, while the parameter range above
            // uses floats; data type 0 is the Float type, as the predefined-inputs test also
            // shows.
            Assert.Equal(new object[] { "Reference Temperature", (byte)0, -5.0, 50.0 },
                new object[] { P.GetDeviceString(input.inputDescStrIndex), input.dataType, input.minVal, input.maxVal });
            TResult result = cal.resultDesc.results.Single();
            Assert.Equal(1, cal.resultDesc.noOfResults);
            // The single Offset result is of type 0 with 2 decimals.
            Assert.Equal(new object[] { "Offset", (byte)0, (byte)2 }, new object[] { P.GetDeviceString(result.descStrIndex), result.dataType, result.precision });
        }

        [Fact]
        public void UnknownIdsFallBack() {
            // Missing strings give a message naming the kind of id and its value instead of
            // throwing; a missing diagnostic code gives an empty string, and a missing enumeration
            // has no items.
            Assert.Equal("system id 9999 not found", P.GetSystemString(9999));
            Assert.Equal("device id 9999 not found", P.GetDeviceString(9999));
            Assert.Equal("", P.GetDiagCodeString(200));
            Assert.Equal(0, P.GetEnum(9999).noOfItems);
        }

        [Theory]
        [InlineData(1, 99)]
        [InlineData(9, 1)]
        public void UnknownModel(byte family, byte model) {
            var dev = new TDevice();
            // With an unknown family or model the device keeps null components, while UIRevision
            // still reads 1.
            P.GetDeviceConfiguration(family, model, ref dev);
            Assert.Null(dev.components);
            Assert.Equal(1, dev.UIRevision);
        }

        [Theory]
        [InlineData(1, 1, 0)]
        [InlineData(1, 1, 3)]
        [InlineData(1, 99, 1)]
        public void UnresolvedComponentNumber(byte family, byte model, byte compNumber) {
            // Component numbers 0 and 3 fall outside the model's two components, and model 99 does
            // not exist; the parameter lookup gives an empty result for all three.
            Assert.Empty(P.GetParamsOfComponent(family, model, compNumber));
            // The arrays start out non-null and empty, so the NotNull checks show the Ret* methods
            // do not replace them with null on a miss.
            var services = new TService[0];
            var setups = new TSetup[0];
            var cals = new TCalib[0];
            P.RetServicesOfComponent(family, model, compNumber, ref services);
            P.RetSetupsOfComponent(family, model, compNumber, ref setups);
            P.RetCalibrationsOfComponent(family, model, compNumber, ref cals);
            Assert.NotNull(services); // left as passed
            Assert.NotNull(setups);
            Assert.NotNull(cals);
        }
    }
}
