using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Garlavia.Sollerix.Zenrator.HLFFParser
{
    /// <summary>
    /// Parses a log laid out as fixed 8-byte packets. Header fields sit at fixed packet indexes,
    /// and a byte offset is always the packet index times PACKET_SIZE. The open methods must be
    /// called before any getter; until then every getter returns its default value.
    /// </summary>
    public class LogFileParser
    {
        #region Private Constants
        /// <summary>
        /// Every packet has this layout: byte 0 holds the record type in the high nibble and a
        /// check nibble in the low nibble, byte 1 holds the field ID, and bytes 2 to 7 hold the
        /// payload.
        /// </summary>
        private const byte PACKET_SIZE = 8;
        #endregion
        #region Private Variables
        private string _filePath = null;
        private bool _fileOpened = false;
        private StreamReader _streamReader = null;
        private BinaryReader _binaryReader = null;
        /// <summary>
        /// Set to DateTime.MaxValue at the start of GetAllData, and updated only when a data packet
        /// is added.
        /// </summary>
        private DateTime _lastTimeStamp;
        #endregion

        #region Public Functions

        /// <summary>Opens log file for parsing</summary>
        /// <param name="filePath">File path with file name to log</param>
        /// <returns>TRUE if log file was opened</returns>
        public bool OpenLogFile(string filePath)
        {
            // The flag is cleared before the existence check, so a failed open leaves the parser
            // closed even if an earlier open had succeeded.
            _filePath = filePath;
            _fileOpened = false;

            // Verify the log file exists.
            if (File.Exists(_filePath))
            {
                try
                {
                    // The BinaryReader shares the StreamReader's base stream. All reads go through
                    // the BinaryReader, and positions are set on that shared stream.
                    _streamReader = new StreamReader(_filePath);
                    _binaryReader = new BinaryReader(_streamReader.BaseStream);
                }
                catch (Exception) { return false; }

                // log file opened, so flag it.
                _fileOpened = true;
                return true;
            }

            return false;
        }

        /// <summary>Opens a byte[] as a stream of data to be parsed for log data.</summary>
        /// <remarks>When using this for reading transmitted log data from the instrument the byte[] passed into the function should be
        /// what is received from the instrument with everything prepended (i.e HEFI headers) removed.</remarks>
        /// <param name="byteArray">A byte[] containing the log data stransmitted from the instrument.</param>
        /// <returns>True if the stream was opened, false otherwise.</returns>
        public bool OpenStreamOfBytes(byte[] byteArray)
        {
            _fileOpened = false;

            if (byteArray == null)
                return false;

            try
            {
                // The parser does not copy the array, so the caller must not change it while
                // parsing.
                MemoryStream ms = new MemoryStream(byteArray);
                _streamReader = new StreamReader(ms);
                _binaryReader = new BinaryReader(_streamReader.BaseStream);
            }
            catch (Exception) { return false; }

            // log file opened, so flag it.
            _fileOpened = true;
            return true;
        }

        /// <summary>Closes the log file</summary>
        public void CloseLogFile()
        {
            // Both readers wrap the same stream. Closing them one after another closes that
            // stream.
            if (_streamReader != null)
                _streamReader.Close();

            if (_binaryReader != null)
                _binaryReader.Close();

            _fileOpened = false;
        }

        public string GetLogName()
        {
            // The string starts at packet 0x40, spans 80 bytes (14 packets of 6 payload bytes
            // each), and every packet must carry field ID 7.
            string logName = GetString(0x40, 80, 7);
            return logName;
        }

        public string GetHepiVersion()
        {
            if (_fileOpened == true)
            {
                // The version packet exists only in newer logs. An empty result means an older
                // layout, and the check, serial number and data offsets all branch on it.
                int packetNum = 0x59;    // 89

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == 0x0f)
                            return string.Format("{0}.{1}", packet[2], packet[3]);
                    }
                }
            }

            return "";
        }

        public string GetSerialNumber()
        {
            // This reads the same 40-byte field as GetSystemName. The first 20 characters hold the
            // system name and the rest holds the serial number.
            string fullSerialName = GetString(82, 40, 14);

            // Field strings shorter than 20 characters are returned whole, so in that case the
            // serial number and the system name come back as the same text.
            if (fullSerialName != "" && fullSerialName.Length >= 20)
                return fullSerialName.Substring(20).Trim('\0');

            return fullSerialName;
        }

        public byte GetLogType()
        {
            if (_fileOpened == true)
            {
                // Packet 0 holds the log creation record, which carries the log type in byte 2,
                // the time-zone byte in byte 3 and the warm-up time in bytes 4 to 7.
                int packetNum = 0;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Logfile_Creation)
                            return packet[2];
                    }
                }
            }

            return 0;
        }

        ///<summary>GetGMTOffset</summary>
        ///<returns>Returns the time zone offset in hours(float)</returns>
        public float GetGMTOffset()
        {
            if (_fileOpened == true)
            {
                int packetNum = 0;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Logfile_Creation)
                        {
                            byte tzid = packet[3];
                            // The time-zone byte is packed. See GetGMTOffsetFromTZID for the bit
                            // layout.
                            return GetGMTOffsetFromTZID(tzid);
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>Returns the timezone GMT offset as a formmated string</summary>
        /// <returns>Formmated GMT offset string</returns>
        public string GetFormattedGMTOffset()
        {
            double offset = GetGMTOffset();
            // Takes the hours and minutes from the TimeSpan. For example, -3.5 gives Hours -3 and
            // Minutes -30, which formats as "-3:30". The Math.Abs call keeps the minus sign off
            // the minutes.
            TimeSpan ts = TimeSpan.FromHours(offset);
            return string.Format("{0}:{1:D2}", ts.Hours, Math.Abs(ts.Minutes));
        }

        /// <summary>GetWarmUpTime</summary>
        /// <returns>Returns the warm-up time in seconds(uint)</returns>
        public uint GetWarmUpTime()
        {
            if (_fileOpened == true)
            {
                int packetNum = 0;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Logfile_Creation)
                        {
                            // A little-endian uint read from bytes 4 to 7 of the creation packet.
                            return BitConverter.ToUInt32(packet, 4);
                        }
                    }
                }
            }

            return 0;
        }

        public string GetUserID()
        {
            // Starts at packet 1 and reads 40 bytes, which is 7 packets, with field ID 2.
            string userID = GetString(0x01, 40, 2);
            return userID;
        }

        public string GetOfficeName()
        {
            string officeName = GetString(0x8, 80, 3);
            return officeName;
        }

        public string GetOfficeDetail()
        {
            string officeDetail = GetString(0x16, 80, 4);
            return officeDetail;
        }

        public string GetLocationName()
        {
            string locationName = GetString(0x24, 80, 5);
            return locationName;
        }

        public string GetLocationDetail()
        {
            string locationDetail = GetString(0x32, 80, 6);
            return locationDetail;
        }

        public string GetSystemName()
        {
            string fullSystemName = GetString(82, 40, 14);

            if (fullSystemName != "" && fullSystemName.Length >= 20)
                return fullSystemName.Substring(0, 20).Trim('\0');

            return fullSystemName;
        }

        public Dictionary<string, string> GetDeviceSerialNumbers()
        {
            Dictionary<string, string> returnVal = new Dictionary<string, string>();

            ushort parameterID = 0;
            ushort checkType = 0;
            float value1 = 0;
            float value2 = 0;
            bool success = true;

            byte num = 0;

            while (success == true)
            {

                // Counts consecutive readable checks. The first missing or invalid check pair
                // stops the loop, so num ends up as the number of valid checks.
                success = GetCheckInfo(num, ref parameterID, ref value1, ref value2, ref checkType);

                if (success == true)
                    num++;
            }

            // Serial numbers/device ID information is always towards the end of the log after the log files checks, for whatever reason.
            int startLoc = 88 + (2 * num * 2);

            if (GetHepiVersion() == "")
            {
                startLoc = 82 + (2 * num);
            }
            else
            {
                // Each check takes 2 packets. The device serial-number records begin right after
                // the last check pair.
                startLoc = 90 + (2 * num);
            }

            int loc = startLoc;

            if (_fileOpened == true)
            {
                bool bFound = false;
                do
                {
                    bFound = false;
                    int pos = (loc) * PACKET_SIZE;
                    if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                    {
                        _binaryReader.BaseStream.Position = pos;
                        byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                        // Verify packet is complete and does have a valid check byte
                        if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                        {
                            byte recordType = GetLeftNibble(packet[0]);
                            byte fieldID = packet[1];
                            // Record type 11 with field 1 starts a device serial-number record.
                            // Payload bytes 2 and 3 give the component and the slot, which
                            // together form the dictionary key.
                            if (recordType == 11 && fieldID == 1)
                            {
                                byte comp = packet[2];
                                byte slot = packet[3];

                                // The buffer is 36 bytes, but 4 continuation packets hold only 24
                                // bytes at 6 each. The trailing zero bytes are trimmed after
                                // decoding.
                                byte[] deviceSerialNumber = new byte[36];

                                // 4 packets to get all 36 bytes.
                                for (int i = 0; i < 4; i++)
                                {
                                    loc++;
                                    pos = (loc) * PACKET_SIZE;
                                    if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                                    {
                                        _binaryReader.BaseStream.Position = pos;
                                        packet = _binaryReader.ReadBytes(PACKET_SIZE);

                                        // Verify packet is complete and does have a valid check byte
                                        if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                                        {
                                            fieldID = packet[1];
                                            // recordType still holds the value from the header
                                            // packet and is never read again from the continuation
                                            // packet, so only the field ID is checked here.
                                            if (recordType == 11 && fieldID == 2)
                                            {
                                                Array.Copy(packet, 2, deviceSerialNumber, 6 * i, 6);
                                                // The scan continues only while at least one
                                                // continuation packet matched. A header with no
                                                // valid continuations ends the scan.
                                                bFound = true;
                                            }
                                        }
                                    }
                                }

                                // A later record with the same component and slot overwrites the
                                // earlier serial number.
                                returnVal[comp + " " + slot] = Encoding.UTF8.GetString(deviceSerialNumber).Trim('\0', ' ');

                                // Skips past the last continuation packet so the next iteration
                                // reads the packet after this record.
                                loc++;
                            }
                        }
                    }
                } while (bFound == true);
            }

            return returnVal;
        }
        /// <summary>
        /// Reads a string spread over consecutive packets, 6 payload bytes per packet, all with the
        /// given field ID. Any bad checksum or mismatched field ID returns an empty string instead
        /// of partial text.
        /// </summary>
        public string GetString(int startIndex, int strLength, byte fieldID)
        {
            if (_fileOpened == true)
            {
                // Determine how many packets we're using to hold the string
                byte numPackets = (byte)(strLength / 6);
                // Rounds up. For example, a length of 40 needs 7 packets, because 6 full packets
                // hold 36 bytes and 4 bytes remain.
                if ((strLength % 6) > 0) numPackets++;

                int pos = startIndex * PACKET_SIZE;
                if (pos + (numPackets * PACKET_SIZE) <= (_binaryReader.BaseStream.Length))
                {
                    byte[] dataStr = new byte[strLength];

                    // Move the reader position to the proper spot in the file.
                    _binaryReader.BaseStream.Position = pos;
                    for (int i = 0; i < numPackets; ++i)
                    {
                        byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);
                        if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                        {
                            // Extract the fieldID and if it's what we're looking for pull the name from the packet.
                            byte fieldID_IN = packet[1];
                            if (fieldID_IN == fieldID)
                            {
                                // To handle names that aren't a multiple of 6 we'll do a little math.
                                byte strSize = 6;
                                // The last packet copies only the remainder. For a length of 40
                                // and i equal to 6, 40 - 36 gives 4 bytes.
                                if (((i + 1) * 6) > strLength) strSize = (byte)(strLength - (i * 6));
                                Array.Copy(packet, 2, dataStr, i * 6, strSize);

                            }
                            else
                            {
                                return string.Empty;
                            }

                        }
                        else
                        {
                            return string.Empty;
                        }
                    }


                    // The payload is padded with nulls or spaces, which are trimmed here.
                    return Encoding.UTF8.GetString(dataStr).Trim('\0', ' ');
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            {
                return string.Empty;
            }

        }

        public DateTime GetLogStartTime()
        {
            if (_fileOpened == true)
            {
                int packetNum = 78;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_Start_Time)
                        {
                            // The time is stored as seconds since 2000-01-01 UTC, starting at byte
                            // 2.
                            uint utcSeconds = BitConverter.ToUInt32(packet, 2);
                            return GetLocalDateFromTotalSecondsUTC(utcSeconds);
                        }
                    }
                }
            }

            // Returns the current time when the packet can't be read, so callers cannot tell a
            // missing start time from a real one.
            return DateTime.Now;
        }

        public DateTime GetLogStopTime()
        {
            if (_fileOpened == true)
            {
                int packetNum = 79;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_End_Time)
                        {
                            uint utcSeconds = BitConverter.ToUInt32(packet, 2);
                            return GetLocalDateFromTotalSecondsUTC(utcSeconds);
                        }
                    }
                }
            }

            return DateTime.Now;
        }

        public uint GetPrimaryInterval()
        {
            if (_fileOpened == true)
            {
                int packetNum = 80;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_Event_Definition)
                        {
                            // Packet 80 holds the primary interval in bytes 2 to 5 and the count
                            // of discrete events in bytes 6 and 7.
                            return BitConverter.ToUInt32(packet, 2);
                        }
                    }
                }
            }

            return 0;
        }

        public ushort GetNumDiscreteLogEvents()
        {
            if (_fileOpened == true)
            {
                int packetNum = 80;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_Event_Definition)
                        {
                            return BitConverter.ToUInt16(packet, 6);
                        }
                    }
                }
            }

            return 0;
        }

        public uint GetSecondaryInterval()
        {
            if (_fileOpened == true)
            {
                int packetNum = 81;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_Check_Definition)
                        {
                            // Packet 81 holds the secondary interval in bytes 2 to 5, the check
                            // flag byte in byte 6 and the number of checks in byte 7.
                            return BitConverter.ToUInt32(packet, 2);
                        }
                    }
                }
            }

            return 0;
        }

        public byte GetCheckConfiguration()
        {
            if (_fileOpened == true)
            {
                int packetNum = 81;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_Check_Definition)
                        {
                            // The fieldID says this is a flagword
                            return packet[6];
                        }
                    }
                }
            }

            return 0;
        }

        public byte GetNumberOfChecks()
        {
            if (_fileOpened == true)
            {
                int packetNum = 81;

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_Check_Definition)
                        {
                            // The fieldID says this is a flagword
                            return packet[7];
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Each check is stored as two packets. Check1 holds the parameter ID and value1, and
        /// Check2 holds the check type and value2. Returns true only when both are valid. The ref
        /// values from Check1 may already have been overwritten even when it returns false.
        /// </summary>
        public bool GetCheckInfo(byte checkNum, ref ushort parameterID, ref float value1, ref float value2, ref ushort checkType)
        {
            bool returnVal = false;
            if (_fileOpened == true)
            {
                int packetNum;

                if (GetHepiVersion() == "")
                {
                    // Older logs place the checks from packet 82, and logs that carry a version
                    // packet place them from packet 90.
                    packetNum = 82 + (checkNum * 2);
                }
                else
                {
                    packetNum = 90 + (checkNum * 2);
                }

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;
                if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                {
                    _binaryReader.BaseStream.Position = pos;
                    byte[] packet = _binaryReader.ReadBytes(PACKET_SIZE);

                    // Verify packet is complete and does have a valid check byte
                    if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                    {
                        byte fieldID = packet[1];
                        if (fieldID == (byte)HLFFFieldIDEnum.Log_Information_Check1)
                        {
                            // The fieldID says this is a check 1
                            parameterID = BitConverter.ToUInt16(packet, 2);
                            value1 = BitConverter.ToSingle(packet, 4);
                            packetNum++;

                            // Move the reader position to the next spot in the file.
                            pos = packetNum * PACKET_SIZE;
                            if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                            {
                                _binaryReader.BaseStream.Position = pos;
                                packet = _binaryReader.ReadBytes(PACKET_SIZE);

                                // Verify packet is complete and does have a valid check byte
                                if ((packet != null) && (packet.Length == PACKET_SIZE) && (VerifyChecksum(packet)))
                                {
                                    fieldID = packet[1];
                                    if (fieldID == (byte)HLFFFieldIDEnum.Log_Information_Check2)
                                    {
                                        // The fieldID says this is a check 2
                                        checkType = BitConverter.ToUInt16(packet, 2);
                                        value2 = BitConverter.ToSingle(packet, 4);
                                        returnVal = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Returns a table keyed by parameter ID (a ushort) whose values are
        /// List&lt;TDataPoint&gt;. User notes and system events share key 0.
        /// </summary>
        public Hashtable GetAllData()
        {
            Hashtable DataTable = new Hashtable();
            _lastTimeStamp = DateTime.MaxValue;
            //NOTE, it may be possible to put this call into the following loop when encountering the
            //device header packet, but I can't validate the manner in which the device header packets
            //are written to the log in the scenarios in which they are written.  For this reason I've
            //gone the safe route and parse all the device header packets at the beginning by fetching
            //the strings which are used to distinguish between devices of the same type(family/model)
            Dictionary<string, string> serialNumberDictionary = null;
            // Serial numbers are collected before the main scan because that method moves the
            // stream position. It must not run while the loop below is reading.
            if (GetHepiVersion() != "")
            {
                // HLFF v1.3
                serialNumberDictionary = GetDeviceSerialNumbers();
            }

            if (_fileOpened == true)
            {
                // Log data starts at packet 80.
                int packetNum = 80;

                // For logs version 1.3 and higher, data starts at packet 90.
                if (GetHepiVersion() != "")
                {
                    // HLFF v1.3
                    packetNum = 90;
                }

                // Move the reader position to the proper spot in the file.
                int pos = packetNum * PACKET_SIZE;

                byte[] packet = null;
                DateTime currentTime;
                string noteData;
                bool finished = false;
                // Scans from one timestamp to the next. Packets before the first timestamp are
                // skipped one at a time. The scan ends at the end of the stream, or when a
                // timestamp group isn't followed by another timestamp.
                while (!finished)
                {
                    // Move the reader position to the proper spot in the file.
                    if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                    {
                        // Each tick represents one packet.
                        _binaryReader.BaseStream.Position = pos;
                        packet = _binaryReader.ReadBytes(PACKET_SIZE);
                        pos += PACKET_SIZE;

                        // The next packet should be a timestamp.
                        if (IsTimeStampPacket(packet))
                        {
                            // The component info is reset for each timestamp, so a data packet
                            // that comes before a device header in its group gets a null
                            // component.
                            ComponentInfo compInfo = null;
                            currentTime = GetTimeStampFromPacket(packet, 2);
                            bool bDataPacket = false;
                            // These reads rely on the stream position already matching pos, with
                            // no seek. Any branch that changes pos must also seek or stop.
                            while (!bDataPacket && ((pos + PACKET_SIZE) <= _binaryReader.BaseStream.Length))
                            {
                                // HLFF v1.3
                                packet = _binaryReader.ReadBytes(PACKET_SIZE);
                                pos += PACKET_SIZE;

                                if (IsDataPacket(packet))        // Data Packet
                                {
                                    AddDataPacketToTable(currentTime, compInfo, packet, ref DataTable);
                                    _lastTimeStamp = currentTime;
                                }
                                else if (IsDeviceHeader1Packet(packet))
                                {
                                    compInfo = new ComponentInfo();
                                    compInfo.DeviceStatus = packet[1];
                                    compInfo.DeviceFamily = packet[2];
                                    compInfo.DeviceModel = packet[3];


                                    if (serialNumberDictionary != null)
                                    {
                                        // This key uses family and model, while the keys from
                                        // GetDeviceSerialNumbers use the record's component and
                                        // slot bytes. A match needs those values to agree.
                                        string deviceKey = string.Format("{0} {1}", compInfo.DeviceFamily, compInfo.DeviceModel);

                                        if (serialNumberDictionary.ContainsKey(deviceKey))
                                        {
                                            compInfo.SerialNumber = serialNumberDictionary[deviceKey];
                                        }
                                        else
                                        {
                                            // Falls back to the 4-byte serial number in the device
                                            // header, read from bytes 4 to 7.
                                            compInfo.SerialNumber = GetSerialNumberStringFromPacket(packet);
                                        }
                                    }
                                    else
                                    {
                                        compInfo.SerialNumber = GetSerialNumberStringFromPacket(packet);
                                    }
                                }
                                else if (IsDeviceHeader2Packet(packet))
                                {
                                    if (compInfo != null)
                                    {
                                        // Header 2 is ignored unless a header 1 came earlier in
                                        // the same timestamp group.
                                        compInfo.DiagCode = packet[1];
                                        compInfo.CodeRev = BitConverter.ToUInt16(packet, 2);
                                        compInfo.ManufactureDate = GetTimeStampFromPacket(packet, 4);
                                    }
                                }
                                else if (IsUserPacket(packet))
                                {
                                    noteData = string.Empty;
                                    // need to roll back so in the begin in the loop we can pull the record that
                                    // was already in the buffer.
                                    pos -= PACKET_SIZE;
                                    _binaryReader.BaseStream.Position = pos;

                                    // Some user packets will contain more then one packet worth of data. So we need
                                    // to continue reading until we fina timestamp packet so we can get a the byte count.
                                    do
                                    {
                                        if (pos + PACKET_SIZE <= (_binaryReader.BaseStream.Length))
                                        {
                                            packet = _binaryReader.ReadBytes(PACKET_SIZE);
                                            pos += PACKET_SIZE;
                                        }
                                        if (IsUserPacket(packet))
                                        {
                                            noteData = noteData + GetNoteStringFromPacket(packet);
                                        }
                                    } while (IsUserPacket(packet) && ((pos + PACKET_SIZE) <= _binaryReader.BaseStream.Length));

                                    // The length of the string will be the number of packets * 6 - the last 6 packet may contain
                                    // some empty space we don't want to copy.
                                    noteData = noteData.Trim('\0', ' ');

                                    AddUserPacketsToTable(currentTime, noteData, ref DataTable);

                                    // There is an edge case where the data packet is immediately followed by a user note packet,
                                    // and then imnmediately a timestamp packet.  In this case when the reader pointer rolled back
                                    // to read the next packet, it was rolled back to the first packet in the user note packet, so when
                                    // the reading of the packet was attempted it would be a user note packet again, the loop would continue
                                    // on.  To prevent this we check the next packet read and if its a new time stamp packet we set the
                                    // stream position back so we can start reading it for the loop.
                                    if (IsTimeStampPacket(packet))
                                    {
                                        // Steps pos back only. The stream itself isn't moved, and
                                        // the outer loop seeks to pos again before its next read.
                                        pos -= PACKET_SIZE;
                                        bDataPacket = true;
                                    }
                                    else if (!IsUserPacket(packet))
                                    {
                                        // Steps back so this loop reads the packet after the note.
                                        pos -= PACKET_SIZE;
                                        _binaryReader.BaseStream.Position = pos;
                                    }
                                }
                                else if (IsSystemPacket(packet))
                                {
                                    AddSystemPacketsToTable(currentTime, packet, ref DataTable);
                                }
                                else if (IsTimeStampPacket(packet))
                                {
                                    // Hands the timestamp packet back to the outer loop, which
                                    // seeks to pos and reads it again.
                                    pos -= PACKET_SIZE;
                                    bDataPacket = true;
                                }
                            }

                            if (!bDataPacket)
                            {
                                // If the inner loop ran out of stream without finding a new
                                // timestamp, the whole scan is finished.
                                finished = true;
                            }
                        }
                    }
                    else
                    {
                        finished = true;
                    }
                }
            }

            return DataTable;
        }

        public DateTime GetLastDataTimeStamp()
        {
            return _lastTimeStamp;
        }
        #endregion

        #region Private Functions
        private void AddDataPacketToTable(DateTime timeStamp, ComponentInfo compInfo, byte[] packet, ref Hashtable dataTable)
        {
            ushort paramID = GetParamIDFromPacket(packet);
            TDataPoint dataPoint = new TDataPoint();
            dataPoint.TimeStamp = timeStamp;
            dataPoint.CompInfo = compInfo;
            dataPoint.PacketType = PacketTypeEnum.NormalData;
            // Bit 0 of the status byte set means the reading is unstable.
            dataPoint.Stable = GetStability(packet[1]);
            dataPoint.Status = packet[1];
            dataPoint.IsNote = false;
            dataPoint.IsTimeStamp = false;
            dataPoint.Value = GetParamValueFromPacket(packet);

            if (dataTable.ContainsKey(paramID))
            {
                ((List<TDataPoint>)dataTable[paramID]).Add(dataPoint);
            }
            else
            {
                List<TDataPoint> dataList = new List<TDataPoint>();
                dataList.Add(dataPoint);
                dataTable.Add(paramID, dataList);
            }
        }

        private void AddSystemPacketsToTable(DateTime timeStamp, byte[] packet, ref Hashtable dataTable)
        {
            ushort paramID = 0;
            TDataPoint dataPoint = new TDataPoint();
            dataPoint.TimeStamp = timeStamp;
            dataPoint.PacketType = PacketTypeEnum.System;
            dataPoint.Stable = true ;
            dataPoint.Status = 0;
            dataPoint.IsNote = true;
            dataPoint.IsTimeStamp = false;
            dataPoint.Value = float.NaN;

            // The system event code is in byte 1, and its arguments start at byte 2. Unknown codes
            // leave DisplayValue unset.
            switch (packet[1])
            {
                case 1: // System Reset
                    dataPoint.DisplayValue = string.Format(Client.ConfigFile.UIStrings.Log_System_Reset, packet[2]);
                    break;
                case 2: // Service Done
                    dataPoint.DisplayValue = string.Format(Client.ConfigFile.UIStrings.Log_Service_Done, packet[2]);
                    break;
                case 3: // Service caliberation done.
                    // The string takes a 16-bit value from bytes 2 and 3 followed by single bytes
                    // 4 to 7.
                    dataPoint.DisplayValue = string.Format(Client.ConfigFile.UIStrings.Log_Calibration_Done, BitConverter.ToInt16(packet, 2), packet[4], packet[5], packet[6], packet[7]);
                    break;
                case 4: // Power Cycle (for reset before log completion)
                    dataPoint.DisplayValue = string.Format(Client.ConfigFile.UIStrings.Log_Power_Fail, BitConverter.ToInt16(packet, 2));
                    break;
                case 5: // Log Paused
                    dataPoint.DisplayValue = string.Format(Client.ConfigFile.UIStrings.Log_Paused, packet[4]);
                    break;
                case 6: // Interval Change
                    dataPoint.DisplayValue = string.Format(Client.ConfigFile.UIStrings.Log_Interval_change, packet[2]);
                    break;
            }

            if (dataTable.ContainsKey(paramID))
            {
                ((List<TDataPoint>)dataTable[paramID]).Add(dataPoint);
            }
            else
            {
                List<TDataPoint> dataList = new List<TDataPoint>();
                dataList.Add(dataPoint);
                dataTable.Add(paramID, dataList);
            }
        }

        private void AddUserPacketsToTable(DateTime timeStamp, string note, ref Hashtable dataTable)
        {
            ushort paramID = 0;
            TDataPoint dataPoint = new TDataPoint();
            dataPoint.TimeStamp = timeStamp;
            dataPoint.PacketType = PacketTypeEnum.User;
            dataPoint.Stable = true;
            dataPoint.Status = 0;
            dataPoint.IsNote = true;
            dataPoint.IsTimeStamp = false;
            dataPoint.Value = float.NaN;
            dataPoint.DisplayValue = note;

            if (dataTable.ContainsKey(paramID))
            {
                ((List<TDataPoint>)dataTable[paramID]).Add(dataPoint);
            }
            else
            {
                List<TDataPoint> dataList = new List<TDataPoint>();
                dataList.Add(dataPoint);
                dataTable.Add(paramID, dataList);
            }
        }

        private ushort GetParamIDFromPacket(byte[] packet)
        {
            return BitConverter.ToUInt16(packet, 2);
        }

        private ushort GetVersionIDFromPacket(byte[] packet)
        {
            return BitConverter.ToUInt16(packet, 2);
        }

        private float GetParamValueFromPacket(byte[] packet)
        {
            return BitConverter.ToSingle(packet, 4);
        }

        private string GetNoteStringFromPacket(byte[] packet)
        {
            byte[] noteStr = new byte[6];

            Array.Copy(packet, 2, noteStr, 0, 6);
            return System.Text.Encoding.UTF8.GetString(noteStr);
        }

        private string GetSerialNumberStringFromPacket(byte[] packet)
        {
            char[] charsToTrim = new char[1];
            charsToTrim[0] = '\0';

            byte[] serialNum = new byte[4];

            Array.Copy(packet, 4, serialNum, 0, 4);
            string trimString = System.Text.Encoding.UTF8.GetString(serialNum);

            return trimString.Trim(charsToTrim);
        }

        private DateTime GetTimeStampFromPacket(byte[] packet, int startIndex)
        {
            uint utcSeconds = BitConverter.ToUInt32(packet, startIndex);
            return GetLocalDateFromTotalSecondsUTC(utcSeconds);
        }

        private bool GetStability(byte status)
        {
            if ((status & 1) == 1)
                return false;
            else
                return true;
        }

        private bool IsTimeStampPacket(byte[] packet)
        {
            if (GetLeftNibble(packet[0]) == (byte)RecordTypeEnum.TimeStamp)
                return true;
            else
                return false;
        }

        private bool IsDeviceHeader1Packet(byte[] packet)
        {
            if (GetLeftNibble(packet[0]) == (byte)RecordTypeEnum.DeviceHeader1)
                return true;
            else
                return false;
        }

        private bool IsDeviceHeader2Packet(byte[] packet)
        {
            if (GetLeftNibble(packet[0]) == (byte)RecordTypeEnum.DeviceHeader2)
                return true;
            else
                return false;
        }

        private bool IsDataPacket(byte[] packet)
        {
            if (GetLeftNibble(packet[0]) == (byte)RecordTypeEnum.Data)
                return true;
            else
                return false;
        }

        private bool IsUserPacket(byte[] packet)
        {
            if (GetLeftNibble(packet[0]) == (byte)RecordTypeEnum.User)
                return true;
            else
                return false;
        }

        private bool IsSystemPacket(byte[] packet)
        {
            if (GetLeftNibble(packet[0]) == (byte)RecordTypeEnum.System)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Valid when the low check nibble plus the nibble sum of the packet add up to 0 mod 16.
        /// For example, a sum of 0x23 has low nibble 3, so the check nibble must be 13.
        /// </summary>
        private bool VerifyChecksum(byte[] data)
        {
            if (data.Length == PACKET_SIZE)
            {
                byte upper = GetRightNibble(data[0]);
                byte lower = GetRightNibble(GetCheckSum(data));
                // Only the low nibble matters, so the byte overflow in the sums has no effect.
                byte total = GetRightNibble((byte)(upper + lower));
                if (total == 0)
                    return true;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }


        private byte GetLeftNibble(byte x)
        {
            return (byte)((x & 0xf0) >> 4);
        }

        private byte GetRightNibble(byte x)
        {
            return (byte)((x & 0x0f));
        }

        private byte GetCheckSum(byte[] packet)
        {
            if (packet.Length == PACKET_SIZE)
            {
                // We combine the left nibble of the first byte in the packet.
                // and subsequent are total left and right nibbles.
                byte checkSum = GetLeftNibble(packet[0]);
                // Byte overflow here is harmless because only the low nibble is compared.
                for (byte i = 1; i < PACKET_SIZE; ++i)
                    checkSum += SumByte(packet[i]);
                return checkSum;
            }
            else
            {
                return 0;
            }

        }

        private byte SumByte(byte p)
        {
            byte left = GetLeftNibble(p);
            byte right = GetRightNibble(p);
            return (byte)(left + right);
        }

        /// <summary>
        /// Instrument times are seconds since 2000-01-01 UTC, converted to local time. For example,
        /// 86400 gives 2000-01-02 00:00 UTC in local time.
        /// </summary>
        private static DateTime GetLocalDateFromTotalSecondsUTC(UInt32 utcSecs)
        {
            if (utcSecs == 0)
            {
                // Zero is returned as midnight on 2000-01-01 local time, without any UTC
                // conversion.
                return new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local);
                // Some code in the instrument uses a 0 timestamp
                // to "take charge" and incorporate the given message data
                // into the log.  If this happens, the data that come through
                // as part of the message will have the wrong date.  (There's
                // nothing we can do about it, the message definition doesn't
                // have a location for the report date/time.)  The smallest
                // reasonable thing we can do is translate 0 to the epoch at
                // 2000/1/1.
            }

            DateTime utcDate = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            utcDate = utcDate.AddSeconds(utcSecs);
            return utcDate.ToLocalTime();
        }

        private float GetGMTOffsetFromTZID(byte tzid)
        {
            // Byte layout: bit 7 is the sign, bits 5 to 2 are whole hours (0 to 15), and bits 1
            // and 0 are quarter hours. For example, 0x96 is the sign bit, 5 hours and 2 quarters,
            // giving -5.5. Bit 6 is ignored.
            byte sign = ((byte)((tzid & 0x80) >> 7));
            short signMultiplier = 1;

            if (sign == 1)
                signMultiplier = -1;

            byte hours = (byte)((tzid & 0x3C) >> 2);
            byte minutes_15s = (byte)(tzid & 0x03);
            float GMTOffset = signMultiplier * (hours + (minutes_15s * 0.25f));
            return GMTOffset;
        }
        #endregion
    }
}
