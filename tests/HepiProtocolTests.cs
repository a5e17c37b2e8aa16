/*
 * The tests build HEPI command objects, send them through CommunicationModule with the
 * PlayedDevice helper, and check both the bytes each command puts on the wire and the fields it
 * decodes from a reply. PlayedDevice records every sent packet in Received and answers each with
 * whatever its lambda returns for that packet. Since p[0] is the slave address and p[1] the
 * command id, the switches choose a reply per command. Run returns the data a command sent, and
 * its optional arguments give an expected error and a retry count. Ok, Reply, Bytes and Text lay
 * out fields in order, with Text padding to a fixed width, and DeviceTime gives the time a decoder
 * produces for a count of seconds.
 */
using System;
using System.Linq;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using MadWizard.WinUSBNet;
using Xunit;
using static Garlavia.Sollerix.Zenrator.Tests.PlayedDevice;

namespace Garlavia.Sollerix.Zenrator.Tests {
    /// <summary>
    /// The HEPI command classes run through CommunicationModule.ExecuteCommand against a device played over the USB stand-in:
    /// what each command sends, and what it decodes from the device's reply.
    /// </summary>
    public class HepiProtocolTests {
        /// <summary>
        /// Every command here targets the device address except the ping, which goes to broadcast.
        /// </summary>
        const HEPI_SlaveEnum Sonde = HEPI_SlaveEnum.CMD_DEVICE_ADDR;

        /// <summary>
        /// Read a uint, or an n-byte ASCII field with its zero padding trimmed, from a sent payload
        /// at a given offset.
        /// </summary>
        static uint U32(byte[] b, int i) { return BitConverter.ToUInt32(b, i); }
        static string Str(byte[] b, int i, int n) { return System.Text.Encoding.ASCII.GetString(b, i, n).TrimEnd('\0'); }

        [Fact]
        public void Ping_tells_who_answered_and_reset_reaches_the_device() {
            // Only the ping, command 0x55, gets a reply naming the host address as its sender;
            // every other command gets an empty Ok.
            using (var dev = new PlayedDevice(p => p[1] == 0x55 ? Reply(0, new byte[0], HEPI_SlaveEnum.CMD_HOST_ADDR) : Ok())) {
                var ping = new SystemPingCommand(HEPI_SlaveEnum.CMD_BROADCAST_ADDR);
                dev.Run(ping);
                // The whole ping packet: broadcast address 0x00, command 0x55, two zero bytes,
                // then two trailing bytes compared exactly, so any change to the framing shows
                // here.
                Assert.Equal(new byte[] { 0x00, 0x55, 0x00, 0x00, 0xB5, 0x3E }, dev.Received[0]);
                // RxSlaveAddress is the sender taken from the reply, not the address the ping was
                // sent to.
                Assert.Equal(HEPI_SlaveEnum.CMD_HOST_ADDR, ping.RxSlaveAddress);

                // Reset sends no data, and its packet starts with the device address and command
                // 0x02.
                Assert.Empty(dev.Run(new SystemResetCommand(Sonde)));
                Assert.Equal(new byte[] { (byte)Sonde, 0x02 }, dev.Received[1].Take(2));
            }
        }

        [Fact]
        public void Device_report_decodes_description_components_setups_and_calibrations() {
            // Fields follow in wire order: family 7, model 3, UI revision 0x0102, the serial as
            // 20-byte text, birth and maintenance dates as second counts, the 3600 s interval and
            // 30 s stable time, then the component, setup and calibration state blocks.
            var reply = Ok((byte)7, (byte)3, (ushort)0x0102, Text("SN-0042", 20), 86400u, 172800u, 3600u, (ushort)30, (byte)1, (byte)1,
                           100u, 60u, (ushort)1, (ushort)2, 11u, 22u, (byte)1, (byte)0, (ushort)1, 33u);
            using (var dev = new PlayedDevice(p => reply)) {
                var cmd = new DeviceReportCommand(Sonde) { DeviceAddress = 5 };
                // The request carries only the device address, 5, as the bytes 5, 0.
                Assert.Equal(new byte[] { 5, 0 }, dev.Run(cmd));
                var r = cmd.DeviceReportResponse;
                Assert.Equal(new object[] { (byte)7, (byte)3, (ushort)0x0102, "SN-0042", DeviceTime(86400), DeviceTime(172800), 3600u, (ushort)30 },
                             new object[] { r.Description.DevFamily, r.Description.DevModel, r.Description.DevCodUIRev, r.Description.DevSerialNum,
                                            r.Description.DevDateOfBirth, r.Description.DevDateOfMaintenance, r.Description.DevMaintenanceInterval,
                                            r.Description.DevParamMinStableTime });
                // One component state comes back, stamped at 100 s, with one setup state holding
                // inputs 11 and 22 and one calibration state holding input 33.
                var comp = Assert.Single(r.ComponentState);
                Assert.Equal(DeviceTime(100), comp.TimeStamp);
                Assert.Equal(new uint[] { 11, 22 }, comp.SetupStates.Single().Inputs.Select(v => v.uintVal));
                Assert.Equal(33u, comp.NumberOfCalibrationStates.Single().CalInput.Single().uintVal);
            }
        }

        [Fact]
        public void Parameter_availability_and_values_are_read() {
            using (var dev = new PlayedDevice(p => {
                switch (p[1]) {
                    // Availability reply: a count of 2, then two bytes and a ushort id per entry;
                    // the second entry's byte 2 is what ends up as its Status.
                    case 0x0E: return Ok((ushort)2, (byte)1, (byte)0, (ushort)100, (byte)0, (byte)2, (ushort)200);
                    case 0x0F: return Ok((byte)1, (byte)4, 7.5f);
                    case 0x11: return Ok(86400u, (ushort)2, (byte)1, (byte)0, 1.5f, (byte)0, (byte)3, 2.5f);
                    case 0x83: return Ok((byte)0, (byte)0, 9.25f);
                    default: return Ok();
                }
            })) {
                var avail = new SystemParameterIDAvailabilityReportCommand(Sonde);
                dev.Run(avail);
                Assert.Equal(new ushort[] { 100, 200 }, avail.ParameterReport.SysParamIDAvail.Select(a => a.ParamID));
                Assert.Equal(2, avail.ParameterReport.SysParamIDAvail[1].Status);

                var one = new SystemParameterIDValueReportCommand(Sonde) { ParameterID = 0x1234 };
                // Multi-byte fields go out little-endian: id 0x1234 is sent as 0x34, 0x12.
                Assert.Equal(new byte[] { 0x34, 0x12 }, dev.Run(one));
                // The reply's three fields, 1, 4 and 7.5, decode in order as access, status and
                // value.
                Assert.Equal(new object[] { (byte)1, (byte)4, 7.5f }, new object[] { one.ParameterAccess, one.ParameterStatus, one.ParameterValue });

                // Group setup sends the list length, then each id.
                Assert.Equal(Bytes((ushort)2, (ushort)100, (ushort)200), dev.Run(new SystemParameterIDGroupSetupCommand(Sonde) { ParameterIDList = new ushort[] { 100, 200 } }));

                var group = new SystemParameterIDGroupValueReportCommand(Sonde);
                dev.Run(group);
                // The group value reply is a timestamp, a count of 2, then two bytes and a float
                // per value; 3, the second entry's second byte, becomes its ParamStatus.
                Assert.Equal(DeviceTime(86400), group.TimeStamp);
                Assert.Equal(new[] { 1.5f, 2.5f }, group.ParameterValues.Select(v => v.ParamVal));
                Assert.Equal(3, group.ParameterValues[1].ParamStatus);

                var device = new DeviceParameterValueReportCommand(Sonde) { DeviceAddress = 1, ComponentNumber = 2, ParameterID = 300 };
                // The device parameter request carries address and component as single bytes and
                // the id as a ushort; the value is the float after the reply's two leading bytes.
                Assert.Equal(Bytes((byte)1, (byte)2, (ushort)300), dev.Run(device));
                Assert.Equal(9.25f, device.ParameterValue);
            }
        }

        [Fact]
        public void Log_tags_are_counted_reported_and_deleted_and_the_log_status_is_read() {
            using (var dev = new PlayedDevice(p => {
                switch (p[1]) {
                    // 0x20 answers the tag count, 0x21 one tag (an 80-byte name, start, stop and
                    // size), and 0x24 the log status.
                    case 0x20: return Ok((ushort)3);
                    case 0x21: return Ok(Text("Lake survey", 80), 86400u, 90000u, 4096u);
                    case 0x24: return Ok(86400u, 90000u, 86460u, (byte)15, (byte)2);
                    default: return Ok();
                }
            })) {
                var info = new SystemLogTagInfoCommand(Sonde);
                dev.Run(info);
                Assert.Equal(3, info.LogTags);

                var tag = new SystemLogTagReportCommand(Sonde) { LogTagIdx = 2 };
                // The tag index goes out as a two-byte value.
                Assert.Equal(new byte[] { 2, 0 }, dev.Run(tag));
                Assert.Equal(new object[] { "Lake survey", DeviceTime(86400), DeviceTime(90000), 4096u },
                             new object[] { tag.LogTagName, tag.StartDate, tag.StopDate, tag.LogFileSize });

                var status = new SystemLogStatusCommand(Sonde);
                dev.Run(status);
                // Start, end and next-log times and the interval 15 decode in order; the reply's
                // final byte is not checked.
                Assert.Equal(new object[] { DeviceTime(86400), DeviceTime(90000), DeviceTime(86460), (byte)15 },
                             new object[] { status.StartDate, status.EndDate, status.NextLog, status.Interval });

                // Delete sends only the tag index.
                Assert.Equal(new byte[] { 1, 0 }, dev.Run(new SystemLogTagDeleteCommand(Sonde) { LogTagIdx = 1 }));
            }
        }

        [Fact]
        public void Log_setup_write_sends_the_log_and_its_triggers_in_the_fixed_layout() {
            var log = new LogFile {
                Name = "Lake survey", Username = "ann", OfficeName = "HQ", LocationName = "North pier",
                StartDate = DeviceTime(86400), EndDate = DeviceTime(90000), WarmUpTime = 30, PrimaryInterval = 60, SecondaryInterval = 10
            };
            // One secondary trigger on parameter 100, between 1.5 and 2.5; the limits are doubles
            // here but go out as floats.
            log.SecondaryTriggers.Add(SecondaryTrigger.CreateTrigger(100, (long)TriggerTypeEnum.Between, 1.5, 2.5));
            using (var dev = new PlayedDevice(p => Ok())) {
                var d = dev.Run(new SystemLogSetupWriteCommand(Sonde) { LogType = HEPI_LogTypeEnum.NewLog, log = log });
                // A fixed 470-byte block, then 12 bytes per trigger: a ushort id, a ushort type
                // and two floats (2 + 2 + 4 + 4).
                Assert.Equal(470 + 12, d.Length);
                // Offsets in the block: log type at 0 (2 for a new log), warm-up time at 6, user
                // (40 bytes) at 10, office (80) at 50, location (80) at 210, name (80) at 370,
                // start and end at 452 and 456, the two intervals at 460 and 464, and single bytes
                // at 468 and 469. Bytes between these fields are not checked.
                Assert.Equal(new object[] { (byte)2, 30u, "ann", "HQ", "North pier", "Lake survey", 86400u, 90000u, 60u, 10u, (byte)0x31, (byte)1 },
                             new object[] { d[0], U32(d, 6), Str(d, 10, 40), Str(d, 50, 80), Str(d, 210, 80), Str(d, 370, 80),
                                            U32(d, 452), U32(d, 456), U32(d, 460), U32(d, 464), d[468], d[469] });
                // The trigger follows straight after the block.
                Assert.Equal(Bytes((ushort)100, (ushort)TriggerTypeEnum.Between, 1.5f, 2.5f), d.Skip(470));
            }
        }

        [Fact]
        public void Calibration_step_result_check_store_and_log_are_exchanged() {
            // Six float results, boxed as objects so they can be appended to a reply's field list.
            var results = Enumerable.Range(1, 6).Select(i => (object)(float)i).ToArray();
            using (var dev = new PlayedDevice(p => {
                switch (p[1]) {
                    // 0x85 answers the step result (progress 100, a byte, six floats), 0x88 the
                    // check (progress 50, a byte, the value), 0x93 the log count, and 0x94 one log
                    // entry.
                    case 0x85: return Ok(new object[] { (byte)100, (byte)0 }.Concat(results).ToArray());
                    case 0x88: return Ok((byte)50, (byte)0, 7.25f);
                    case 0x93: return Ok((ushort)4);
                    case 0x94: return Ok(new object[] { (byte)1, (byte)2, (byte)4, (byte)0, (ushort)300, 86400u, 3600u, Text("ann", 40), Text("ok", 80),
                                                        1u, 2u, 3u, 4u }.Concat(results).ToArray());
                    default: return Ok();
                }
            })) {
                // The step request is address, component, calibration and step as bytes, then the
                // input as a float.
                Assert.Equal(Bytes((byte)1, (byte)2, (byte)3, (byte)1, 7.0f),
                             dev.Run(new DeviceCalibrationCommand(Sonde) { DeviceAddress = 1, ComponentNumber = 2, CalibrationNumber = 3, CalibrationStepNumber = 1, CalibrationInput = 7.0f }));

                var result = new DeviceCalibrationResultCommand(Sonde) { DeviceAddress = 1, ComponentNumber = 2, CalibrationNumber = 3, CalibrationStepNumber = 1 };
                Assert.Equal(new byte[] { 1, 2, 3, 1 }, dev.Run(result));
                Assert.Equal(100, result.CalibrationProgress);
                Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, result.CalibrationResults);

                var check = new DeviceCalibrationCheckCommand(Sonde) { DeviceAddress = 1, ComponentNumber = 2, CalibrationParameterID = 300, CalibrationStandard = 7.0f };
                Assert.Equal(Bytes((byte)1, (byte)2, (ushort)300, 7.0f), dev.Run(check));
                Assert.Equal(new object[] { (byte)50, 7.25f }, new object[] { check.CalibrationProgress, check.ParameterValue });

                var store = dev.Run(new DeviceCalibrationStoreCommand(Sonde) { DeviceAddress = 1, ComponentNumber = 2, CalibrationNumber = 3, UserID = "ann", UserComment = "ok" });
                // 124 bytes: four leading bytes, the 40-byte user id at offset 4 and the 80-byte
                // comment at 44 (4 + 40 + 80).
                Assert.Equal(new object[] { 124, "ann", "ok" }, new object[] { store.Length, Str(store, 4, 40), Str(store, 44, 80) });

                var count = new DeviceCalibrationLogInfoCommand(Sonde) { DeviceAddress = 1, ComponentNumber = 2 };
                dev.Run(count);
                Assert.Equal(4, count.NumberOfCalibrations);

                var entry = new DeviceCalibrationLogReportCommand(Sonde) { DeviceAddress = 1, ComponentNumber = 2, CalibrationLogNumber = 4 };
                // The log entry number goes out as a ushort after address and component.
                Assert.Equal(Bytes((byte)1, (byte)2, (ushort)4), dev.Run(entry));
                Assert.Equal(new object[] { (byte)2, (ushort)300, DeviceTime(86400), 3600u, "ann", "ok", false },
                             new object[] { entry.CalibrationNumber, entry.CalibrationParameterID, entry.TimeStamp, entry.CalibrationInterval,
                                            entry.OperatorIdentifier, entry.OperatorComment, entry.IsCalibrationCheck });
                // The four uint inputs and six float results follow the 40-byte operator and
                // 80-byte comment texts in the reply.
                Assert.Equal(new uint[] { 1, 2, 3, 4 }, entry.CalibrationInputs);
                Assert.Equal(new float[] { 1, 2, 3, 4, 5, 6 }, entry.CalibrationResults);
            }
        }

        [Fact]
        public void Service_schedule_is_written_and_read() {
            // The same layout (service id, trigger type, start, stop, interval and offset) is what
            // the write sends and what command 0x15 returns for the read.
            var schedule = Bytes((ushort)9, (ushort)1, 86400u, 90000u, 600u, 30u);
            using (var dev = new PlayedDevice(p => p[1] == 0x15 ? Ok(schedule) : Ok())) {
                Assert.Equal(schedule, dev.Run(new SystemServiceScheduleWriteCommand(Sonde) {
                    ServiceID = 9, TriggerType = 1, StartTime = DeviceTime(86400), StopTime = DeviceTime(90000), Interval = 600, SecOffset = 30 }));

                var read = new SystemServiceScheduleReadCommand(Sonde) { ServiceID = 9 };
                // The read request carries only the service id.
                Assert.Equal(new byte[] { 9, 0 }, dev.Run(read));
                Assert.Equal(new object[] { (ushort)1, DeviceTime(86400), DeviceTime(90000), 600u, 30u },
                             new object[] { read.TriggerType, read.StartTime, read.StopTime, read.Interval, read.SecOffset });
            }
        }

        [Fact]
        public void Bootloader_pages_are_written_and_read() {
            var page = Enumerable.Range(1, 8).Select(i => (byte)i).ToArray();
            // The page read reply echoes the header and appends the page; every other command gets
            // the header alone, whose ushort 5 is read back as the page just written.
            using (var dev = new PlayedDevice(p => p[1] == (byte)HEPI_CmdId_Enum.DeviceBootloaderPageRead
                                                   ? Ok((byte)1, (byte)0, (ushort)5, page) : Ok((byte)1, (byte)0, (ushort)5))) {
                var write = new DeviceBootloaderPageWriteCommand(Sonde) { DeviceAddress = 1, PageToWrite = 5, PageContents = page };
                Assert.Equal(Bytes((byte)1, (byte)0, (ushort)5, page), dev.Run(write));
                Assert.Equal(5, write.PageJustWritten);

                // PageSize is set to the 8 bytes the reply carries after its header.
                var read = new DeviceBootloaderPageReadCommand(Sonde) { DeviceAddress = 1, PageToRead = 5, PageSize = 8 };
                Assert.Equal(Bytes((byte)1, (byte)0, (ushort)5), dev.Run(read));
                Assert.Equal(page, read.PageContents);
            }
        }

        [Fact]
        public void The_single_device_of_the_interface_is_opened_and_a_closed_module_sends_nothing() {
            using (var dev = new PlayedDevice(p => Ok())) {
                // GetSingleDevice opens the device found under the helper's interface GUID,
                // separate from dev.Module.
                var module = CommunicationModule.GetSingleDevice(InterfaceGuid);
                Assert.Equal(HEPI_ErrorCodesEnum.HEPI_NO_ERROR, module.ExecuteCommand(new SystemResetCommand(Sonde)));
                // With TheDevice cleared, ExecuteCommand returns UNKNOWN_ERROR and sends nothing,
                // so only the first reset is recorded.
                module.TheDevice = null;
                Assert.Equal(HEPI_ErrorCodesEnum.UNKNOWN_ERROR, module.ExecuteCommand(new SystemResetCommand(Sonde)));
                Assert.Single(dev.Received);
            }
        }

        [Fact]
        public void A_busy_reply_is_sent_again() {
            int calls = 0;
            // The first reply carries status 0x12 and no data; with two retries allowed, the
            // command is sent again and the second reply is decoded.
            using (var dev = new PlayedDevice(p => ++calls == 1 ? Reply(0x12, new byte[0]) : Ok((ushort)3))) {
                var info = new SystemLogTagInfoCommand(Sonde);
                dev.Run(info, retries: 2);
                Assert.Equal(2, dev.Received.Count);
                Assert.Equal(3, info.LogTags);
            }
        }

        [Theory]
        [InlineData("crc")]
        [InlineData("status")]
        [InlineData("length")]
        public void A_bad_reply_fails_the_command_with_its_error_after_the_retries(string fault) {
            using (var dev = new PlayedDevice(p => {
                switch (fault) {
                    // crc flips the last byte of a valid reply, status answers with status 5, and
                    // length appends one byte too many after the count.
                    case "crc": var reply = Ok((ushort)3); reply[reply.Length - 1] ^= 0xFF; return reply;
                    case "status": return Reply(5, new byte[0]);
                    default: return Ok((ushort)3, (byte)0);
                }
            })) {
                var info = new SystemLogTagInfoCommand(Sonde);
                // One retry means two sends before the command fails with UNKNOWN_ERROR; each
                // fault sets only its own flag, and ResponseStatus holds 5 only when the device
                // returned it.
                dev.Run(info, HEPI_ErrorCodesEnum.UNKNOWN_ERROR, retries: 1);
                Assert.Equal(2, dev.Received.Count);
                Assert.Equal(new[] { fault == "crc", fault == "status", fault == "length" }, new[] { info.CommError, info.ResponseStatusError, info.ParseError });
                Assert.Equal(fault == "status" ? 5 : 0, info.ResponseStatus);
            }
        }

        [Fact]
        public void No_reply_reaches_the_caller_as_the_USB_timeout_and_the_next_command_is_still_sent() {
            int calls = 0;
            // A null reply means the device never answers. The USBException comes out of
            // ExecuteCommand, and the module still sends and decodes the next command.
            using (var dev = new PlayedDevice(p => ++calls == 1 ? null : Ok((ushort)3))) {
                Assert.Throws<USBException>(() => dev.Module.ExecuteCommand(new SystemLogTagInfoCommand(Sonde)));
                var info = new SystemLogTagInfoCommand(Sonde);
                dev.Run(info);
                Assert.Equal(3, info.LogTags);
            }
        }
    }
}
