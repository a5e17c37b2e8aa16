/*
 * Reads the predefined setups of a component, three levels deep. RetSetupPredefinesOfComponent
 * walks the component's setup rows. RetPredefinedSetupsForSetup reads the predefined entries of
 * one setup, along with its component and setup numbers. GetPredefinedSetupInputDescription reads
 * the fixed input values of one predefined entry, taking their data types from
 * Setup.GetSetupInputDescription, which it calls once per entry. Each level catches its exceptions
 * and yields null or a default struct for its part.
 */
using System;
using System.Collections.Generic;

using System.Data.SQLite;

using Garlavia.Sollerix.Zenrator.Config;
using Garlavia.Sollerix.Zenrator.Common;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    static class SetupPredefined
    {
        #region RetSetupPredefinesOfComponent

        /// <summary>
        /// Resolves family, model and 1-based component number to a component id, then loads its
        /// predefined setups. When the lookup result is 0, the ref array is left as passed in.
        /// </summary>
        internal static void RetSetupPredefinesOfComponent(byte devFamily, byte devModel, byte compNumber, 
                                                           SQLiteConnection con, ref TComponentSetupPredefined[] compSetupPredefines)
        {
            ushort compID = Common.GetComponentID(devFamily, devModel, compNumber, con);
            if (compID > 0)
            {
                compSetupPredefines = RetSetupPredefinesOfComponent(compID, con);
            }
        }

        /// <summary>
        /// Returns a TComponentSetupPredefined for each setup of the component that has at least
        /// one predefined entry. Setups without entries are dropped, so each setup is identified by
        /// setupNumber, not by array position. Null means no qualifying setups or an exception.
        /// </summary>
        public static TComponentSetupPredefined[] RetSetupPredefinesOfComponent(ushort compId, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            TComponentSetupPredefined[] retVal = null;

            try
            {
                string sqlQuery = String.Format(@"SELECT id, name_deviceString_id, desc_deviceString_id, setup_number
                                                  FROM componentSetup WHERE component_id = {0}", compId);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                List<TComponentSetupPredefined> datalist = new List<TComponentSetupPredefined>();
                while (reader.Read())
                {
                    long id = (long)reader["id"];
                    long setupNameId = (long)reader["name_deviceString_id"];
                    long setupDescId = (long)reader["desc_deviceString_id"];
                    long setupNo = (long)reader["setup_number"];

                    // The setup row id is narrowed to ushort before the nested lookup. An id of 0
                    // yields null there, and the setup is skipped.
                    TSetupPredefined[] predefSetups = RetPredefinedSetupsForSetup((ushort)id, con);

                    // Only non-null results are added; this is where setups without entries are
                    // filtered out.
                    if (predefSetups != null)
                    {
                        TComponentSetupPredefined setup = new TComponentSetupPredefined();
                        setup.setupNameStrIndex = (ushort)setupNameId;
                        setup.setupDescStrIndex = (ushort)setupDescId;
                        setup.setupPredefines = predefSetups;
                        setup.setupNumber = (ushort)setupNo;
                        datalist.Add(setup);
                    }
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
        
        #endregion

        #region RetPredefinedSetups

        /// <summary>
        /// Returns the predefined entries of one componentSetup row, or null for setupId 0, no
        /// rows, or an exception. The three-table join adds the owning component's component_number
        /// and the setup's setup_number to each entry.
        /// </summary>
        private static TSetupPredefined[] RetPredefinedSetupsForSetup(ushort setupId, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;

            TSetupPredefined[] retVal = null;

            try
            {
                if (setupId > 0)
                {
                    List<TSetupPredefined> datalist = new List<TSetupPredefined>();
                    string sqlQuery = String.Format(@"SELECT
                                         componentSetupPredefined.id,
                                           componentSetupPredefined.name_deviceString_id,
                                           componentSetupPredefined.accessConfig_enum_id,
                                           component.component_number,
                                           componentSetup.setup_number
                                         FROM
                                           componentSetupPredefined,
                                           component,
                                           componentSetup
                                         WHERE
                                           (componentSetupPredefined.componentSetup_id = {0}) AND
                                           (componentSetup.id = componentSetupPredefined.componentSetup_id) AND
                                           (component.id = componentSetup.component_id)", setupId);
                    cmd = new SQLiteCommand(sqlQuery);
                    cmd.Connection = con;
                    reader = cmd.ExecuteReader();

                    while (reader.Read())
                    {
                        long id = (long)reader["id"];
                        long nameId = (long)reader["name_deviceString_id"];
                        long accessConfrigId = (long)reader["accessConfig_enum_id"];
                        long componentNumber = (long)reader["component_number"];
                        long setupNumber = (long)reader["setup_number"];

                        TSetupPredefined setup = new TSetupPredefined();
                        setup.nameStrIndex = (ushort)nameId;
                        setup.accessConfiguration = Common.GetAccessType(accessConfrigId);
                        // Both numbers are narrowed to byte here, while the outer
                        // TComponentSetupPredefined stores setup_number as a ushort.
                        setup.componentNumber = (byte)componentNumber;
                        setup.setupNumber = (byte)setupNumber;

                        // The predefined id selects the stored values; setupId selects the setup
                        // whose inputs define their data types.
                        TInputPredefinedDesc inputDesc = GetPredefinedSetupInputDescription(id, setupId, con);

                        setup.inputPredefinedDesc = inputDesc;
                        
                        datalist.Add(setup);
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
                if (reader != null)
                {
                    reader.Close();

                }
            }

            return retVal;
        }

        /// <summary>
        /// Builds the list of fixed input values for one predefined entry. The query pairs the
        /// entry's predefined inputs with every input of the setup. GROUP BY input_number collapses
        /// that product to one row per input number.
        /// </summary>
        private static TInputPredefinedDesc GetPredefinedSetupInputDescription(long setupPredefinedId, long componentSetupId, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;

            TInputPredefinedDesc retVal = new TInputPredefinedDesc();

            try
            {
                // This query's enum_value is not tied to input_number; each input's data type is
                // taken from the setup's inputs below instead.
                TInput[] setupInputs = Setup.GetSetupInputDescription(componentSetupId, con).inputs;
                string sqlQuery = String.Format(
                                    @"SELECT        
                                         componentSetupPredefinedInput.input_number, 
                                         componentSetupPredefinedInput.input_value, 
                                         enum.enum_value 
                                     FROM              
                                         componentSetupPredefinedInput, 
                                         input, componentSetupInput, 
                                         enum
                                     WHERE      
                                         componentSetupPredefinedInput.componentSetupPredefined_id = {0}
                                          AND (componentSetupInput.componentSetup_id = {1})
                                          AND (input.id = componentSetupInput.input_id) 
                                          AND (input.dataType_enum_id = enum.id)
                                     GROUP BY
                                         componentSetupPredefinedInput.input_number",setupPredefinedId,componentSetupId);

                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                List<TInputPredefined> datalist = new List<TInputPredefined>();
                while (reader.Read())
                {
                    long inputNumber = (long)reader["input_number"];
                    double inputValue = (double)reader["input_value"];
                    long inputEnumValue = (long)reader["enum_value"];

                    TInputPredefined inputPredefined = new TInputPredefined();
                    inputPredefined.inputNumber = (ushort)inputNumber;
                    inputPredefined.inputValue = (float)inputValue;
                    // input_number counts the setup's inputs from 1.
                    inputPredefined.inputDataType = setupInputs[inputNumber - 1].dataType;

                    datalist.Add(inputPredefined);
                }

                // The count is written only after the loop. An input_number of 0, or one past the
                // setup's input count, makes the index throw, which leaves noOfInputPredefines at
                // 0 and inputPredefines null. A valid input_number 2, for example, takes its type
                // from setupInputs[1].
                retVal.noOfInputPredefines = (ushort)datalist.Count;
                if (datalist.Count > 0)
                {
                    retVal.inputPredefines = datalist.ToArray();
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
