/*
 * Command 0x10 sends a list of parameter IDs. CompileData writes a 2-byte count followed by each
 * ID as 2 bytes, so ParameterIDList must be set before it runs.
 */
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;
using System;



namespace Garlavia.Sollerix.HEPI
{
    public class SystemParameterIDGroupSetupCommand : HEPICommand
    {
        public ushort[] ParameterIDList;

        public SystemParameterIDGroupSetupCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = 0x10;
            ResponseSizeInBytes = 6;
        }

        public override void CompileData() {
            try {
                // 2 bytes per ID plus 2 for the count; for example, 5 IDs give 12 bytes.
                Data = new byte[ParameterIDList.Length * 2 + 2];

                // Length is an int, so only the first two of its bytes from StructToByteArray are
                // kept as the count.
                byte[] countBytes = StructToByteArray(ParameterIDList.Length);
                Data[0] = countBytes[0];
                Data[1] = countBytes[1];

                int dataIndex = 2;
                for (int i = 0; i < ParameterIDList.Length; i++) {
                    byte[] parameterBytes = StructToByteArray(ParameterIDList[i]);
                    Data[dataIndex++] = parameterBytes[0];
                    Data[dataIndex++] = parameterBytes[1];
                }
            }
            catch (Exception ex) {
                // If ParameterIDList is null, the failure is recorded in ParseError rather than
                // thrown to the caller.
                ParseError = true;
                ParseErrorDescription = "SystemParameterIDGroupSetupCommand.CompileData: " + ex.Message;
            }
        }
    }
}
