using System;
using System.IO;
using System.Linq;
using System.Text;
using Garlavia.Sollerix.Zenrator.GenerateLogFile;
using Xunit;
using static Garlavia.Sollerix.Zenrator.Tests.PlayedDevice;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>An HLF log file written by LogFileGenerator, read back packet by packet.</summary>
    public class LogFileGeneratorTests {
        [Fact]
        public void A_written_log_file_holds_the_header_fields_and_a_checked_log_entry() {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".hlf");
            var g = new LogFileGenerator();
            Assert.True(g.CreateNewLog(path));
            g.WriteLogTagHeader(3, 0, 120);
            g.WriteUserID("ann");
            g.WriteOfficeName("HQ");
            g.WriteOfficeDetail("");
            g.WriteLocationName("North pier");
            g.WriteLocationDetail("");
            g.WriteLogFileName("Lake survey");
            g.WriteLogStartTime(DeviceTime(86400), 7);
            g.WriteLogStopTime(DeviceTime(90000), 9);
            g.WritePrimaryInterval(60, 0);
            g.WriteSecondaryInterval(10, 0x31, 0);
            g.BeginLogEntry(DeviceTime(86460));
            g.WriteDeviceHeaderPacket1(0, 7, 3, "SN-0042");
            g.WriteDeviceHeaderPacket2(0, 0x0102, DeviceTime(3600));
            g.WriteDataPacket(0, 100, 7.5f);
            g.EndLogEntry();
            g.LogFileCompleted();

            byte[] file = File.ReadAllBytes(path);
            File.Delete(path);
            var packets = Enumerable.Range(0, file.Length / 8).Select(i => file.Skip(i * 8).Take(8).ToArray()).ToArray();
            Func<int, int, string> text = (first, count) =>
                Encoding.UTF8.GetString(packets.Skip(first).Take(count).SelectMany(p => p.Skip(2)).ToArray()).TrimEnd('\0');

            Assert.Equal(82 + 4, packets.Length);
            Assert.All(packets, p => Assert.Equal(0, p.Sum(b => (b >> 4) + (b & 0xF)) % 16));
            Assert.Equal(new object[] { 0x10, (byte)1, (byte)3, 120u }, new object[] { packets[0][0] & 0xF0, packets[0][1], packets[0][2], BitConverter.ToUInt32(packets[0], 4) });
            Assert.All(packets.Take(78).Skip(1), p => Assert.Equal(0x10, p[0] & 0xF0));
            Assert.Equal(new[] { 2, 3, 4, 5, 6, 7 }, new[] { 1, 8, 22, 36, 50, 64 }.Select(i => (int)packets[i][1]));
            Assert.Equal(new[] { "ann", "HQ", "North pier", "Lake survey" }, new[] { text(1, 7), text(8, 14), text(36, 14), text(64, 14) });
            Assert.Equal(new object[] { (byte)8, 86400u, (ushort)7 }, new object[] { packets[78][1], BitConverter.ToUInt32(packets[78], 2), BitConverter.ToUInt16(packets[78], 6) });
            Assert.Equal(new object[] { (byte)9, 90000u, (ushort)9 }, new object[] { packets[79][1], BitConverter.ToUInt32(packets[79], 2), BitConverter.ToUInt16(packets[79], 6) });

            var stamp = packets[82];
            var entry = new byte[2040];
            Array.Copy(file, 83 * 8, entry, 0, 3 * 8);
            Assert.Equal(new object[] { 0x20, (byte)3, 86460u, Crc(entry) },
                         new object[] { stamp[0] & 0xF0, stamp[1], BitConverter.ToUInt32(stamp, 2), BitConverter.ToUInt16(stamp, 6) });
            Assert.Equal(new[] { 0x30, 0x40, 0x50 }, packets.Skip(83).Select(p => p[0] & 0xF0));
            Assert.Equal(new object[] { (ushort)100, 7.5f }, new object[] { BitConverter.ToUInt16(packets[85], 2), BitConverter.ToSingle(packets[85], 4) });
        }
    }
}
