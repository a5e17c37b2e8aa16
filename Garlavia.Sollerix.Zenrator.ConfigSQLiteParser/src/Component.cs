/*
 * Builds the component list of one device model. GetComponents reads each component row and
 * gathers that component's parameters, setups, predefined setups, calibrations and services
 * through the sibling readers. It passes them the row id narrowed to ushort and reuses the open
 * connection. Each count field is written only when the matching array or list comes back
 * non-null, so an empty section leaves both the array and its count at their defaults.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

using Garlavia.Sollerix.Zenrator.Config;
using Garlavia.Sollerix.Zenrator.Common;


namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    static class Component
    {
        /// <summary>
        /// Returns one TComponent per component row of the model, in query order. Returns null when
        /// the model has no components or any step here throws. The calibration and
        /// predefined-setup readers catch their own exceptions, so a failure there shows up only as
        /// a missing section.
        /// </summary>
        internal static TComponent[] GetComponents(long deviceModelID, SQLiteConnection con)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            TComponent[] retVal = null;
            try
            {
                string sqlQuery = string.Format(@"SELECT id, name_deviceString_id, abbr_deviceString_id 
                                                  FROM component WHERE (deviceModel_id = {0})", deviceModelID);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                List<TComponent> datalist = new List<TComponent>();
                while (reader.Read())
                {
                    TComponent component = new TComponent();
                    long nameID = (long)reader["name_deviceString_id"];
                    long abbreviationID = (long)reader["abbr_deviceString_id"];
                    long id = (long)reader["id"];

                    component.nameStringIndex = (ushort)nameID;
                    component.abbreviationStringIndex = (ushort)abbreviationID;

                    // The parameter reader returns a List rather than an array, so it is converted
                    // here before being stored.
                    List<TParameter> paramList = Parameter.GetParametersOfComponent((ushort)id, con);
                    if (paramList != null)
                    {
                        component.noOfParams = (ushort)paramList.Count;
                        component.parameters = paramList.ToArray();
                    }

                    component.setups = Setup.RetSetupsOfComponent((ushort)id, con);
                    if (component.setups != null)
                    {
                        component.noOfSetups = (ushort)component.setups.Length;
                    }

                    component.compSetupPredfines = SetupPredefined.RetSetupPredefinesOfComponent((ushort)id, con);
                    if (component.compSetupPredfines != null)
                    {
                        component.noOfSetupPredefines = (ushort)component.compSetupPredfines.Length;
                    }

                    component.calibrations = Calibration.RetCalibrationsOfComponent((ushort)id, con);
                    if (component.calibrations != null)
                    {
                        component.noOfCalibrations = (ushort)component.calibrations.Length;
                    }

                    component.services = Services.RetServicesOfComponent((ushort)id, con);
                    if (component.services != null)
                    {
                        component.noOfServices = (ushort)component.services.Length;
                    }

                    // Automatic services are not read from the database; this count is always 0.
                    component.noOfAutoServices = 0;

                    datalist.Add(component);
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
    }
}
