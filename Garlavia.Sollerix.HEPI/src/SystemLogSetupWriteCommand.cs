/*
 * Builds the payload for command 0x18, which writes a log setup to an instrument. CompileData
 * copies LogType and, when a LogFile is attached, its name, times, intervals, descriptive strings
 * and secondary triggers into a THEPISysLogSetup and a trigger array.
 * ConvertSystemLogSetupStructToByteArray then writes these at fixed offsets into a 470-byte header
 * followed by 12 bytes per trigger, and the result becomes Data. LogType and log should be set
 * before CompileData runs.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;



namespace Garlavia.Sollerix.HEPI
{
    public class SystemLogSetupWriteCommand : HEPICommand
    {
        /// <summary>
        /// Source of most setup values. When it is null, only LogType and a trigger count of zero
        /// are filled in, and the other fields keep the values of a fresh THEPISysLogSetup.
        /// </summary>
        public LogFile log;

        /// <summary>
        /// Written to byte 0 of the payload as a single byte, whether or not log is set.
        /// </summary>
        public HEPI_LogTypeEnum LogType;



        public SystemLogSetupWriteCommand(HEPI_SlaveEnum address)
            : base(address) {
            // Fixes the command code at 0x18 and the expected response length at 6 bytes.
            _command = 0x18;
            ResponseSizeInBytes = 6;
        }


        /// <summary>
        /// Runs in two stages: it collects values into the setup object and trigger array, then
        /// hands both to the byte converter, which fixes the wire layout.
        /// </summary>
        public override void CompileData() {
            THEPISysLogSetup sysLogSetup = new THEPISysLogSetup();
            // Starts empty so that no trigger records are written when log is null.
            THEPILogType2[] secondaryLogTriggers = new THEPILogType2[] { };

            // Hard code number of triggers to 0
            sysLogSetup.NumChecks = 0;

            // Log Type
            sysLogSetup.LogType = this.LogType;

            if (this.log != null) {
                // Log Name
                sysLogSetup.LogName = log.Name;

                // Start time
                sysLogSetup.StartTime = Utility.GetTotalSecondsUTCFromLocalDate(log.StartDate);

                // Stop Time
                sysLogSetup.StopTime = Utility.GetTotalSecondsUTCFromLocalDate(log.EndDate);

                // Time Zone ID
                sysLogSetup.TimeZoneID = Utility.GetTimeZoneIDFromSystem();

                // Log Warmup 
                sysLogSetup.Warmup = log.WarmUpTime;

                // Log Primary Interval
                sysLogSetup.PrimaryInterval = log.PrimaryInterval;

                // Log Secondary Interval
                sysLogSetup.SecondaryInterval = log.SecondaryInterval;

                // Always 0x31 from GetCheckConfigurationValue, whatever the log contains.
                sysLogSetup.CheckConfig = GetCheckConfigurationValue();

                // User Name
                sysLogSetup.UserID = log.Username;

                // Define Office Name
                sysLogSetup.OfficeName = log.OfficeName;

                // Office Details
                sysLogSetup.OfficeDetail = log.OfficeDetail;

                // Location Name
                sysLogSetup.LocationName = log.LocationName;

                // Location Details
                sysLogSetup.LocationDetail = log.LocationDetail;

                // Make sure that there are no NULL references
                if (sysLogSetup.UserID == null) {
                    // The optional descriptive strings are replaced with empty strings here so
                    // that a null never reaches StringToByteArray.
                    sysLogSetup.UserID = string.Empty;
                }

                if (sysLogSetup.OfficeName == null) {
                    sysLogSetup.OfficeName = string.Empty;
                }

                if (sysLogSetup.OfficeDetail == null) {
                    sysLogSetup.OfficeDetail = string.Empty;
                }

                if (sysLogSetup.LocationName == null) {
                    sysLogSetup.LocationName = string.Empty;
                }

                if (sysLogSetup.LocationDetail == null) {
                    sysLogSetup.LocationDetail = string.Empty;
                }

                // The array is sized to the trigger count and NumChecks counts each copied entry.
                // For example, 3 triggers give NumChecks 3 and a payload of 470 + 3 * 12 = 506
                // bytes.
                secondaryLogTriggers = new THEPILogType2[log.SecondaryTriggers.Count];
                for (int i = 0; i < log.SecondaryTriggers.Count; i++) {
                    secondaryLogTriggers[i].ParamID = log.SecondaryTriggers[i].ParamID;
                    // TriggerType is narrowed to ushort and Val1/Val2 to float to match the 2-byte
                    // check code and the 4-byte values of each 12-byte record.
                    secondaryLogTriggers[i].Check = (ushort) log.SecondaryTriggers[i].TriggerType;
                    secondaryLogTriggers[i].Value1 = (float) log.SecondaryTriggers[i].Val1;
                    secondaryLogTriggers[i].Value2 = (float) log.SecondaryTriggers[i].Val2;
                    sysLogSetup.NumChecks = (byte)(sysLogSetup.NumChecks + 1);
                }
            }

            // Compile real Data
            Data = ConvertSystemLogSetupStructToByteArray(sysLogSetup, secondaryLogTriggers);
        }

        /// <summary>
        /// ORs three flag masks: 0x01 | 0x00 | 0x30 = 0x31. Because the warmup mask is 0x00 it sets
        /// no bit; the warmup time still travels separately in the Warmup field.
        /// </summary>
        private byte GetCheckConfigurationValue() {
            byte sslFlag_LogSyncEn = 0x01;
            byte sslFlag_WarmupEn = 0x00;
            byte sslFlag_ParamStorAll = 0x30;
            byte sslFlags = 0x00;

            // Enable Log Synchronization
            sslFlags |= sslFlag_LogSyncEn;

            // Enabled Log Warmup
            sslFlags |= sslFlag_WarmupEn;

            // Parameter Storage
            sslFlags |= sslFlag_ParamStorAll;

            return sslFlags;
        }


        /// <summary>
        /// Layout: byte 0 log type, 1 time zone, 2–3 office ID, 4–5 location ID, 6–9 warmup, and
        /// 10–49 user ID. Five 80-byte strings follow at 50, 130, 210, 290 and 370. From 450 come
        /// the discrete event count (2 bytes), start and stop times, primary and secondary
        /// intervals (4 bytes each), check config at 468 and trigger count at 469. That makes a
        /// 470-byte header, followed by the 12-byte trigger records.
        /// </summary>
        private byte[] ConvertSystemLogSetupStructToByteArray(
            THEPISysLogSetup sysLogSetup,
            THEPILogType2[] secLogTriggers) {
            // Create byte array based on the size of NumChecks entries
            int dataLength = 470 + (sysLogSetup.NumChecks * 12);
            // The size comes from NumChecks, so NumChecks must equal secLogTriggers.Length;
            // otherwise the trigger loop writes past the end and lands in the catch.
            byte[] data = new byte[dataLength];

            // OfficeID, LocationID and NumDiscreteLogEvents are never assigned in CompileData, so
            // whatever a fresh THEPISysLogSetup holds is what gets encoded.
            try {
                // This overload copies from index 0 of the source to index 0 of data, so the log
                // type lands in byte 0.
                Array.Copy(StructToByteArray((byte) sysLogSetup.LogType), data, sizeof (byte));

                // Time Zone ID
                Array.Copy(StructToByteArray(sysLogSetup.TimeZoneID), 0, data, 1, sizeof (byte));

                // Office ID
                Array.Copy(StructToByteArray(sysLogSetup.OfficeID), 0, data, 2, sizeof (ushort));

                // Location ID
                Array.Copy(StructToByteArray(sysLogSetup.LocationID), 0, data, 4, sizeof (ushort));

                // Log Warmup
                Array.Copy(StructToByteArray(sysLogSetup.Warmup), 0, data, 6, sizeof (uint));

                // User ID
                byte[] userIdBytes = new byte[40];
                // Each string is encoded, then copied into a zero-filled buffer of the field's
                // width.
                byte[] converted = StringToByteArray(sysLogSetup.UserID);
                int userIdIndex = converted.Length;


                // At most 39 bytes are copied, so the last byte of the 40-byte field stays zero.
                // For example, a 50-byte user ID keeps bytes 0–38 and byte 39 is 0.
                if (userIdIndex > 39) {
                    userIdIndex = 39;
                }

                Array.Copy(converted, userIdBytes, userIdIndex);
                // The full 40-byte buffer is always written, so a short string goes out followed
                // by zero bytes.
                Array.Copy(userIdBytes, 0, data, 10, 40);

                // Office Name
                byte[] officeNameBytes = new byte[80];

                byte[] officeNameString = StringToByteArray(sysLogSetup.OfficeName);
                // userIdIndex is reused as the copy length for each remaining string field.
                userIdIndex = officeNameString.Length;

                // Same rule as the user ID: at most 79 of the 80 bytes are copied, leaving a final
                // zero byte.
                if (userIdIndex > 79) {
                    userIdIndex = 79;
                }

                Array.Copy(officeNameString, officeNameBytes, userIdIndex);
                // Office name occupies bytes 50–129.
                Array.Copy(officeNameBytes, 0, data, 50, 80);

                // Office Detail
                byte[] officeDetailBytes = new byte[80];

                byte[] officeDetailString = StringToByteArray(sysLogSetup.OfficeDetail);
                userIdIndex = officeDetailString.Length;

                if (userIdIndex > 79) {
                    userIdIndex = 79;
                }

                Array.Copy(officeDetailString, officeDetailBytes, userIdIndex);
                // Office detail occupies bytes 130–209.
                Array.Copy(officeDetailBytes, 0, data, 130, 80);


                // Location Name
                byte[] locationNameBytes = new byte[80];

                byte[] locationNameString = StringToByteArray(sysLogSetup.LocationName);
                userIdIndex = locationNameString.Length;

                if (userIdIndex > 79) {
                    userIdIndex = 79;
                }

                Array.Copy(locationNameString, locationNameBytes, userIdIndex);
                // Location name occupies bytes 210–289.
                Array.Copy(locationNameBytes, 0, data, 210, 80);

                // Location Details
                byte[] locationDetailBytes = new byte[80];

                byte[] locationDetailString = StringToByteArray(sysLogSetup.LocationDetail);
                userIdIndex = locationDetailString.Length;

                if (userIdIndex > 79) {
                    userIdIndex = 79;
                }

                Array.Copy(locationDetailString, locationDetailBytes, userIdIndex);
                // Location detail occupies bytes 290–369.
                Array.Copy(locationDetailBytes, 0, data, 290, 80);

                // Log Name
                byte[] logNameBytes = new byte[80];

                byte[] logNameString = StringToByteArray(sysLogSetup.LogName);
                userIdIndex = logNameString.Length;

                if (userIdIndex > 79) {
                    userIdIndex = 79;
                }

                Array.Copy(logNameString, logNameBytes, userIdIndex);
                // Log name occupies bytes 370–449, ending exactly where the numeric fields begin.
                Array.Copy(logNameBytes, 0, data, 370, 80);

                // Move indexer to end of strings and begin loading our loggin info
                int dataIndex = 450;

                // Number of Discrete Events
                Array.Copy(StructToByteArray(sysLogSetup.NumDiscreteLogEvents), 0, data, dataIndex, 2);
                // From here on, each field advances dataIndex by its own width; the start time
                // begins at 452.
                dataIndex += 2;


                // Start Time
                Array.Copy(StructToByteArray(sysLogSetup.StartTime), 0, data, dataIndex, 4);
                dataIndex += 4;

                // Stop Time
                Array.Copy(StructToByteArray(sysLogSetup.StopTime), 0, data, dataIndex, 4);
                dataIndex += 4;

                // Primary Interval
                Array.Copy(StructToByteArray(sysLogSetup.PrimaryInterval), 0, data, dataIndex, 4);
                dataIndex += 4;

                // Secondary Interval
                Array.Copy(StructToByteArray(sysLogSetup.SecondaryInterval), 0, data, dataIndex, 4);
                // After both intervals dataIndex is 468, where the single-byte check configuration
                // goes.
                dataIndex += 4;

                // Check Configuration
                Array.Copy(StructToByteArray(sysLogSetup.CheckConfig), 0, data, dataIndex, 1);
                dataIndex ++;

                // Num Checks
                Array.Copy(StructToByteArray(sysLogSetup.NumChecks), 0, data, dataIndex, 1);
                // dataIndex is now 470, the end of the fixed header and the start of the first
                // trigger record.
                dataIndex ++;

                // Copy Secondary Check array
                for (int i = 0; i < secLogTriggers.Length; i++) {
                    // Each trigger takes 12 bytes: parameter ID (2), check (2), Value1 (4) and
                    // Value2 (4). The second trigger therefore starts at 482.
                    Array.Copy(StructToByteArray(secLogTriggers[i].ParamID), 0, data, dataIndex, 2);
                    dataIndex += 2;

                    Array.Copy(StructToByteArray(secLogTriggers[i].Check), 0, data, dataIndex, 2);
                    dataIndex += 2;

                    Array.Copy(StructToByteArray(secLogTriggers[i].Value1), 0, data, dataIndex, 4);
                    dataIndex += 4;

                    Array.Copy(StructToByteArray(secLogTriggers[i].Value2), 0, data, dataIndex, 4);
                    dataIndex += 4;
                }
            }
            catch (Exception ex) {
                // On an exception ParseError is set, but the partly filled array is still returned
                // and stored in Data.
                ParseError = true;
                ParseErrorDescription = "SystemLogSetupWriteCommand.ConvertSystemLogSetupStructToByteArray: " + ex.Message;
            }

            return data;
        }
    }
}
