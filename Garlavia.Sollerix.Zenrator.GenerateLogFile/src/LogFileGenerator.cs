using Garlavia.Sollerix.HEPI;
using System;
using System.IO;
using System.Text;


namespace Garlavia.Sollerix.Zenrator.GenerateLogFile
{
    public class LogFileGenerator
    {
        #region members
        /// <summary>
        /// Besides capping packets per group, this constant is the 0xFF mask GetInverse uses for
        /// the checksum, so changing it changes every packet checksum.
        /// </summary>
        private const int MAX_PACKETS_PER_GROUP = 255;      // max records in each size 8 group - refer to drawing VF-1039421.01
        private StreamWriter _streamWriter = null;
        private BinaryWriter _binaryWriter = null;
        private uint _bytePosition = 0;                      // byte count of binary file
        private int _groupPackets = 0;                       // count of 8 byte records
        private uint _currentLogEntryOffset = 0;             // points to the start of the current log entry in the binary data for appending the Total number of packets when complete
        private byte _logEntryPacketCount = 0;               // number of packets in the current log entry
        private byte[] _timeStampPacket = null;              // Timestamp packet - used to write out the packet count and the packet sum for CRC
        private string _filePath;
        private byte[] _currentLogEntryPackets = null;
        #endregion

        #region Public
        public LogFileGenerator()
        { 
        }

        /// <summary>
        /// Creates and opens a new log file for appending, This log should be closed when complete and flushed!
        /// </summary>
        /// <param name="path">file path and file name where log should be written.</param>
        /// <param name="append">Flag to indicate if we should start a new log or append</param>
        /// <returns>True if new log could be created and file is opened and false if not</returns>
        public Boolean CreateNewLog(string path, Boolean append=false)
        {
            bool success = false;

            try
            {
                _filePath = path;
                _streamWriter = new StreamWriter(_filePath, append);
                // The BinaryWriter writes straight to the StreamWriter's underlying stream, and
                // nothing is written through the StreamWriter itself. All offsets in this class
                // are stream positions, starting at the stream's position when it is opened.
                _binaryWriter = new BinaryWriter(_streamWriter.BaseStream);
                _bytePosition = (uint)_binaryWriter.BaseStream.Position;
                success = true;
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// This writes the tag header packet to the log file - see calibration file for example
        /// </summary>
        /// <param name="logType">Must be 3: Datalogger (as of this writing) </param>
        /// <param name="timeZoneID">On service tool should only be &lt; 32, as is will return 5 bits to identify the timezones.
        /// At the device, write a 0xFF to indicate local. Preceding the TagHeader subsequent DateTime will all be in UTC.</param>
        /// <param name="warmUp">warmUp in seconds for this device to read and pass. Service tool should write 0</param>
        /// <returns>True if wrote to text file, and false if it did not.</returns>
        public Boolean WriteLogTagHeader(byte logType, byte timeZoneID, uint warmUp)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];
                    packet[0] = 0x10;                                                                       // sub-packet id: 0x10 in all of these
                    packet[1] = 1;                                                                          // begin tag header
                    packet[2] = logType;                                                                    // Tag type (Datalogger)
                    // This value is stored as given, with no range check.
                    packet[3] = timeZoneID;                                                                 // Service tool should only be < 32, as is will return 5 bits to identify the timezones.
                    // At the device, write a 0xFF to indicate local.Preceding the TagHeader subsequent DateTime will all be in UTC.
                    Array.Copy(BitConverter.GetBytes(warmUp), 0, packet, 4, 4);                              // total 8 bytes
                    // The high nibble holds the packet type (0x10 for header fields) and the low
                    // nibble holds the checksum. The checksum is computed while the low nibble is
                    // still zero.
                    packet[0] = (byte)((0x10) + GetRightNibble(GetCheckSum(packet)));

                    _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                    _bytePosition += 8;
                    _groupPackets++;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public Boolean WriteUserID(string userID)
        {
            return this.WriteString(0x02, 40, userID);
        }

        public Boolean WriteOfficeName(string officeName)
        {
            return this.WriteString(0x03, 80, officeName);
        }

        public Boolean WriteOfficeDetail(string officeDetail)
        {
            return this.WriteString(0x04, 80, officeDetail);
        }

        public Boolean WriteLocationName(string locName)
        {
            return this.WriteString(0x05, 80, locName);
        }

        public Boolean WriteLocationDetail(string locDetail)
        {
            return this.WriteString(0x06, 80, locDetail);
        }

        public Boolean WriteLogFileName(string logName)
        {
            return this.WriteString(0x07, 80, logName);
        }

        public Boolean WriteLogStartTime(DateTime startDate, ushort officeID)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];
                    packet[0] = 0x10;
                    packet[1] = 0x08;

                    // The packet holds 4 bytes of UTC seconds followed by the 2-byte office ID,
                    // both in host byte order.
                    uint newUTCSeconds = GetTotalSecondsUTCFromLocalDate(startDate);
                    Array.Copy(BitConverter.GetBytes(newUTCSeconds), 0, packet, 2, 4);             // total 8 bytes
                    Array.Copy(BitConverter.GetBytes(officeID), 0, packet, 6, 2);
                    packet[0] = (byte)((0x10) + GetRightNibble(GetCheckSum(packet)));   // calculation is applied from highest to lowest byte

                    _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                    _bytePosition += 8;
                    _groupPackets++;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public Boolean WriteLogStopTime(DateTime stopDate, ushort locationID)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];
                    packet[0] = 0x10;
                    packet[1] = 0x09;

                    uint newUTCSeconds = GetTotalSecondsUTCFromLocalDate(stopDate);
                    Array.Copy(BitConverter.GetBytes(newUTCSeconds), 0, packet, 2, 4);             // total 8 bytes
                    Array.Copy(BitConverter.GetBytes(locationID), 0, packet, 6, 2);
                    packet[0] = (byte)((0x10) + GetRightNibble(GetCheckSum(packet)));   // calculation is applied from highest to lowest byte

                    _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                    _bytePosition += 8;
                    _groupPackets++;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public Boolean WritePrimaryInterval(uint primaryInterval, ushort numDiscreteLogEvents)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];

                    packet[0] = 0x10;
                    packet[1] = 0x0A;

                    Array.Copy(BitConverter.GetBytes(primaryInterval), 0, packet, 2, 4);             // total 8 bytes
                    Array.Copy(BitConverter.GetBytes(numDiscreteLogEvents), 0, packet, 6, 2);
                    packet[0] = (byte)((0x10) + GetRightNibble(GetCheckSum(packet)));   // calculation is applied from highest to lowest byte

                    _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                    _bytePosition += 8;
                    _groupPackets++;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public Boolean WriteSecondaryInterval(uint secondaryInterval, byte checkConfiguration, byte numOfChecks)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];

                    packet[0] = 0x10;
                    packet[1] = 0x0B;

                    Array.Copy(BitConverter.GetBytes(secondaryInterval), 0, packet, 2, 4);             // total 8 bytes
                    packet[6] = checkConfiguration;
                    packet[7] = numOfChecks;

                    packet[0] = (byte)((0x10) + GetRightNibble(GetCheckSum(packet)));   // calculation is applied from highest to lowest byte

                    _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                    _bytePosition += 8;
                    _groupPackets++;
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public Boolean BeginLogEntry(DateTime timeStamp)
        {
            if (_binaryWriter != null)
            {
                // The offset is captured before the timestamp is written, so EndLogEntry can seek
                // back and overwrite this exact packet.
                _currentLogEntryOffset = _bytePosition;                                                         // save this to place CRC to when complete
                this._logEntryPacketCount = 0;

                try
                {
                    byte[] packet = new byte[8];
                    packet[0] = 0x20;
                    // A count of zero and a CRC of zero are written for now. EndLogEntry fills in
                    // the real values and recomputes the checksum nibble.
                    packet[1] = this._logEntryPacketCount;                                                      // placeholder -- replaced when we continue the log entry

                    uint newUTCSeconds = GetTotalSecondsUTCFromLocalDate(timeStamp);
                    Array.Copy(BitConverter.GetBytes(newUTCSeconds), 0, packet, 2, 4);                          // copy unsigned total seconds into UTC
                    Array.Copy(BitConverter.GetBytes((ushort)0), 0, packet, 6, 2);                              // placeholder -- replaced when we continue the log entry
                    packet[0] = (byte)((0x20) + GetRightNibble(GetCheckSum(packet)));                           // set top half byte to 0x20 and add checksum

                    // Keeps a reference to the same array that was written, so EndLogEntry can
                    // patch it in place and write it again.
                    _timeStampPacket = packet;
                    _binaryWriter.Write(packet, 0, 8);                                                          // write the packet to the Binary file
                    _bytePosition += 8;
                    _groupPackets++;

                    // buffer for 255 packets of 8 bytes
                    _currentLogEntryPackets = new byte[2040];


                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// This must follow a BeginLogEntry and the entry's packets. Without a BeginLogEntry,
        /// _timeStampPacket is null and the resulting exception is swallowed, so nothing is
        /// rewritten. Failures are never reported to the caller.
        /// </summary>
        public void EndLogEntry()
        {
            if (_binaryWriter != null)
            {
                try
                {
                    uint oldBytePosition = _currentLogEntryOffset;
                    // The stream is rewound to the timestamp packet. Line 295 restores the end
                    // position so that later writes append rather than overwrite.
                    _binaryWriter.BaseStream.Position = (long)oldBytePosition;                  // move back and rewrite the timestamp packet        

                    // The count is a byte. Each entry buffer holds at most 255 packets, and the
                    // 256th makes AddPacketToLogEntryPacketList throw, so that write returns
                    // false.
                    _timeStampPacket[1] = this._logEntryPacketCount;

                    // Compute CRC for all packets in this log entry
                    Crc16Ccitt crc16 = new Crc16Ccitt(Crc16Ccitt.InitialCrcValue.Zeros);
                    // The CRC covers the whole 2040-byte buffer, including the zero bytes after
                    // the last packet that was written, not just the packets in use.
                    ushort crcValue = crc16.ComputeChecksum(_currentLogEntryPackets);

                    Array.Copy(BitConverter.GetBytes(crcValue), 0, _timeStampPacket, 6, 2);

                    // Update the paqcket with count and CRC
                    _timeStampPacket[0] = (byte)((0x20) + GetRightNibble(GetCheckSum(_timeStampPacket)));   // set top half byte to 0x20 and add checksum

                    _binaryWriter.Write(_timeStampPacket, 0, 8);                                 // write the packet to the Binary file
                    _binaryWriter.BaseStream.Position = (long)_bytePosition;                    // put it back where it was!
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Copy the last four digits of the serial number to the packet.  They will be right justified.
        /// </summary>
        /// <param name="devSerialNumber">The device serial number.</param>
        /// <param name="packet">The packet to write into.</param>
        private void CopyFourDigitsToPacket(string devSerialNumber, byte[] packet)
        {
            // NOTE: This should be 4 ASCII digits, not a binary value...
            byte[] serialNumber = Encoding.ASCII.GetBytes(devSerialNumber);

            int numOfDigToCopy = serialNumber.Length;
            int sourceStart = 0;

            // if > 4 just grab the right four digits
            if (numOfDigToCopy > 4)
            {
                sourceStart = (numOfDigToCopy - 4);
                numOfDigToCopy = 4;
            }

            Array.Copy(serialNumber, sourceStart, packet, 4, numOfDigToCopy);
        }

        /// <summary>
        /// Entry packets (0x30 through 0x60) are written to the file and also buffered for the
        /// entry CRC. They count toward the packet total that EndLogEntry records, whereas header
        /// packets do not.
        /// </summary>
        public Boolean WriteDeviceHeaderPacket1(byte devStatus, byte devFamily, byte devModel, string devSerialNumber)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];
                    packet[0] = 0x30;                                                           // set top half byte to 0x30 and add checksum
                    packet[1] = devStatus;
                    packet[2] = devFamily;
                    packet[3] = devModel;

                    CopyFourDigitsToPacket(devSerialNumber, packet);
                    packet[0] = (byte)((packet[0]) + GetRightNibble(GetCheckSum(packet)));     // calculation is applied from highest to lowest byte

                    _binaryWriter.Write(packet, 0, 8);                                          // write the packet to the Binary file
                    _bytePosition += 8;
                    AddPacketToLogEntryPacketList(packet);

                    _groupPackets++;
                    _logEntryPacketCount++;

                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public Boolean WriteDeviceHeaderPacket2(byte devDiagCode, ushort uiRevision, DateTime devDOM)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];
                    packet[0] = 0x40;                                                                       // set top half byte to 0x40 and add checksum
                    packet[1] = devDiagCode;

                    Array.Copy(BitConverter.GetBytes(uiRevision), 0, packet, 2, 2);
                    // The date goes through the same epoch conversion as the timestamps, so the
                    // exact 2000-01-01 value is stored as 0.
                    Array.Copy(BitConverter.GetBytes(GetTotalSecondsUTCFromLocalDate(devDOM)), 0, packet, 4, 4);        // total 8 bytes

                    packet[0] = (byte)((packet[0]) + GetRightNibble(GetCheckSum(packet)));               // calculation is applied from highest to lowest byte

                    _binaryWriter.Write(packet, 0, 8);                                                  // write the packet to the Binary file
                    _bytePosition += 8;
                    AddPacketToLogEntryPacketList(packet);

                    _groupPackets++;
                    _logEntryPacketCount++;

                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        public Boolean WriteDataPacket(byte paramStatus, ushort paramID, float paramValue)
        {
            if (_binaryWriter != null)
            {
                try
                {
                    byte[] packet = new byte[8];
                    packet[0] = 0x50;                                                                       // set top half byte to 0x50 and add checksum
                    packet[1] = paramStatus;

                    Array.Copy(BitConverter.GetBytes(paramID), 0, packet, 2, 2);
                    Array.Copy(BitConverter.GetBytes(paramValue), 0, packet, 4, 4);             // total 8 bytes

                    packet[0] = (byte)((packet[0]) + GetRightNibble(GetCheckSum(packet)));   // calculation is applied from highest to lowest byte

                    _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                    _bytePosition += 8;
                    AddPacketToLogEntryPacketList(packet);

                    _groupPackets++;
                    _logEntryPacketCount++;

                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// The text is split into 6-byte UTF-8 chunks, each in a 0x60 packet that belongs to the
        /// current log entry. For example, 7 bytes produce 2 packets, the second carrying 1 byte
        /// followed by zeros. An empty or null string writes no packets.
        /// </summary>
        public Boolean WriteUserPacket(byte languageID, string str)
        {
            if (_binaryWriter != null)
            {

                try
                {
                    int strLen;
                    byte[] strArray;

                    // If the incoming string is null, convert it to an empty string.
                    if (str == null)
                    {
                        str = string.Empty;
                    }

                    strArray = Encoding.UTF8.GetBytes(str);
                    strLen = strArray.Length;


                    // The packet count is a byte, so it wraps for texts of 1536 bytes or more.
                    byte numberOfUserDefPackets = (byte)(strLen / 6);      // Always need an extra packet for remainder <=6 bytes or not
                    if ((strLen % 6) > 0)
                    {
                        numberOfUserDefPackets++;
                    }

                    for (byte i = 0; i < numberOfUserDefPackets; i++)
                    {
                        byte[] packet = new byte[8];

                        packet[0] = 0x60;                                                                       // set top half byte to 0x60 and add checksum
                        packet[1] = languageID;

                        byte bytesToMove = 6;
                        if ((bytesToMove + (i * 6)) > strArray.Length)
                        {
                            bytesToMove = (byte)(strArray.Length - (i * 6));
                        }

                        Array.Copy(strArray, (i * 6), packet, 2, bytesToMove);             // total 8 bytes

                        packet[0] = (byte)((packet[0]) + GetRightNibble(GetCheckSum(packet)));   // calculation is applied from highest to lowest byte

                        _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                        _bytePosition += 8;
                        AddPacketToLogEntryPacketList(packet);

                        _groupPackets++;
                        _logEntryPacketCount++;
                    }

                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Closing the StreamWriter also closes the shared stream, after which the BinaryWriter is
        /// closed too.
        /// </summary>
        public void LogFileCompleted()
        {
            if (_streamWriter != null)
            {
                _streamWriter.Close();
            }
            if (_binaryWriter != null)
            {
                _binaryWriter.Close();
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Returns whole seconds since 2000-01-01 00:00 UTC, truncating any fraction. The value is
        /// written as 4 bytes in host byte order, which is little-endian on x86/x64.
        /// </summary>
        private static uint GetTotalSecondsUTCFromLocalDate(DateTime localDate)
        {
            uint totalSeconds;

            // HEPI can't have the timestamp set to all zeros.  If the timestamp is of the default date, set it to all zeros, else do the calculation.
            DateTime todAtStartOfTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local);

            // DateTime.Equals compares ticks only and ignores Kind. Any value at exactly
            // 2000-01-01 00:00 therefore maps to 0 without a time zone conversion.
            if (localDate.Equals(todAtStartOfTime))
            {
                totalSeconds = 0;
            }
            else
            { 
                // Set the time to UTC and use UTC time as the input time to the conversion.
                DateTime newSecTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                // ToUniversalTime treats an Unspecified Kind as local, while a Utc Kind passes
                // through unchanged.
                totalSeconds = (uint)(localDate.ToUniversalTime() - newSecTime).TotalSeconds;

            }

            return totalSeconds;
        }

        /// <summary>
        /// Writes a fixed-size, zero-padded field split into 6-byte chunks, each in its own 0x10
        /// packet with the given field ID. The packet count depends only on strLen, never on the
        /// text. A length of 40 gives 7 packets (6 full plus 4 bytes) and 80 gives 14 packets (13
        /// full plus 2 bytes).
        /// </summary>
        private Boolean WriteString(byte fieldID, byte strLen, string str)
        {
            if (_binaryWriter != null)
            {
                // If the incoming string is null, convert it to an empty string.
                if (str == null)
                {
                    str = string.Empty;
                }

                // Write it to the file.
                try
                {
                    byte[] strArray = new byte[strLen];                                                     // array should already be full of 0's

                    // If the incoming string is null, convert it to an empty string.
                    if (str == null)
                    {
                        str = string.Empty;
                    }

                    byte[] strLocNameBytes = Encoding.UTF8.GetBytes(str);
                    int bytesToCopy = strLocNameBytes.Length;

                    // The field is cut to strLen - 1 bytes, so the last byte always stays zero as
                    // a terminator. The cut can fall inside a multi-byte UTF-8 character.
                    if (bytesToCopy > (strLen - 1))
                    {
                        bytesToCopy = strLen - 1;
                    }

                    Array.Copy(strLocNameBytes, strArray, bytesToCopy);

                    byte numberOfFields = (byte)(strLen / 6);
                    if ((strLen % 6) > 0)
                    {
                        numberOfFields++;
                    }

                    for (byte i = 0; i < numberOfFields; i++)
                    {
                        byte[] packet = new byte[8];
                        packet[0] = 0x10;
                        packet[1] = fieldID;

                        byte bytesToMove = 6;
                        if ((bytesToMove + (i * 6)) > strArray.Length)
                        {
                            // This only happens on the final chunk. The packet bytes it leaves
                            // unfilled stay zero.
                            bytesToMove = (byte)(strArray.Length - (i * 6));
                        }

                        Array.Copy(strArray, (i * 6), packet, 2, bytesToMove);             // total 8 bytes

                        packet[0] = (byte)((0x10) + GetRightNibble(GetCheckSum(packet)));   // calculation is applied from highest to lowest byte

                        _binaryWriter.Write(packet, 0, 8);                                                       // write the packet to the Binary file
                        _bytePosition += 8;
                        _groupPackets++;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stores the packet at slot _logEntryPacketCount, so callers must call this before
        /// incrementing the count.
        /// </summary>
        private void AddPacketToLogEntryPacketList(byte[] packet)
        {
            Array.Copy(packet, 0, _currentLogEntryPackets, _logEntryPacketCount * 8, 8);
        }

        private byte GetLeftNibble(byte x)
        {
            return (byte)((x & 0xF0) >> 4);
        }

        private byte GetRightNibble(byte x)
        {
            return ((byte)((x & 0x0F)));
        }

        private byte GetInverse(byte x)
        {
            byte maxInt = (byte)(MAX_PACKETS_PER_GROUP);
            return (byte)(x ^ maxInt);
        }

        private byte GetByteFromNibbles(byte left, byte right)
        {
            return (byte)((left << 4) | right);
        }

        /// <summary>
        /// The nibble checksum is the high nibble of byte 0 plus both nibbles of bytes 1..7, summed
        /// with byte wraparound and then negated (XOR 0xFF, plus 1). Callers keep only its low
        /// nibble, so all the packet's nibbles, including that stored nibble, add up to a multiple
        /// of 16. For example, a sum of 0x23 gives 0xDD, the stored nibble is 0xD, and 0x23 + 0xD =
        /// 0x30.
        /// </summary>
        private byte GetCheckSum(byte[] packet)
        {
            if (packet.Length == 8)
            {
                // Only the type nibble of byte 0 is summed, so a checksum nibble already in the
                // low half does not affect a recomputation. EndLogEntry depends on this when it
                // rechecksums the timestamp packet.
                byte sum = GetLeftNibble(packet[0]);

                for (byte i = 1; i < 8; i++)
                {
                    sum += SumByte(packet[i]);
                }

                // XOR with 0xFF followed by +1 is the two's complement, i.e. 256 - sum mod 256.
                byte checkSum = (byte)(GetInverse(sum) + 1);

                return checkSum;
            }

            return 0x00;
        }
        #endregion

        private byte SumByte(byte p)
        {
            byte leftNibble = GetLeftNibble(p);
            byte rightNibble = GetRightNibble(p);

            return (byte)(leftNibble + rightNibble);
        }
    }
}
