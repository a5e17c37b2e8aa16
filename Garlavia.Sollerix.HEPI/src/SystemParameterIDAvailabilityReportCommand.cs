/*
 * Command 0x0E reports which parameter IDs an instrument has available. Because the reply length
 * varies, DecodeResponse first checks that GetDataLen equals the received length minus 6. It then
 * reads a 2-byte count at offset 4, followed by one 4-byte record per parameter (access, status,
 * 2-byte ID), into ParameterReport. It returns true only when both length checks pass.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    public class SystemParameterIDAvailabilityReportCommand : HEPICommand
    {
        public TMFM_PG_ParamIDAvailRpt ParameterReport;

        public SystemParameterIDAvailabilityReportCommand(HEPI_SlaveEnum address)
            : base(address) {
            _command = 0x0E;
            // Marked variable-length because the reply grows by 4 bytes per reported parameter.
            ResponseSizeVaries = true;
            ResponseSizeInBytes = 6;
        }

        public override bool DecodeResponse(byte[] data) {
            // Starts false, so a length mismatch returns false without setting ParseError.
            bool parseSuccess = false;

            try {
                int dataLength = GetDataLen(data);

                // The 6 framing bytes are left out of the data length. For example, 3 parameters
                // give dataLength 2 + 12 = 14 and a 20-byte reply.
                if ((dataLength >= 2) && (dataLength == data.Length - 6)) {
                    int dataIndex = 4;

                    // Parameter Count
                    ParameterReport.NumParams = BitConverter.ToUInt16(data, dataIndex);
                    dataIndex += 2;

                    // Make sure that each parameter is 4-bytes
                    if (ParameterReport.NumParams * 4 <= dataLength - 2) {
                        ParameterReport.SysParamIDAvail = new THEPISysParamIDAvail[ParameterReport.NumParams];

                        for (int i = 0; i < ParameterReport.NumParams; i++) {
                            // Parameter Access
                            ParameterReport.SysParamIDAvail[i].ParamAccess = data[dataIndex];
                            dataIndex += 1;

                            // Parameter Status
                            ParameterReport.SysParamIDAvail[i].Status = data[dataIndex];
                            dataIndex += 1;

                            // Parameter ID
                            ParameterReport.SysParamIDAvail[i].ParamID = BitConverter.ToUInt16(data, dataIndex);
                            dataIndex += 2;
                        }

                        parseSuccess = true;
                    }
                }
            }
            catch (Exception ex) {
                ParseError = true;
                ParseErrorDescription = "SystemParameterIDAvailabilityReportCommand.DecodeResponse: " + ex.Message;
                parseSuccess = false;
            }

            return parseSuccess;
        }
    }
}
