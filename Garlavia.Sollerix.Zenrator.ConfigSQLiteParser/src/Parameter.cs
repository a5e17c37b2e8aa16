/*
 * Reads parameter definitions from the SQLite configuration database into TParameter objects. It
 * can read every row of the parameter table, or only the rows linked to one component through
 * componentParameter. CreateParameterFromDBrdr maps each row, then GetRanges runs a second query
 * on the same open connection to attach that parameter's min/max/precision ranges, so the caller's
 * connection must stay open for the whole read. The family/model/number overload first resolves a
 * component id through Common.GetComponentID and returns an empty list when that id is 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Garlavia.Sollerix.Zenrator.Common;
using System.Data.SQLite;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    internal static class Parameter
    {
        /// <summary>
        /// Returns one TParameter per row of the parameter table, in the reader's row order. Ranges
        /// are looked up without a component filter, so a parameter linked to several components
        /// gets the ranges of all those links together. If a query or a column cast throws, the
        /// loop stops and the rows already added are returned. An empty list therefore means either
        /// no rows or a failure on the first row.
        /// </summary>
        public static List<TParameter> GetAllParameters(SQLiteConnection con)
        {
            List<TParameter> pl = new List<TParameter>();
            SQLiteCommand cmd = null;
            SQLiteDataReader rdr = null;

            try
            {
                // SELECT * is needed because CreateParameterFromDBrdr reads its columns by name
                // and the id column is read below.
                string sqlText = string.Format("SELECT * FROM [parameter]");

                cmd = new SQLiteCommand(sqlText);
                cmd.Connection = con;
                rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    TParameter parameter = CreateParameterFromDBrdr(rdr);

                    // The table's own primary key keys the range lookup, not the hepi_parameter_id
                    // value that ends up in parameterID.
                    long paramID = (long)rdr["id"];
                    // GetRanges opens a second reader on the same connection while this reader is
                    // still open.
                    parameter.ranges = GetRanges(paramID, con);
                    // GetRanges returns null rather than an empty array when there are no ranges,
                    // so noOfRanges then keeps its default value.
                    if (parameter.ranges != null)
                    {
                        parameter.noOfRanges = (byte)parameter.ranges.Length;
                    }

                    pl.Add(parameter);
                }

            }
            catch (Exception)
            {
            }
            finally
            {
                // Only the reader is closed here; the connection belongs to the caller and stays
                // open.
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return pl;
        }

        /// <summary>
        /// Gets all parameters defined for the specified component.  If none are defined
        /// an empty list will be returned.
        /// </summary>
        /// <param name="compID"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        internal static List<TParameter> GetParametersOfComponent(ushort compID, SQLiteConnection con)
        {
            List<TParameter> paramList = new List<TParameter>();
            SQLiteCommand cmd = null;
            SQLiteDataReader rdr = null;

            try
            {
                // A compID of 0 skips the query and gives an empty list, matching the 0 that the
                // overload below treats as an unknown component.
                if (compID > 0)
                {
					// The query aliases parameter_id as paramID and selects exactly the six
					// parameter columns that CreateParameterFromDBrdr reads by name. Leaving any
					// of them out makes the cast there throw, which ends the loop.
					string sqlText = string.Format(@"SELECT componentParameter.parameter_id as paramID, 
                                                            parameter.hepi_parameter_id, parameter.accessConfig_enum_id, 
                                                            parameter.renderType_enum_id, parameter.abbr_deviceString_id, 
                                                            parameter.units_deviceString_id, parameter.name_deviceString_id 
                                                        FROM componentParameter 
                                                            INNER JOIN parameter ON parameter.id = componentParameter.parameter_id 
                                                        WHERE (componentParameter.component_id = {0})", compID);
    
                    cmd = new SQLiteCommand(sqlText);
                    cmd.Connection = con;
                    rdr = cmd.ExecuteReader();

                    while (rdr.Read())
                    {
                        TParameter parameter = CreateParameterFromDBrdr(rdr);
                        
                        long paramID = (long)rdr["paramID"];
                        // Passing compID limits ranges to this component's componentParameter
                        // link, unlike GetAllParameters.
                        parameter.ranges = GetRanges(paramID, con, compID);
                        if (parameter.ranges != null)
                        {
                            parameter.noOfRanges = (byte)parameter.ranges.Length;
                        }

                        paramList.Add(parameter);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return paramList;
        }


        /// <summary>
        /// Resolves the family/model/number triple to a component id and delegates to the id
        /// overload. A 0 id from Common.GetComponentID yields an empty list, never null.
        /// </summary>
        internal static List<TParameter> GetParametersOfComponent(byte devFamily, byte devModel, byte compNumber, SQLiteConnection con)
        {
            List<TParameter> setupsList = new List<TParameter>();
            ushort compID = Common.GetComponentID(devFamily, devModel, compNumber, con);
            if (compID > 0)
            {
                return GetParametersOfComponent(compID, con);
            }

            return setupsList;
        }

        /// <summary>
        /// Retreives a parameters associated ranges.  If none
        /// are found then null is returned.
        /// </summary>
        /// <param name="paramID"></param>
        /// <param name="con"></param>
        /// <param name="compID"></param>
        /// <returns></returns>
        internal static TRange[] GetRanges(long paramID, SQLiteConnection con, long? compID = null)
        {
            SQLiteCommand cmd = null;
            SQLiteDataReader rdr = null;

            TRange[] rangeList = null;  

            try
            {
                // Ranges hang off a componentParameter link rather than the parameter itself.
                // Without compID, every link of the parameter contributes rows.
                string sqlText = string.Format("SELECT range.[min], range.[max], range.precision FROM range INNER JOIN componentParameter ON range.componentParameter_id = componentParameter.id WHERE (componentParameter.parameter_id = {0})", paramID);

                if(compID != null)
                {
                    // The optional long? parameter lets callers' ushort component ids convert
                    // implicitly; a null compID adds no condition.
                    sqlText += " AND (componentParameter.component_id = " + compID + ")";
                }

                cmd = new SQLiteCommand(sqlText);
                cmd.Connection = con;
                rdr = cmd.ExecuteReader();

                List<TRange> TRangelist = new List<TRange>();
                while (rdr.Read())
                {
                    TRange TRange = new TRange();

                    // The cells are unboxed directly to double and long, so a NULL cell (DBNull)
                    // throws InvalidCastException. That ends reading and returns null, because
                    // rangeList is only set after the loop.
                    double maxVal = (double)rdr["max"];
                    double minVal = (double)rdr["min"];
                    long precision = (long)rdr["precision"];

                    // Values are narrowed to fit TRange; the byte cast is unchecked, so a stored
                    // precision of 258 becomes 2.
                    TRange.maxVal = (float)maxVal;
                    TRange.minVal = (float)minVal;
                    TRange.precision = (byte)precision;

                    TRangelist.Add(TRange);
                }

                // An empty result leaves rangeList null instead of a zero-length array.
                if (TRangelist.Count > 0)
                {
                    rangeList = TRangelist.ToArray();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (rdr != null)
                {
                    rdr.Close();
                }
            }

            return rangeList;
        }

        /// <summary>
        /// Maps the current reader row to a TParameter by column name. It serves both the SELECT *
        /// rows and the joined component rows, as long as each carries these six columns. The long
        /// ids are narrowed to ushort, and the two enum ids go through Common.GetAccessType and
        /// Common.GetRenderScreenType. ranges and noOfRanges are left for the caller to fill.
        /// </summary>
        private static TParameter CreateParameterFromDBrdr(SQLiteDataReader rdr)
        {
            long hepiParameterId = (long)rdr["hepi_parameter_id"];

            long nameID = (long)rdr["name_deviceString_id"];
            long abbrID = (long)rdr["abbr_deviceString_id"];
            long unitsID = (long)rdr["units_deviceString_id"];

            long enumAccessType = (long)rdr["accessConfig_enum_id"];
            long enumRenderType = (long)rdr["renderType_enum_id"];

            TParameter paramRet = new TParameter()
            {
                parameterID = (ushort)hepiParameterId,
                nameStringIndex = (ushort)nameID,
                abbreviationStringIndex = (ushort)abbrID,
                unitStringIndex = (ushort)unitsID,
                accessConfiguration = Common.GetAccessType(enumAccessType),
                renderScreenType = Common.GetRenderScreenType(enumRenderType)
            };

            return paramRet;
        }
    }
}
