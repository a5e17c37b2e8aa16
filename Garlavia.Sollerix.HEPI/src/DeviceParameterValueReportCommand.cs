/*
 * Requests the current value of one parameter on a device component. CompileData sends the
 * address, the component and the 16-bit ParameterID in host byte order. DecodeResponse expects a
 * 12-byte reply that carries an access byte, a status byte and a 4-byte float.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response reports the parameter value of a specific device-component.
    /// </summary>
    public class DeviceParameterValueReportCommand : HEPICommand
    {
        // TX values
        public byte DeviceAddress;
        public byte ComponentNumber;
        public UInt16 ParameterID;

        // RX values
        public byte ParameterAccess;
        public byte ParameterStatus;
        public Single ParameterValue;

        public DeviceParameterValueReportCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceParameterValueReport);
            this.ResponseSizeInBytes = 12;
        }

        public override void CompileData()
        {
            this.Data = new byte[4];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
            byte[] arryParameterID = this.StructToByteArray(this.ParameterID);
            this.Data[2] = arryParameterID[0];
            this.Data[3] = arryParameterID[1];
        }

        public override bool DecodeResponse(byte[] data)
        {
            // Starts false, so a reply of any length other than ResponseSizeInBytes returns false
            // without setting ParseError and without touching the output fields.
            bool result = false;

            // Location of first data element in the array.
            int ii = HEPIMaster.HEPI_StartData;

            try
            {
                if (data.Length == this.ResponseSizeInBytes)
                {
                    this.ParameterAccess = data[ii];
                    ++ii;
                    this.ParameterStatus = data[ii];
                    ++ii;
                    // The float fills the four data bytes after the two status bytes, and
                    // BitConverter reads it in host byte order, the same order CompileData uses
                    // for outgoing values.
                    this.ParameterValue = BitConverter.ToSingle(data, ii);
                    result = true;
                }
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceParameterValueReportCommand.DecodeResponse: " + ex.Message;
                // Reached when a read runs past the end of the buffer; fields assigned before the
                // throw keep their new values.
                result = false;
            }

            return result;
        }
    }
}
