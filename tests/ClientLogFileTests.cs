using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garlavia.Sollerix.Zenrator.GenerateLogFile;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using Xunit;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>An HLF log written by the log-file generator, read back by the client's LogFileParser.</summary>
    public class ClientLogFileTests {
        static readonly DateTime Start = new DateTime(2024, 5, 1, 10, 0, 0, DateTimeKind.Local);

        /// <summary>Writes a log of two entries (device headers, parameter 0x81F2, a note before it in the first and after it in
        /// the second) and returns its bytes.</summary>
        internal static byte[] WriteLog(byte timeZone = 0x94) {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hlf");
            var g = new LogFileGenerator();
            g.CreateNewLog(path);
            g.WriteLogTagHeader(1, timeZone, 120);
            g.WriteUserID("ann");
            g.WriteOfficeName("HQ");
            g.WriteOfficeDetail("Floor 2");
            g.WriteLocationName("North pier");
            g.WriteLocationDetail("");
            g.WriteLogFileName("Lake survey");
            g.WriteLogStartTime(Start, 7);
            g.WriteLogStopTime(Start.AddHours(1), 9);
            g.WritePrimaryInterval(60, 0);
            g.WriteSecondaryInterval(10, 0, 0);
            for (int i = 0; i < 2; i++) {
                g.BeginLogEntry(Start.AddMinutes(i));
                g.WriteDeviceHeaderPacket1(0, 1, 1, "AB12");
                g.WriteDeviceHeaderPacket2(5, 0x0185, Start.AddDays(-30));
                if (i == 0) g.WriteUserPacket(0, "probe lowered");
                g.WriteDataPacket((byte)i, 0x81F2, 7.5f + i);
                if (i == 1) g.WriteUserPacket(0, "sample taken at the pier");
                g.EndLogEntry();
            }
            g.LogFileCompleted();
            byte[] bytes = File.ReadAllBytes(path);
            File.Delete(path);
            return bytes;
        }

        [Fact]
        public void LogFromGenerator_ReadsBackHeaderIntervalsAndEntries() {
            Client.Ready();
            var parser = new LogFileParser();
            Assert.True(parser.OpenStreamOfBytes(WriteLog()));

            Assert.Equal(new object[] { "Lake survey", "ann", "HQ", "North pier", 120u, 60u, 10u, Start, Start.AddHours(1), -5f },
                new object[] { parser.GetLogName(), parser.GetUserID(), parser.GetOfficeName(), parser.GetLocationName(), parser.GetWarmUpTime(),
                    parser.GetPrimaryInterval(), parser.GetSecondaryInterval(), parser.GetLogStartTime(), parser.GetLogStopTime(), parser.GetGMTOffset() });

            Hashtable data = parser.GetAllData();
            var readings = (List<TDataPoint>)data[(ushort)0x81F2];
            Assert.Equal(new[] { 7.5f, 8.5f }, readings.Select(p => p.Value));
            Assert.Equal(new[] { Start, Start.AddMinutes(1) }, readings.Select(p => p.TimeStamp));
            Assert.Equal(new[] { true, false }, readings.Select(p => p.Stable));
            ComponentInfo device = readings[0].CompInfo;
            Assert.Equal(new object[] { (byte)1, (byte)1, "AB12", (byte)5, (byte)3, (byte)5, Start.AddDays(-30) },
                new object[] { device.DeviceFamily, device.DeviceModel, device.SerialNumber, device.DiagCode, device.FirmwareMajor, device.FirmwareMinor, device.ManufactureDate });
            var notes = (List<TDataPoint>)data[(ushort)0];
            Assert.Equal(new[] { "probe lowered", "sample taken at the pier" }, notes.Select(n => n.DisplayValue));
            TDataPoint note = notes[1];
            Assert.Equal(new object[] { "sample taken at the pier", PacketTypeEnum.User, Start.AddMinutes(1) }, new object[] { note.DisplayValue, note.PacketType, note.TimeStamp });
        }

        [Theory]
        [InlineData(0x94, -5f)]
        [InlineData(0x16, 5.5f)]
        public void TimeZoneByte_SignInBit7_HoursAndQuarters(int tz, float offset) {
            Client.Ready();
            var parser = new LogFileParser();
            parser.OpenStreamOfBytes(WriteLog((byte)tz));
            Assert.Equal(offset, parser.GetGMTOffset());
        }
    }
}
