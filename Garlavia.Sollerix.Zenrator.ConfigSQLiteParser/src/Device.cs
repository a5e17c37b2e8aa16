/*
 * Fills a caller-owned TDevice with the configuration of one device model. This covers its name
 * and abbreviation string ids, its UI revision and, through Component.GetComponents, the whole
 * component tree beneath it.
 */
using System;

using System.Data.SQLite;

using Garlavia.Sollerix.Zenrator.Config;
using Garlavia.Sollerix.Zenrator.Common;


namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    static class Device
    {
        /// <summary>
        /// Uses only the first deviceModel row that matches the family and model. If none matches,
        /// or any column read fails, the catch sets UIRevision to 1. Fields written before the
        /// failure keep their new values, and the rest keep what the caller passed in.
        /// </summary>
        internal static void GetDeviceConfiguration(byte devFamily, byte devModel, 
                                                   SQLiteConnection con, ref TDevice device)
        {
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;
            try
            {
                string sqlQuery = string.Format(@"SELECT id, deviceUIRev, name_deviceString_id, abbr_deviceString_id 
                                                  FROM deviceModel WHERE (deviceFamily_id = {0}) AND (model_number = {1})",
                                                    devFamily, devModel);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                reader.Read();

                long id = (long)reader["id"];
                long deviceUIRev = (long)reader["deviceUIRev"];
                long nameID = (long)reader["name_deviceString_id"];
                long abbreviationID = (long)reader["abbr_deviceString_id"];

                device.abbreviationStringIndex = (ushort)abbreviationID;
                device.nameStringIndex = (ushort)nameID;
                device.UIRevision = (byte)deviceUIRev;

                device.components = Component.GetComponents(id,con);
                if (device.components != null)
                {
                    // The component count is narrowed to a byte, keeping only its low 8 bits.
                    device.noOfComponents = (byte)device.components.Length;
                }

            }
            catch (Exception)
            {
                device.UIRevision = 1;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();

                }
            }
         
        }

    }
}
