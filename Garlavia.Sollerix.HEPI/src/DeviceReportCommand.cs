/*
 * Fetches a device's description together with a nested, variable-length record of each
 * component's setups and calibration inputs. CompileData sends only the device address and a zero
 * byte. ResponseSizeVaries is set because the reply grows with those counts. DecodeResponse walks
 * the data with one cursor, ii, whose position depends on every count read before it. Each count
 * sizes the array that the next loop fills, so one wrong count shifts every later field.
 */
using System;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Common.HepiDataTypes;

namespace Garlavia.Sollerix.HEPI
{
    /// <summary>
    /// This command-response reports the readings of a timeslot.
    /// Timeslots reside in non-volatile memory in order by most recent first.
    /// </summary>
    public class DeviceReportCommand : HEPICommand
    {
        // transmit vars
        public byte DeviceAddress;

        // receive vars.
        #region device report world
        public THEPIDeviceReport DeviceReportResponse;
        #endregion

        public DeviceReportCommand(HEPI_SlaveEnum address)
            : base(address)
        {
            this._command = ((byte)HEPI_CmdId_Enum.DeviceReport);
            // This size is only a starting figure; real replies vary with the number of
            // components, setups, inputs and calibrations.
            this.ResponseSizeInBytes = 56; // 54 + crc 2.
            this.ResponseSizeVaries = true;
        }

        /// <summary>
        /// Use this to create a byte for the datalen block in the cmd stream. 
        /// </summary>
        public override void CompileData()
        {
            this.Data = new byte[2]
            {
                this.DeviceAddress,
                0
            };
        }

        public override bool DecodeResponse(byte[] data)
        {
            // This becomes true once the try body finishes. A reply whose length field is zero
            // therefore counts as success and leaves DeviceReportResponse as it was, possibly
            // null.
            bool result = false;

            // Location of first data element in the array.
            int ii = HEPIMaster.HEPI_StartData;
            try
            {
                UInt16 respDataLen = BitConverter.ToUInt16(data, HEPIMaster.HEPI_Len);
                // Only zero is treated specially. A nonzero length is not compared with
                // data.Length, so a short buffer is caught when a read runs past its end and
                // throws.
                if (respDataLen > 0)
                {
                    // The new report is stored before parsing starts, so after a failure callers
                    // see a partly filled report alongside ParseError.
                    this.DeviceReportResponse = new THEPIDeviceReport();
                    // The fixed description takes 40 bytes before the first component: family,
                    // model and 16-bit code/UI revision 4, serial number 20, two timestamps and
                    // the interval 12, stable time 2, and count and mask 1 each.
                    this.DeviceReportResponse.Description.DevFamily = data[ii];
                    ++ii;
                    this.DeviceReportResponse.Description.DevModel = data[ii];
                    ++ii;
                    this.DeviceReportResponse.Description.DevCodUIRev = BitConverter.ToUInt16(data, ii);
                    ii += 2;

                    // copy over an array slice that should always be the ascii buffer size (20)
                    byte[] serialNumArr = new byte[HEPIMaster.HEPI_Ascii_Sz];
                    Array.Copy(data, ii, serialNumArr, 0, HEPIMaster.HEPI_Ascii_Sz);
                    // A serial number that fills all 20 bytes with no zero byte decodes as an
                    // empty string, because AsciiByteArrayToString needs a terminator.
                    this.DeviceReportResponse.Description.DevSerialNum = this.AsciiByteArrayToString(serialNumArr);
                    // The cursor moves by a literal 20, which must stay equal to HEPI_Ascii_Sz for
                    // the following fields to line up.
                    ii += 20;
                    UInt32 stampBuf = BitConverter.ToUInt32(data, ii);
                    // The raw 32-bit seconds count goes to
                    // Utility.GetLocalDateFromTotalSecondsUTC, the same conversion used for the
                    // maintenance date and for each component timestamp.
                    this.DeviceReportResponse.Description.DevDateOfBirth = Utility.GetLocalDateFromTotalSecondsUTC(stampBuf);
                    ii += 4;
                    stampBuf = BitConverter.ToUInt32(data, ii);
                    this.DeviceReportResponse.Description.DevDateOfMaintenance = Utility.GetLocalDateFromTotalSecondsUTC(stampBuf);
                    ii += 4;
                    this.DeviceReportResponse.Description.DevMaintenanceInterval = BitConverter.ToUInt32(data, ii);
                    ii += 4;
                    this.DeviceReportResponse.Description.DevParamMinStableTime = BitConverter.ToUInt16(data, ii);
                    ii += 2;
                    this.DeviceReportResponse.Description.NumComponents = data[ii];
                    ++ii;
                    this.DeviceReportResponse.Description.CompMask = data[ii];
                    ++ii;
                    // The count comes from one byte, so at most 255 components are parsed. Zero
                    // gives an empty array, and parsing ends after the 40 fixed bytes.
                    this.DeviceReportResponse.ComponentState = new THEPICompState[this.DeviceReportResponse.Description.NumComponents];
                    // For example, one component with one 2-input setup and one 3-input
                    // calibration takes 10 + (2 + 8) + 2 + (2 + 12) = 36 bytes, so the data totals
                    // 76.
                    for (int jj = 0; jj < this.DeviceReportResponse.Description.NumComponents; jj++)
                    {
                        stampBuf = BitConverter.ToUInt32(data, ii);
                        this.DeviceReportResponse.ComponentState[jj].TimeStamp = Utility.GetLocalDateFromTotalSecondsUTC(stampBuf);
                        ii += 4;
                        this.DeviceReportResponse.ComponentState[jj].TimeInterval = BitConverter.ToUInt32(data, ii);
                        ii += 4;
                        this.DeviceReportResponse.ComponentState[jj].NummberOfSetups = BitConverter.ToUInt16(data, ii);
                        ii += 2;
                        this.DeviceReportResponse.ComponentState[jj].SetupStates 
                            = new THEPISetupState[this.DeviceReportResponse.ComponentState[jj].NummberOfSetups];
                        for (int kk = 0; kk < this.DeviceReportResponse.ComponentState[jj].NummberOfSetups; kk++)
                        {
                            // Each setup is a 2-byte input count followed by that many 4-byte
                            // values; a setup with 3 inputs uses 2 + 12 = 14 bytes.
                            this.DeviceReportResponse.ComponentState[jj].SetupStates[kk].NumInputs = BitConverter.ToUInt16(data, ii);
                            ii += 2;
                            this.DeviceReportResponse.ComponentState[jj].SetupStates[kk].Inputs = new TValue[this.DeviceReportResponse.ComponentState[jj].SetupStates[kk].NumInputs];
                            for (int mm = 0; mm < this.DeviceReportResponse.ComponentState[jj].SetupStates[kk].NumInputs; mm++)
                            {
                                this.DeviceReportResponse.ComponentState[jj].SetupStates[kk].Inputs[mm].uintVal = BitConverter.ToUInt32(data, ii);
                                ii += 4;	/*sizeof TValue*/ // u.uintVal = Val32Buf
                            }
                        } /* for SetupIdx */
                        // Two single bytes follow the setups: the calibration count, which sizes
                        // the next loop, and LastCalibrationIndex, which is only stored.
                        this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrations = data[ii];
                        ++ii;
                        this.DeviceReportResponse.ComponentState[jj].LastCalibrationIndex = data[ii];
                        ++ii;
                        // assertion check
                        if (
                            this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrations 
                                > 10
                           )
                        {
                            // A count above 10 is zeroed and raised as an exception. The catch
                            // below records it as a ParseError and returns false, and no later
                            // component is parsed.
                            this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrations = 0;
                            throw new System.Exception(
                              "Error in HEPIMaster.HEPI_DRsp_DeviceReport: " +
                               "Component Setup structure field: Number of Calibrations is larger than the max of 10"
                              + " index: " + jj.ToString()
                            );
                        }

                        this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates 
                            = new THEPICalState[this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrations];
                        for (int kk = 0; kk < this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrations; kk++)
                        {
                            // Each calibration state is a 2-byte count, also capped at 10,
                            // followed by that many 4-byte inputs, so one state takes 2 to 42
                            // bytes.
                            this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates[kk].NumCals = BitConverter.ToUInt16(data, ii);
                            ii += 2;
                            // assertion check
                            if (
                                this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates[kk].NumCals 
                                > 10
                            )
                            {
                                this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates[kk].NumCals = 0;
                                throw new Exception(
                                  "Error in HEPIMaster.HEPI_DRsp_DeviceReport: " +
                                  "Component state structure field: Number of Calibrations is larger than the max of 10"
                                  + " index: " + jj.ToString()
                                );

                            }
                            this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates[kk].CalInput 
                                = new TValue[this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates[kk].NumCals];
                            for (int mm = 0; mm < this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates[kk].NumCals; mm++)
                            {
                                this.DeviceReportResponse.ComponentState[jj].NumberOfCalibrationStates[kk].CalInput[mm].uintVal
                                    = BitConverter.ToUInt32(data, ii);
                                ii += 4;
                            }
                        } // for(CalIdx = 0; CalIdx < NumberOfCalibrations; CalIdx++)
                    } // for(CompIdx = 0; CompIdx < Description.NumComponents; CompIdx++)
                }

                result = true;
            }
            catch (Exception ex)
            {
                // Out-of-range reads from BitConverter, Array.Copy or indexing, and cap
                // violations, all land here with the class and method name put before the message.
                this.ParseError = true;
                this.ParseErrorDescription = "DeviceReportCommand.DecodeResponse: " + ex.Message;
                result = false;
            }
            return result;
        }
    }
}
