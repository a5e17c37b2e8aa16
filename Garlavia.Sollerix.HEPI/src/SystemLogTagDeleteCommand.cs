using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Deletes one stored log by its index on the instrument (command 0x22).
    /// </summary>
    public class SystemLogTagDeleteCommand : HEPICommand
    {
        #region Public Member Variables

        /// <summary>
        /// The index of the log tag within the instrument.
        /// </summary>
        public ushort LogTagIdx;

        #endregion


        #region Constructors

        /// <summary>
        /// Instantiates a new HEPICommand of the Delete log tag command
        /// </summary>
        /// <param name="address">Instrument bus address where this packet is to be sent</param>
        public SystemLogTagDeleteCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x22;
            ResponseSizeInBytes = 6;
        }

        #endregion


        /// <summary>
        /// Compiles the data for this HEPI Command.  This is 2 byte log tag index
        /// </summary>
        public override void CompileData() {
            // The payload is exactly the 2-byte index, in the byte order StructToByteArray
            // produces.
            Data = StructToByteArray(LogTagIdx);
        }
    }
}
