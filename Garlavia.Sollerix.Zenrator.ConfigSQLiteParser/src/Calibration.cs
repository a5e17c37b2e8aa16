/*
 * Builds the calibration tables of one component from the configuration database.
 * RetCalibrationsOfComponent selects each calibration row linked to the component through
 * componentParameter. For each row it calls GetCalibrationResult and GetCalibrationSteps with that
 * calibration id, running their queries on the same connection while the outer reader is still
 * open. Enum ids are mapped to device codes through Common, and each step's input is resolved
 * through Common.GetInputDesc. Every method catches all exceptions and returns what it has
 * assembled, so callers see null arrays or default structs rather than errors.
 */
using System;
using System.Collections.Generic;

using System.Data.SQLite;

using Garlavia.Sollerix.Zenrator.Config;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    static class Calibration
    {
        #region private methods

        /// <summary>
        /// Resolves the device family, model and 1-based component number to a component row id,
        /// then loads that component's calibrations. When the lookup yields 0, the ref array is
        /// left exactly as the caller passed it. Otherwise it is replaced, and it may become null
        /// when the component has no calibrations.
        /// </summary>
        internal static void RetCalibrationsOfComponent(byte devFamily, byte devModel, byte compNumber,
                                                        SQLiteConnection con, ref TCalib[] calibrations)
        {
            ushort compID = Common.GetComponentID(devFamily, devModel, compNumber, con);
            if (compID > 0)
            {
                calibrations = RetCalibrationsOfComponent(compID, con);
            }
        }

        /// <summary>
        /// Returns one TCalib per calibration row of the component, or null when compID is 0, no
        /// rows match, or any read throws. A failure partway through discards the rows already
        /// read, because the array is only built after the loop.
        /// </summary>
        internal static TCalib[] RetCalibrationsOfComponent(ushort compID, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            TCalib[] retVal = null;
            try
            {
                if (compID > 0)
                {
                    string sqlQuery = string.Format(@"SELECT calibration.id, 
                                                             calibration.accessConfig_enum_id, 
                                                             calibration.renderType_enum_id, 
                                                             calibration.desc_deviceString_id, 
                                                             calibration.name_deviceString_id,
                                                             calibration.componentParameter_id,
                                                             paramID.hepi_parameter_id AS paramID
                                                             FROM component
                                                             INNER JOIN componentParameter ON componentParameter.component_id = component.id 
                                                             INNER JOIN calibration ON calibration.componentParameter_id = componentParameter.id 
                                                             LEFT OUTER JOIN parameter paramID ON paramID.id=componentParameter.parameter_id
                                                             WHERE (component.id = {0})"
                                                                , compID);
                    cmd = new SQLiteCommand(sqlQuery);
                    cmd.Connection = con;
                    reader = cmd.ExecuteReader();

                    List<TCalib> datalist = new List<TCalib>();
                    while (reader.Read())
                    {
                        TCalib calib = new TCalib();
                        // The calibration id is used only to fetch the nested results and steps;
                        // it is not stored in the TCalib.
                        long id = (long)reader["id"];
                        long accessConfigurationID = (long)reader["accessConfig_enum_id"];
                        long renderScreenID = (long)reader["renderType_enum_id"];
                        long descIndex = (long)reader["desc_deviceString_id"];
                        long nameIndex = (long)reader["name_deviceString_id"];
                        // The LEFT OUTER JOIN can yield a NULL paramID; that DBNull leaves the
                        // default parameter id at 0.
                        long paramID = reader["paramID"] == DBNull.Value ? 0 : (long)reader["paramID"];

                        // Unknown enum ids fall back to no access and the basic screen, following
                        // the default branches in Common.
                        calib.accessConfiguration = Common.GetAccessType(accessConfigurationID);
                        calib.renderScreenType = Common.GetRenderScreenType(renderScreenID);
                        // String ids are narrowed to ushort, so only their low 16 bits are kept.
                        calib.descStringIndex = (ushort)descIndex;
                        calib.nameStringIndex = (ushort)nameIndex;
                        calib.defaultParameterID = (ushort)paramID;

                        // Each calibration issues two more queries, plus one GetInputDesc query
                        // per step. A component with 3 calibrations of 2 steps each therefore
                        // costs 1 + 3 × 2 + 6 = 13 queries.
                        calib.resultDesc = GetCalibrationResult(id, con);
                        calib.calibSteps = GetCalibrationSteps(id, con);
                        // noOfSteps is set only when steps exist; with no steps it keeps the
                        // struct's default value.
                        if (calib.calibSteps != null)
                        {
                            calib.noOfSteps = (byte)calib.calibSteps.Length;
                        }

                        datalist.Add(calib);
                    }

                    if (datalist.Count > 0)
                    {
                        retVal = datalist.ToArray();
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on every path, so the reader is closed after success and after a swallowed
                // exception alike.
                if (reader != null)
                {
                    reader.Close();

                }
            }
            return retVal;
        }

        /// <summary>
        /// Reads the steps of one calibration in query order. Each step carries exactly one input,
        /// looked up by input_id. Returns null when there are no steps or when an exception occurs.
        /// </summary>
        private static TCalibStep[] GetCalibrationSteps(long calID, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            TCalibStep[] retVal = null;
            try
            {
                string sqlQuery = string.Format(@"SELECT * FROM calibrationStep WHERE (calibration_id = {0})", calID);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                List<TCalibStep> datalist = new List<TCalibStep>();
                while (reader.Read())
                {
                    TCalibStep step = new TCalibStep();
                    long descIndex = (long)reader["desc_deviceString_id"];
                    long instrIndex = (long)reader["instruction_deviceString_id"];
                    long inputID = (long)reader["input_id"];
                    step.descStrIndex = (ushort)descIndex;
                    step.instrStrIndex = (ushort)instrIndex;
                    // The input array is always sized 1, and noOfInputs is set to 1 to match.
                    step.inputDesc.inputs = new TInput[1];
                    step.inputDesc.inputs[0] = Common.GetInputDesc(inputID, con);
                    step.inputDesc.noOfInputs = 1;

                    datalist.Add(step);
                }

                if (datalist.Count > 0)
                {
                    retVal = datalist.ToArray();
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();

                }
            }
            return retVal;
        }

        /// <summary>
        /// Collects the result descriptions of one calibration. Unlike the other readers here it
        /// never returns null: it returns a new TResultDesc whose results array stays null when no
        /// rows exist.
        /// </summary>
        private static TResultDesc GetCalibrationResult(long calID, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            TResultDesc retVal = new TResultDesc();
            try
            {
                string sqlQuery = string.Format(@"SELECT * FROM result WHERE (calibration_id = {0})", calID);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                List<TResult> datalist = new List<TResult>();
                ushort noOfResults = 0;
                while (reader.Read())
                {
                    // noOfResults counts rows as they are read, but it is copied into retVal only
                    // after the loop, so an exception leaves it at its default.
                    noOfResults++;
                    TResult result = new TResult();
                    long descIndex = (long)reader["desc_deviceString_id"];
                    long unitIndex = (long)reader["units_deviceString_id"];
                    long dataTypeEnumId = (long)reader["dataType_enum_id"];
                    long precision = (long)reader["precision"];
                    result.descStrIndex = (ushort)descIndex;
                    result.unitStrIndex = (ushort)unitIndex;
                    result.precision = (byte)precision;
                    // The stored enum id is shifted down by one; for example, a dataType_enum_id
                    // of 3 becomes data type 2.
                    result.dataType = Common.ConvertToDataType((byte)dataTypeEnumId);

                    datalist.Add(result);
                }

                retVal.noOfResults = noOfResults;
                if (datalist.Count > 0)
                {
                    retVal.results = datalist.ToArray();
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();

                }
            }
            return retVal;
        }

        #endregion
    }
}
