using System;
using System.Linq;
using System.Text;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
	/// <summary>
	/// Base for every command packet. A subclass sets _command and ResponseSizeInBytes in its
	/// constructor, fills Data in CompileData, and reads its reply fields in DecodeResponse.
	/// </summary>
	public class HEPICommand
	{
        public const int CMD_TIMEOUT_RESP_STATUS = 18;  // This is reponse status = 18 from Hepi_CIDs.h. 

		/// <summary>
		/// Starts empty, so CommandStream calls CompileData only on the first build. Once Data is
		/// filled, later edits to the send fields are not re-encoded unless Data is reset to an
		/// empty array.
		/// </summary>
		public byte[] Data = new byte[0];
		public readonly HEPI_SlaveEnum SlaveAddress;
		protected byte _command;
		public byte[] Response;

        public HEPICommand(HEPI_SlaveEnum address)
        {
            this.SlaveAddress = address;
            // Default expected reply length for status-only replies. Subclasses with a payload
            // override it in their own constructors.
            this.ResponseSizeInBytes = 6;
        }

        public byte Command 
        {
            get { return this._command; }
        }

        /// <summary>
        /// Virtual so a subclass can compute the length from its own fields instead of storing it.
        /// </summary>
        public virtual int ResponseSizeInBytes { get; set; }

        public virtual bool ResponseSizeVaries { get; set; }

        #region communication errors and response status.


        /// <summary>
        /// Communication Error is set when a solicited response packet is not heard within the timeout period.
        /// </summary>
        public bool CommError { get; set; }

        public bool ParseError { get; set; }

        /// <summary>
        /// This is that the device could not process the command.
        /// </summary>
        public bool ResponseStatusError { get; set; }

        /// <summary>
        /// Communication Error description.
        /// </summary>
        public string CommErrorDescription { get; set; }

        /// <summary>
        /// Parse Error description
        /// </summary>
        public string ParseErrorDescription { get; set; }

        /// <summary>
        /// instead of returning a bool, return a int of what coulf of gone wrong.
        /// </summary>
        public byte ResponseStatus { get; set; }

        #endregion


        #region command stream
        byte[] GetCRCBytes(byte[] data)
        {
            // The last two bytes of the buffer are the CRC slots. Only the bytes before them are
            // checksummed, so the slots may still hold zeros when this runs.
            int DataLenExcludingCRC = data.Length - 2;
            byte[] crcData = new byte[DataLenExcludingCRC];
            Array.Copy(data, crcData, DataLenExcludingCRC);

            // Both packets built here and packets checked here use the CRC-16 CCITT variant seeded
            // with zeros. Changing the seed on one side only makes every check fail.
            Crc16Ccitt crc16 = new Crc16Ccitt(Crc16Ccitt.InitialCrcValue.Zeros);
            return crc16.ComputeChecksumBytes(crcData);
        }

        /// <summary>
        /// Checksums the first count bytes of data. Callers pass the length minus the two trailing
        /// CRC bytes.
        /// </summary>
        ushort GetCRC(byte[] data, UInt32 count)
        {
            byte[] crcData = new byte[count];
            Array.Copy(data, crcData, count);

            Crc16Ccitt crc16 = new Crc16Ccitt(Crc16Ccitt.InitialCrcValue.Zeros);
            return crc16.ComputeChecksum(crcData);            
        }


        /// <summary>
        /// Only to be overriden if you want to define the data before you generate the CommandStream.
        /// </summary>
        public virtual void CompileData() { }
        
        /// <summary>
        /// Converts the properties of the command to a command packet of bytes.
        /// </summary>
        public byte[] CommandStream()
        {
            // An empty Data is the only trigger for CompileData. Commands that send no data can
            // leave CompileData empty and still get a header-only packet.
            if (Data.Length == 0)
            {
                this.CompileData();
            }

            // Packet size is the fixed no-data size plus the payload length. For example, a 2-byte
            // payload adds exactly 2 bytes to a header-only packet.
            byte[] buffer = new byte[HEPIMaster.HEPI_NoData_Sz + Data.Length];
            buffer[0] = ((byte)this.SlaveAddress);
             buffer[1] = this.Command;

            // For 'no data' commands the datalen is 0 (bytes). Store data length in bytes 2 and 3 of the packet.
            // (Note: 'long' length)
            if (Data.Length > 0)
            {
                // The length goes into bytes 2 and 3 in host byte order, which is little-endian on
                // the usual .NET platforms. Lengths above 65535 wrap, because of the cast to
                // ushort.
                byte[] arrayData = BitConverter.GetBytes((ushort)Data.Length);
                buffer[2] = (arrayData[0]);
                buffer[3] = (arrayData[1]);
                // Copy the data into the packet after the header.
                // (Note: dont copy it if it's data-free or you will be overwriting the CRC)
                Array.Copy(Data, 0, buffer, HEPIMaster.HEPI_StartData, Data.Length);
            }

            // Write out the CRC bytes
            byte[] crc = GetCRCBytes(buffer);
            // The CRC must be computed after the address, command, length and payload are all in
            // place, since it covers every byte before the last two.
            buffer[buffer.Length - 1] = crc[0];
            buffer[buffer.Length - 2] = crc[1];

            return buffer;
        }
        #endregion

        #region response stream
        /// <summary>
        /// returns true if the response sent back was OK
        /// </summary>
        public virtual bool DecodeResponse(byte[] data)
        {
            // Byte 1 of a reply carries the status. Zero means the device accepted the command;
            // any other value is kept in ResponseStatus for the caller.
            ResponseStatus = data[1];
            return (ResponseStatus == 0);
        }

        /// <summary>
        /// Swaps each pair of adjacent bytes. In an odd-length buffer the last byte is never copied
        /// and stays zero.
        /// </summary>
        byte[] getSwappedBytesBuffer(byte[] dataBuffer)
        {
            byte[] oswappedBytesBuffer = new byte[dataBuffer.Length];
            for (UInt32 ii = 0; ii < dataBuffer.Length; ii++)
            {
                if ((ii % 2) != 0)
                {
                    oswappedBytesBuffer[ii] = dataBuffer[ii - 1];
                    oswappedBytesBuffer[ii - 1] = dataBuffer[ii];
                }

            }

            return (oswappedBytesBuffer);
        }

        /// <summary>
        /// Checks the validity of the crc given a buffer of bytes
        /// </summary>
        public bool CRCBitsMatch(byte[] buffer)
        {
            // The last two bytes are treated as the stored CRC. A buffer shorter than two bytes
            // throws here.
            byte CRCBitLen = 2;
            ushort calcCRCBits = GetCRC(buffer, (UInt32)(buffer.Length - CRCBitLen));
            // The stored CRC is read as a little-endian ushort from the final two bytes of the
            // reply.
            ushort storedCRCBits = BitConverter.ToUInt16(buffer, buffer.Length - CRCBitLen);

            if (calcCRCBits == storedCRCBits)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion


        #region utility

        /// <summary>
        /// Copies the raw memory layout of a value type. For a UInt16 this gives 2 bytes, and for a
        /// UInt32 or a float it gives 4 bytes, in host byte order.
        /// </summary>
        public byte[] StructToByteArray(object obj)
        {
            int length = System.Runtime.InteropServices.Marshal.SizeOf(obj);
            Byte[] bytes = new Byte[length];
            IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(length);

            // Copy object byte-to-byte to unmanaged memory
            System.Runtime.InteropServices.Marshal.StructureToPtr(obj, ptr, true);
            System.Runtime.InteropServices.Marshal.Copy(ptr, bytes, 0, length);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

            return bytes;
        }

        /// <summary>
        /// A null string is sent as zero bytes rather than throwing.
        /// </summary>
        public byte[] StringToByteArray(string stringValue)
        {
            if (stringValue == null)
            {
                stringValue = string.Empty;
            }
            return System.Text.Encoding.UTF8.GetBytes(stringValue);
        }

        /// <summary>
        /// Cuts the text at the first NUL, so padding after a terminator is dropped. With no NUL,
        /// the whole buffer is returned.
        /// </summary>
        public string ByteArrayToString(byte[] byteArray)
        {
            string value = System.Text.Encoding.UTF8.GetString(byteArray);
            int index = value.IndexOf('\u0000');
            if (index >= 0)
            {
                value = value.Substring(0, index);
            }
            return value;
        }

        /// <summary>
        /// Unlike ByteArrayToString, this requires a terminator. A buffer with no zero byte gives
        /// an empty string, even if it holds readable text.
        /// </summary>
        public string AsciiByteArrayToString(byte[] byteArray)
        {
            // search for the null byte.
            byte aByte = 0;
            int index = Array.IndexOf(byteArray, aByte);

            // cant find a null byte? return empty string.
            if (index < 0)
            {
                return string.Empty;
            }

            return Encoding.ASCII.GetString(byteArray, 0, index);
        }

        /// <summary>
        /// Reads the little-endian length field at bytes 2 and 3 of a packet.
        /// </summary>
        public static int GetDataLen(byte[] data)
        {
            return BitConverter.ToUInt16(data, 2);
        }

        #endregion
    }
}
