/*
 * Loads one enumeration definition: the display strings and numeric values of every enum row that
 * shares the given enum string id, ordered by value.
 */
using System;
using System.Collections.Generic;

using System.Data.SQLite;

using Garlavia.Sollerix.Zenrator.Common;


namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    class Enum
    {
        #region private members

        /// <summary>
        /// Resolves each row's key string id to text through Strings.GetDeviceString, and narrows
        /// each value from long to int. With no matching rows, the result has noOfItems 0 and empty
        /// arrays. If anything throws, the fields are never assigned and stay at the defaults of a
        /// new TEnumeration.
        /// </summary>
        internal static TEnumeration GetEnum(ushort enumID, SQLiteConnection con)
        {
            TEnumeration enumDef = new TEnumeration();
            SQLiteDataReader reader = null;
            SQLiteCommand cmd = null;

            try
            {
                string sqlQuery = string.Format(@"SELECT key_deviceString_id, enum_value 
                                                FROM [enum] WHERE enum_deviceString_id='{0}' ORDER BY enum_value", enumID);
                cmd = new SQLiteCommand(sqlQuery);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                ushort numOfItems = 0;
                var readStr = new List<string>();
                var values = new List<long>();
                // strings and values stay index-aligned because both lists are appended once per
                // row.
                while (reader.Read())
                {
                    var readStrIndex = (long)reader["key_deviceString_id"];
                    var readVal = (long)reader["enum_value"];
                    readStr.Add(Strings.GetDeviceString((ushort) readStrIndex));
                    values.Add(readVal);
                    numOfItems += 1;
                }
                enumDef.noOfItems = numOfItems;
                enumDef.strings = readStr.ToArray();
                enumDef.values = values.ConvertAll(v => (int)v).ToArray();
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

            return enumDef;
        }

        #endregion
    }

}
