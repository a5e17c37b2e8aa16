using System;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This Command-Response reports the entire contents of a specific device-component calibration-log record
    /// </summary>
    public class DeviceCalibrationLogReportCommand : HEPICommand
    {
        // send data
        public byte DeviceAddress;
        public byte ComponentNumber;
        
        /// <summary>
        /// The index number of the CalibrationLogRecord. 
        /// </summary>
        public UInt16 CalibrationLogNumber;

        // response data
        public byte ComponentNumberResult;
        /// <summary>
        /// Which calibration step of 6 this log report is reporting on.
        /// </summary>
        public byte CalibrationNumber;
        public byte CalibrationLogNumberResult;
        public byte CalibrationDiagnosticCode;
        public UInt16 CalibrationParameterID;
        public DateTime TimeStamp;
        public UInt32 CalibrationInterval;
        public string OperatorIdentifier;
        public string OperatorComment;
        public bool IsCalibrationCheck;
        public bool CalibrationFailure;

        // This is a const from Hepi_DRsp_DeviceCalibrationLogReport. defined as 4 as of this writing.
        public UInt32[] CalibrationInputs = new UInt32[HEPIMaster.HEPI_MaxCalInputs];

        // This is a const from Hepi_DRsp_DeviceCalibrationLogReport .defined as 6 as of this writing.
        public float[] CalibrationResults = new float[HEPIMaster.HEPI_MaxCalResults];

        public DeviceCalibrationLogReportCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceCalibrationLogReport);
            // A reply must be exactly 180 bytes, or decoding is refused. The fixed fields, the two
            // text buffers and the input and result arrays must add up to this size.
            this.ResponseSizeInBytes = 180;
        }


        public override void CompileData()
        {
            this.Data = new byte[4];
            this.Data[0] = this.DeviceAddress;
            this.Data[1] = this.ComponentNumber;
            byte[] arrayCalibrationLogNumber = this.StructToByteArray(this.CalibrationLogNumber);
            // The log index is sent as a little-endian UInt16 in payload bytes 2 and 3.
            Array.Copy(arrayCalibrationLogNumber, 0, this.Data, 2, 2);
        }

        public override bool DecodeResponse(byte[] data)
        {
            bool result = true;
            
            // Shared read cursor. The helper lambda captures it, so each string is read from
            // wherever the cursor currently points.
            int ii = HEPIMaster.HEPI_StartData;
            
            #region private functions
            // copy the byte[] over to another smaller array, cut it at the null terminator,
            // convert that to a string.
            // trim the newly translated string.
            Func<byte[], int, string> getStringResult = (dataBuffer, byteLen) =>
            {
                // start of the temp buffer
                const int StartAt = 0;
                
                // temp buffer to hold comment, identifier
                byte[] tempBuffer = new byte[byteLen];
                
                // copy over only what is neccessary to trim results
                Array.Copy(dataBuffer, ii, tempBuffer, StartAt, byteLen);
                
                // cut at the null terminator, trim nulls and spaces front and back
                return (ByteArrayToString(tempBuffer).Trim(new char[2] { '\0', ' ' }));
            };

            #endregion
            try
            {
                // localize guard case.
                if (data.Length != this.ResponseSizeInBytes)
                {
                    this.ParseError = true;
                    this.ParseErrorDescription = "DeviceCalibrationLogReportCommand.DecodeResponse: The number of bytes returned are not correct.";
                    result = false;
                }
                else
                {
                    this.ComponentNumberResult = data[ii];
                    ++ii;
                    this.CalibrationNumber = data[ii];
                    ++ii;
                    // This result field is only one byte, although the requested log number was
                    // sent as a UInt16.
                    this.CalibrationLogNumberResult = data[ii];
                    ++ii;
                    this.CalibrationDiagnosticCode = data[ii];
                    ++ii;
                    this.CalibrationParameterID = BitConverter.ToUInt16(data, ii);
                    ii += 2;
                    // The timestamp is a 32-bit seconds count that Utility converts to a local
                    // date.
                    UInt32 totalSeconds = BitConverter.ToUInt32(data, ii);
                    this.TimeStamp = Utility.GetLocalDateFromTotalSecondsUTC(totalSeconds);
                    ii += 4;
                    this.CalibrationInterval = BitConverter.ToUInt32(data, ii);
                    ii += 4;
                    this.OperatorIdentifier = getStringResult(data, HEPIMaster.HEPI_CalOpIdent);
                    // The cursor advances only after the string read, because the lambda reads at
                    // the current cursor.
                    ii += HEPIMaster.HEPI_CalOpIdent;
                    this.OperatorComment = getStringResult(data, HEPIMaster.HEPI_CalOpComment);
                    ii += HEPIMaster.HEPI_CalOpComment;
                    // There are HEPI_MaxCalInputs raw 32-bit inputs, followed by
                    // HEPI_MaxCalResults floats, at 4 bytes each.
                    for (int jj = 0; jj < HEPIMaster.HEPI_MaxCalInputs; jj++)
                    {
                        this.CalibrationInputs[jj] = BitConverter.ToUInt32(data, ii);
                        ii += 4;
                    }
                    for (int jj = 0; jj < HEPIMaster.HEPI_MaxCalResults; jj++)
                    {
                        this.CalibrationResults[jj] = BitConverter.ToSingle(data, ii);
                        ii += 4;
                    }

                    // A calibration number of zero marks a check entry rather than a calibration.
                    // Any nonzero diagnostic code marks a failure.
                    this.IsCalibrationCheck = (this.CalibrationNumber == 0);
                    this.CalibrationFailure = (this.CalibrationDiagnosticCode != 0);
                }
            }
            catch (Exception ex)
            {
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceCalibrationLogReportCommand.DecodeResponse " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
