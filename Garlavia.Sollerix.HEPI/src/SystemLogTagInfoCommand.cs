using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads how many log tags the instrument holds (command 0x20).
    /// </summary>
    public class SystemLogTagInfoCommand : HEPICommand
    {
        #region Public Member Variables

        /// <summary>
        /// The instrument's reported count of log tags.
        /// </summary>
        public ushort LogTags;

        #endregion

        #region Constructors

        /// <summary>
        /// Instantiates a new HEPICommand of the log tag information class
        /// </summary>
        /// <param name="address">Instrument bus address where this packet is to be sent</param>
        public SystemLogTagInfoCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            _command = 0x20;
            ResponseSizeInBytes = 8;
        }

        #endregion
        

        public override bool DecodeResponse(byte[] data)
        {
            bool parseSuccess = true;

            try {
                // The 16-bit count follows the 4-byte response prefix, at bytes 4 and 5.
                int dataIndex = 4;

                // Log tag count
                LogTags = BitConverter.ToUInt16(data, dataIndex);
            }
            catch (Exception ex) {
                // A response too short to hold the count lands here. LogTags then keeps its
                // previous value.
                ParseError = true;
                ParseErrorDescription = "SystemLogTagInfoCommand.DecodeResponse " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
