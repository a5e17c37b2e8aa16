using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Reads the instrument's system information (command 0x1C). Reply data: HEPI version (2
    /// bytes), maximum number of parameters (2), up time in seconds (4) and measurement interval in
    /// seconds (2).
    /// </summary>
    public class SystemInformationReportCommand : HEPICommand
    {
        public ushort HEPIVersion;
        public ushort MaximumParameters;
        public uint UpTime;
        public ushort MeasurementInterval;

        public SystemInformationReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x1C;
            ResponseSizeInBytes = 16;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = true;

            try {
                HEPIVersion = BitConverter.ToUInt16(data, 4);
                MaximumParameters = BitConverter.ToUInt16(data, 6);
                UpTime = BitConverter.ToUInt32(data, 8);
                MeasurementInterval = BitConverter.ToUInt16(data, 12);
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemInformationReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
