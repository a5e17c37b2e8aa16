/*
 * Reads the instrument's list of external dependency parameter ids from a reply. DecodeResponse
 * checks the count byte against the data length before filling ParameterIDs, and reports any
 * mismatch or read failure through ParseError and ParseErrorDescription.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// Lists the parameters that the system needs from outside (command 0x12). Reply data: a
    /// 1-byte count, then a 2-byte parameter id each.
    /// </summary>
    public class SystemExternalDependencyIDReportCommand : HEPICommand
    {
        public byte NumExtDependency;

        public ushort[] ParameterIDs;

        public SystemExternalDependencyIDReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x12;
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 7;
        }

        public override bool DecodeResponse(byte[] data) {
            bool parseSuccess = false;

            try {
                // The reply data starts at byte 4, so the count byte is read there.
                int dataIndex = 4;

                NumExtDependency = data[dataIndex];
                dataIndex += 1;

                // One count byte plus two bytes per id must fill the data exactly: a count of 3
                // needs a data length of 7, and a count of 0 needs a length of 1, which gives an
                // empty array.
                if (NumExtDependency * 2 == GetDataLen(data) - 1) {
                    ParameterIDs = new ushort[NumExtDependency];
                    for (int i = 0; i < NumExtDependency; i++) {
                        ParameterIDs[i] = BitConverter.ToUInt16(data, dataIndex);
                        dataIndex += 2;
                    }

                    parseSuccess = true;
                }
                else {
                    // On a mismatch, ParameterIDs is not replaced and the method returns false.
                    ParseError = true;
                    ParseErrorDescription = "SystemExternalDependencyIDReportCommand.DecodeResponse: count does not match the data length";
                }
            }
            catch (Exception ex) {
                // A reply too short for the ids it claims ends up here.
                ParseError = true;
                ParseErrorDescription = "SystemExternalDependencyIDReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
