/*
 * Provides shared lookups and conversions for the other readers of this configuration database.
 * GetComponentID and GetInputDesc run their own queries on the caller's connection. GetAccessType,
 * GetRenderScreenType, ConvertToServiceID and ConvertToDataType are pure mappings from stored enum
 * ids or flags to the byte and ushort codes of the device structures. The query methods catch
 * every exception and return zero or a default value.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;

using Garlavia.Sollerix.Zenrator.Config;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    static class Common
    {
        #region private methods

        /// <summary>
        /// Lists the component ids of the device model that matches the family and model number,
        /// then picks the compIdx-th one, counting from 1, in the order the query returns them. For
        /// example, with ids 12, 15 and 20 and compIdx 2, the result is 15. An index past the end
        /// or a model with no match yields 0, which callers treat as not found. So does compIdx 0,
        /// because it makes the list index -1 throw inside the try.
        /// </summary>
        public static ushort GetComponentID(byte devFamily, byte devModel, byte compIdx, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            long compID = 0;
            try
            {
                string sqlQuery = String.Format(@"SELECT component.id AS compID
                                                  FROM deviceModel INNER JOIN
                                                  component ON component.deviceModel_id = deviceModel.id
                                                  WHERE (deviceModel.deviceFamily_id = {0}) AND (deviceModel.model_number = {1})",
                                                    devFamily, devModel);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                List<long> datalist = new List<long>();
                while (reader.Read())
                {
                    datalist.Add((long)reader["compID"]);
                }

                if ((datalist.Count > 0) && (compIdx <= datalist.Count))
                {
                    compID = datalist[compIdx - 1];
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

            // The long id is narrowed to ushort, keeping only its low 16 bits.
            return (ushort)compID;
        }

        /// <summary>
        /// Maps a stored accessConfig enum id to the calibration access code. eConfigAccessNone and
        /// any id not listed give eAccessNone.
        /// </summary>
        public static byte GetAccessType(long accessConfigEnumID)
        {
            switch (accessConfigEnumID)
            {
                case (long)eConfigValues.eConfigAccessPrimaryAndSecondary:
                    return (byte)eCalibAccessType.eAccessPrimaryAndSecondary;
                case (long)eConfigValues.eConfigAccessPrimary:
                    return (byte)eCalibAccessType.eAccessPrimary;
                case (long)eConfigValues.eConfigAccessSecondary:
                    return (byte)eCalibAccessType.eAccessSecondary;
                case (long)eConfigValues.eConfigAccessNone:
                default:
                    return (byte)eCalibAccessType.eAccessNone;
            }
        }

        /// <summary>
        /// Only the advanced render id maps to eRenderAdvanced; every other id, known or unknown,
        /// gives eRenderBasic.
        /// </summary>
        public static byte GetRenderScreenType(long renderTypeEnumID)
        {
            switch (renderTypeEnumID)
            {
                case (long)eConfigValues.eConfigRenderTypeAdvanced:
                    return (byte)eRenderScreenType.eRenderAdvanced;
                case (long)eConfigValues.eConfigRenderTypeBasic:
                default:
                    return (byte)eRenderScreenType.eRenderBasic;
            }
        }

        /// <summary>
        /// Packs a service id into 16 bits. Bit 15 is set when corruptsReads is 1, bit 14 for
        /// schedulingAllowed and bit 13 for loggingAllowed. The category fills bits 5 to 12, and
        /// the number is ORed into the low bits. Only the exact value 1 sets a flag bit. For
        /// example, flags 1, 0, 1 with category 3 and number 5 give 0x8000 | 0x2000 | 0x60 | 0x5 =
        /// 0xA065.
        /// </summary>
        internal static ushort ConvertToServiceID(long corruptsReads, long schedulingAllowed,
                                                    long loggingAllowed, long hepiCategory, long hepiNumber)
        {
            ushort corruptsReadsVal = 0;
            ushort schedulingAllowdVal = 0;
            ushort loggingAllowedVal = 0;
            ushort hepiCatVal = 0;
            ushort hepiNumberVal = 0;

            if (corruptsReads == 1) corruptsReadsVal = 0x8000;
            if (schedulingAllowed == 1) schedulingAllowdVal = 0x4000;
            if (loggingAllowed == 1) loggingAllowedVal = 0x2000;
            //majyor=catergory and minor=number
            int hepiCatVal_t = (ushort)(hepiCategory << 5) & 0x1FE0;
            // The mask keeps 8 category bits, so a category above 255 loses its higher bits; 256,
            // for instance, shifts to 0x2000 and masks to 0.
            hepiCatVal = (ushort)hepiCatVal_t;
            hepiNumberVal = (ushort)hepiNumber;

            int serviceID = corruptsReadsVal | schedulingAllowdVal | loggingAllowedVal | hepiCatVal | hepiNumberVal;

            return (ushort)serviceID;
        }

        /// <summary>
        /// Turns a 1-based stored data type enum id into the 0-based device data type by
        /// subtracting one. An input of 0 wraps to 255 in the byte cast.
        /// </summary>
        internal static byte ConvertToDataType(byte dataTypeEnum)
        {
            return (byte)(dataTypeEnum-1);
        }

        /// <summary>
        /// Reads one input row, joined to the enum row of its data type, and converts it to a
        /// TInput. If no row matches, the first column access throws and the method returns a
        /// default TInput.
        /// </summary>
        internal static TInput GetInputDesc(long inputID, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            TInput retVal = new TInput();
            try
            {
                string sqlQuery = String.Format(@"SELECT input.*, enum.enum_value
                                                   FROM input, enum
                                                   WHERE (input.dataType_enum_id = enum.id) AND (input.id = {0})"
                                                        ,inputID);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                reader.Read();

                long descIndex = (long)reader["desc_deviceString_id"];
                long unitIndex = (long)reader["units_deviceString_id"];
                double min = 0.0;
                // A NULL column reads as DBNull, whose ToString is empty, so a missing min or max
                // stays 0.0.
                if (!string.IsNullOrEmpty(reader["min"].ToString()))
                {
                    min = (double)reader["min"];
                }
                double max = 0.0;
                if (!string.IsNullOrEmpty(reader["max"].ToString()))
                {
                    max = (double)reader["max"];
                }
                // The data type comes from the joined enum row's enum_value, not from the input's
                // own enum id.
                long dataType = (long)reader["enum_value"];
                long enumIndex = 0;
                if (!string.IsNullOrEmpty(reader["enum_deviceString_id"].ToString()))
                {
                    enumIndex = (long)reader["enum_deviceString_id"];
                }

                retVal.inputDescStrIndex = (ushort)descIndex;
                retVal.inputUnitStrIndex = (ushort)unitIndex;
                retVal.minVal = min;
                retVal.maxVal = max;
                retVal.dataType = (byte)dataType;

                // For enum inputs, the minimum slot is reused to carry the enum string id and
                // replaces any stored min. It is 0 when that column is NULL.
                if (retVal.dataType == (byte)eConfigTypes.eInputEnum)
                {
                    retVal.minVal = (ushort)enumIndex;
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
