/*
 * Builds a component's setup descriptions from the componentSetup table, each with the inputs it
 * takes. For every setup row, a nested query on componentSetupInput collects input ids, and
 * Common.GetInputDesc turns each id into a TInput. Three levels of reads therefore share the
 * caller's open connection at once. The family/model/number overload resolves the component
 * through Common.GetComponentID first and leaves the output untouched when it is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    internal static class Setup
    {
        /// <summary>
        /// Retrieves all setups defined for the specified component
        /// </summary>
        /// <param name="devFamily"></param>
        /// <param name="devModel"></param>
        /// <param name="compNumber"></param>
        /// <param name="con"></param>
        /// <param name="setups"></param>
        internal static void RetSetupsOfComponent(byte devFamily, byte devModel, byte compNumber, SQLiteConnection con, ref TSetup[] setups)
        {
                // setups becomes null when the component exists but has no setup rows.
                ushort compID = Common.GetComponentID(devFamily, devModel, compNumber, con);
                if (compID > 0)
                {
                    setups = RetSetupsOfComponent(compID, con);
                }
        }


        /// <summary>
        /// Returns null for compID 0, for no rows, and when any row fails to read, because the
        /// array is created only after the loop.
        /// </summary>
        internal static TSetup[] RetSetupsOfComponent(ushort compID, SQLiteConnection con)
        {
            SQLiteCommand cmd = null;
            SQLiteDataReader rdr = null;

            TSetup[] setups = null;

            try
            {
                if (compID > 0)
                {
					string sqlText = string.Format("SELECT * FROM componentSetup WHERE component_id = {0}", compID);
                    cmd = new SQLiteCommand(sqlText);
                    cmd.Connection = con;
                    rdr = cmd.ExecuteReader();

                    List<TSetup> setupsList = new List<TSetup>();

                    while (rdr.Read())
                    {
                        TSetup setup = new TSetup();

                        // The row id only keys the input lookup below; it is not stored in TSetup.
                        long id = (long)rdr["id"];

                        long enumAccessType = (long)rdr["accessConfig_enum_id"];
                        long enumRenderType = (long)rdr["renderType_enum_id"];
                        long descID = (long)rdr["desc_deviceString_id"];
                        long nameID = (long)rdr["name_deviceString_id"];

                        setup.descStrIndex = (ushort)descID;
                        setup.nameStrIndex = (ushort)nameID;
                        setup.accessConfiguration = Common.GetAccessType(enumAccessType);
                        setup.renderScreenType = Common.GetRenderScreenType(enumRenderType);

                        // Nested query run while this reader is open. A failure inside it is
                        // caught there and yields a partly filled TInputDesc, so this loop keeps
                        // going.
                        setup.inputDesc = GetSetupInputDescription(id, con);

                        setupsList.Add(setup);
                    }

                    if (setupsList.Count > 0)
                    {
                        setups = setupsList.ToArray();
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

            return setups;
        }

        /// <summary>
        /// Always returns a TInputDesc, never null. With no input rows, noOfInputs is 0 and inputs
        /// keeps its default.
        /// </summary>
        internal static TInputDesc GetSetupInputDescription(long setupID, SQLiteConnection con)
        {
            SQLiteCommand cmd = null;
            SQLiteDataReader rdr = null;

            TInputDesc retVal = new TInputDesc();

            try
            {
				string sqlText = string.Format("SELECT input_id FROM componentSetupInput WHERE (componentSetup_id = {0})", setupID);

                cmd = new SQLiteCommand(sqlText);
                cmd.Connection = con;
                rdr = cmd.ExecuteReader();

                List<TInput> inputList = new List<TInput>();

                // The count is assigned to noOfInputs only after the loop. If the second of three
                // rows throws, for example, noOfInputs stays 0 and inputs stays unset, even though
                // one input was read.
                ushort numInputs = 0;

                while (rdr.Read())
                {
                    ++numInputs;

                    long inputID = (long)rdr["input_id"];

                    // Common.GetInputDesc runs on the same connection while this reader is still
                    // open.
                    TInput input = Common.GetInputDesc(inputID, con);

                    inputList.Add(input);
                }

                retVal.noOfInputs = numInputs;

                if (inputList.Count > 0)
                {
                    retVal.inputs = inputList.ToArray();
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

            return retVal;
        }
    }
}
