using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Requests one log tag's name, time span and size by index (command 0x21).
    /// </summary>
    public class SystemLogTagReportCommand : HEPICommand
    {
        #region Constants

        /// <summary>
        /// Width of the fixed name field in the response. Changing it shifts every later offset.
        /// </summary>
        private const int LOG_TAG_FILE_LEN = 80;

        #endregion


        #region Public Member Variables

        /// <summary>
        /// The name of the log tag stored on the instrument.
        /// </summary>
        public string LogTagName;

        /// <summary>
        /// The log tag index within the instrument.
        /// </summary>
        public ushort LogTagIdx;

        /// <summary>
        /// The the datatime of the first record in the log tag.
        /// </summary>
        public DateTime StartDate;

        /// <summary>
        /// The stop datatime of the last record in the log tag.
        /// </summary>
        public DateTime StopDate;

        /// <summary>
        /// The size of the log file within the instrument.
        /// </summary>
        public uint LogFileSize;

        #endregion


        #region Constructors

        /// <summary>
        /// Instantiates a new HEPICommand of the log tag report class
        /// </summary>
        /// <param name="address">Instrument bus address where this packet is to be sent</param>
        public SystemLogTagReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x21;
            ResponseSizeInBytes = 98;
        }

        #endregion


        /// <summary>
        /// Compiles the data for this HEPI Command.  This is 2 byte log tag index
        /// </summary>
        public override void CompileData() {
            Data = StructToByteArray(LogTagIdx);
        }

        /// <summary>
        /// Decodes the data portion of the response sent by the instrument for the log tag report command
        /// </summary>
        /// <param name="data">data portion of the HEPI response</param>
        /// <returns>true if successful, false if there is an error</returns>
        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                // The name field is padded to its fixed width, so trailing NULs and spaces are
                // removed.
                char[] trimChars = new char[2];
                trimChars[0] = (char) 0;
                trimChars[1] = ' ';

                // Layout after the prefix: 80-byte name at 4, start at 84, stop at 88, size at 92,
                // ending at 96.
                int dataIndex = 4;

                byte[] logFileBytes = new byte[LOG_TAG_FILE_LEN];
                Array.Copy(data, dataIndex, logFileBytes, 0, LOG_TAG_FILE_LEN);
                LogTagName = ByteArrayToString(logFileBytes).Trim(trimChars);
                dataIndex += LOG_TAG_FILE_LEN;

                uint startDate = BitConverter.ToUInt32(data, dataIndex);
                StartDate = Utility.GetLocalDateFromTotalSecondsUTC(startDate);

                // The index is advanced only after the start date has been read, so the stop date
                // is taken from offset 88.
                dataIndex += 4;
                uint stopDate = BitConverter.ToUInt32(data, dataIndex);
                StopDate = Utility.GetLocalDateFromTotalSecondsUTC(stopDate);

                // Log file size
                dataIndex += 4;
                LogFileSize = BitConverter.ToUInt32(data, dataIndex);
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemLogTagReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
