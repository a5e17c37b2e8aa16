/*
 * Provides the configuration database's text in one selected language column. LoadStrings fills
 * two static dictionaries from the SystemString and DeviceString tables, so later id lookups need
 * no database access. The status, diagnostic, family-name and enum-list lookups instead query the
 * database on each call, joining enum or family rows to deviceString rows. Every table or column
 * name that comes in as an argument goes through QuoteIdentifier before being placed in SQL. Most
 * methods catch failures themselves and return what they had so far: an empty string, a partial
 * collection, a partial count or null.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.SQLite;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    /// <summary>
    /// Exposes methods to retrieve strings from the 
    /// configuration database.
    /// </summary>
    internal static class Strings
    {
        //NOTE: these dictionaries hold the ids for strings in the respective config file table.
        //      the key is the string id and the value is the string.
        static Dictionary<int, string> systemStrings;
        /// <summary>
        /// Both dictionaries stay null until LoadStrings first runs, and each LoadStrings call
        /// replaces them with new, empty ones before refilling.
        /// </summary>
        static Dictionary<int, string> deviceStrings;

        
        private static void InitCollections()
        {
            systemStrings = new Dictionary<int, string>();
            deviceStrings = new Dictionary<int, string>();
        }

        /// <summary>
        /// Wraps a name in square brackets and doubles any closing bracket inside it, following
        /// SQLite's bracket quoting. For example, en]x becomes [en]]x]. A null name becomes [].
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }


        /// <summary>
        /// InitCollections must run first, because the loaders use Dictionary.Add, which throws on
        /// a key already present. Refilling the old dictionaries would fail on the first id and
        /// stop that load.
        /// </summary>
        public static void LoadStrings(string langColumn, SQLiteConnection con) 
        {
            InitCollections();
            LoadSystemStrings(langColumn, con);
            LoadDeviceStrings(langColumn, con);
        }

        /// <summary>
        /// Retrieves system string for the specified string id.  If none could be
        /// found "id not found" is returned in place of the string.
        /// </summary>
        /// <param name="stringID"></param>
        /// <returns></returns>
        internal static string GetSystemString(ushort stringID)
        {
            // Look up key in dictionary     
            if (systemStrings.ContainsKey(stringID))                                                               
            {                                                                                                  
                // System string key was found in dictionary                                                             
                return systemStrings[stringID];                                                                
            }                                                                                                  
            else                                                                                               
            {                                                                                                  
                // Not found                                                                                   
                return "system id " + stringID + " not found";  
            }
        }


        /// <summary>
        /// Retrieves device string for the specified string id.  If none could be
        /// found "id not found" is returned in place of the string.
        /// </summary>
        /// <param name="stringID"></param>
        /// <returns></returns>
        internal static string GetDeviceString(ushort stringID)
        {
            // The ushort id widens to int to match the dictionary key type.
            if (deviceStrings.ContainsKey(stringID)) 
            {
                return deviceStrings[stringID];
            }
            else 
            {                                                                                               
                return "device id " + stringID + " not found";  
            }
        }


        /// <summary>
        /// Looks up the label of one enum value. The enum table is joined to deviceString twice:
        /// once for the enum's own name, matched on the english column, and once for the value's
        /// label, read from the requested language column. No matching row gives an empty string. A
        /// NULL label comes back as DBNull, whose ToString() is also empty.
        /// </summary>
        internal static string GetResponseStatusString(byte respStatus, string langCol, SQLiteConnection con)
        {
            string retVal = string.Empty;

            SQLiteCommand cmd = null;

            try
            {
				//note: this was hte enum for HEPI Resp Status in the Database
				string sqlCmd = string.Format("SELECT key_deviceString.{0} AS string FROM enum " +
                                           "LEFT OUTER JOIN deviceString enum_deviceString ON enum.enum_deviceString_id = enum_deviceString.id " +
                                           "LEFT OUTER JOIN deviceString key_deviceString ON enum.key_deviceString_id = key_deviceString.id " +
                                           "WHERE (enum_deviceString.english = 'HEPIRespStatus') AND (enum.enum_value = {1})", QuoteIdentifier(langCol), respStatus);

                cmd = new SQLiteCommand(sqlCmd);
                cmd.Connection = con;

                object stringVal = null;
                stringVal = cmd.ExecuteScalar();

                if (stringVal != null)
                {
                    retVal = stringVal.ToString();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Same query shape as GetResponseStatusString but filtered on a different enum name, with
        /// the status bit matched as enum_value.
        /// </summary>
        internal static string GetComponentStatusString(byte compStatusBit, string langCol, SQLiteConnection con)
        {
            string retVal = string.Empty;

            SQLiteCommand cmd = null;

            try
            {
				string sqlCmd = string.Format("SELECT key_deviceString.{0} AS string FROM enum " +
                                              "LEFT OUTER JOIN deviceString enum_deviceString ON enum.enum_deviceString_id = enum_deviceString.id " +
                                              "LEFT OUTER JOIN deviceString key_deviceString ON enum.key_deviceString_id = key_deviceString.id " +
                                              "WHERE (enum_deviceString.english = 'HEPI Warning') AND (enum.enum_value = {1})", QuoteIdentifier(langCol), compStatusBit);

                cmd = new SQLiteCommand(sqlCmd);
                cmd.Connection = con;

                object stringVal = null;
                stringVal = cmd.ExecuteScalar();

                if (stringVal != null)
                {
                    retVal = stringVal.ToString();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }


        /// <summary>
        /// Same query shape again, with the diagnostic code matched as enum_value under its own
        /// enum name.
        /// </summary>
        internal static string GetDiagCodeString(byte diagCode, string langCol, SQLiteConnection con)
        {
            string retVal = string.Empty;

            SQLiteCommand cmd = null;

            try
            {
				string sqlCmd = string.Format("SELECT key_deviceString.{0} AS string FROM enum " +
                                              "LEFT OUTER JOIN deviceString enum_deviceString ON enum.enum_deviceString_id = enum_deviceString.id " +
                                              "LEFT OUTER JOIN deviceString key_deviceString ON enum.key_deviceString_id = key_deviceString.id " +
                                              "WHERE (enum_deviceString.english = 'HEPI Diagnostic Code') AND (enum.enum_value = {1})", QuoteIdentifier(langCol), diagCode);

                cmd = new SQLiteCommand(sqlCmd);
                cmd.Connection = con;

                object stringVal = null;
                stringVal = cmd.ExecuteScalar();

                if (stringVal != null)
                {
                    retVal = stringVal.ToString();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }


        /// <summary>
        /// The LEFT JOIN still returns a row for a family without a name string. Its NULL value
        /// then becomes an empty string through DBNull.ToString().
        /// </summary>
        internal static string GetDeviceFamilyName(byte devFamily, string langCol, SQLiteConnection con)
        {
            string retVal = string.Empty;

            SQLiteCommand cmd = null;

            try
            {
				string sqlCmd = string.Format("SELECT familyName.{0} AS familyName FROM deviceFamily " +
                                            "LEFT JOIN deviceString AS familyName ON familyName.id = deviceFamily.name_deviceString_id " +
                                            "WHERE deviceFamily.id = {1}", QuoteIdentifier(langCol), devFamily);

                cmd = new SQLiteCommand(sqlCmd);
                cmd.Connection = con;

                object stringVal = null;
                stringVal = cmd.ExecuteScalar();

                if (stringVal != null)
                {
                    retVal = stringVal.ToString();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Given the string ID and the table the string is to be retrieved
        /// form this simply retrieves that string (if one is found) and returns
        /// it.  If none is found an empty string is returned as a default.
        /// </summary>
        /// <param name="stringID"></param>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        private static string GetStringFromTable(ushort stringID, string tableName, string columnName, SQLiteConnection con)
        {
            string retVal = string.Empty;

            SQLiteCommand cmd = null;

            try
            {
				// Both identifiers are bracket-quoted; the id is written in as a quoted literal.
				string sqlCmd = string.Format("SELECT {0} FROM {1} WHERE id='{2}'", QuoteIdentifier(columnName), QuoteIdentifier(tableName), stringID);


                cmd = new SQLiteCommand(sqlCmd);
                cmd.Connection = con;

                object stringVal = null;

                stringVal = cmd.ExecuteScalar();

                if (stringVal != null)
                {
                    retVal = stringVal.ToString();
                }
            }
            catch (Exception)
            {
            }

            return retVal;
        }

        /// <summary>
        /// Private routine for loading the strings file into the system cache. Calls are made from the
        /// load strings method to load individual string types
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="con"></param>
        /// <returns></returns>
        private static int LoadSystemStrings(string columnName, SQLiteConnection con)
        {
            // Counts rows added; the loop stops at the first failure, so the count tells how far
            // loading got.
            int ret = 0;

            SQLiteCommand cmd = null;

            try
            {

                string sqlCmd = string.Format("SELECT id, {0} FROM SystemString", QuoteIdentifier(columnName));
                cmd = new SQLiteCommand(sqlCmd); 
                cmd.Connection = con;

                SQLiteDataReader rdr = cmd.ExecuteReader(); 

                while (rdr.Read())
                {
                    // GetInt32 requires the id to fit in an int. GetValue is used for the text so
                    // a NULL cell can be detected before casting.
                    int stringID = rdr.GetInt32(0); 

                    object objVal = rdr.GetValue(1); 

                    string strVal = ""; 
                    // NULL text is stored as an empty string rather than a missing key, so
                    // GetSystemString returns "" for it, not the not-found message.
                    if (objVal != DBNull.Value) 
                    {
                        strVal = (string)objVal; 
                    }

                    // Add throws on a duplicate id. The catch then ends loading, and the strings
                    // added before that point are kept.
                    systemStrings.Add(stringID, strVal);

                    ret++;
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

        /// <summary>
        /// Returns labels whose position in the collection equals their enum_value. Rows are sorted
        /// by enum_value and each is inserted at that index, so the values must run 0, 1, 2 with no
        /// gap. For example, values 0, 1, 3 insert at 0 and 1, then Insert(3) on a two-item
        /// collection throws, and the catch returns only the first two. A NULL label makes
        /// GetString throw in the same way.
        /// </summary>
        public static ObservableCollection<string> LoadLanguageStringsEnum(int langEnumID, string columnName, SQLiteConnection con)
        {
            ObservableCollection<string> collection = new ObservableCollection<string>();

            try
            {
                // langEnumID is matched against enum_deviceString_id, the id of the enum's own
                // name string.
                string sqlCmd = string.Format("select enum.enum_value, deviceString.{0} from enum inner join devicestring on devicestring.id = enum.key_deviceString_id where enum.enum_deviceString_id = {1} order by enum.enum_value", QuoteIdentifier(columnName), langEnumID);

                SQLiteCommand cmd = new SQLiteCommand(sqlCmd);
                cmd.Connection = con;

                SQLiteDataReader rdr = cmd.ExecuteReader();

                while (rdr.Read())
                {
                    collection.Insert(rdr.GetInt32(0), rdr.GetString(1));
                }
            }
            catch (Exception)
            {
            }

            return collection;
        }

        /// <summary>
        /// Executes SELECT * only to read the result's schema; names come from the reader without
        /// any row being read. Returns null if the query fails.
        /// </summary>
        private static string[] GetTableColumnNames(SQLiteConnection con, string tableName)
        {
            string[] cols = null;

            try
            {
                string queryStr = string.Format("SELECT * FROM {0}", QuoteIdentifier(tableName));
                SQLiteCommand cmd = new SQLiteCommand(queryStr);
                cmd.Connection = con;

                SQLiteDataReader rdr = cmd.ExecuteReader();

                cols = new string[rdr.FieldCount];

                for (int i = 0; i < rdr.FieldCount; ++i)
                {
                    cols[i] = rdr.GetName(i); 
                }

            }
            catch (Exception)
            {
            }

            return cols;
        }

        /// <summary>
        /// Skips index 0 on the basis that the first column is id, so Parser's dbLangCol counts
        /// from the second column. With columns id, english, X, english is at 0 and X at 1. A null
        /// result from GetTableColumnNames makes colList.Length throw here, outside any catch.
        /// </summary>
        public static ObservableCollection<string> GetLanguageColNames(SQLiteConnection con)
        {
            string tableName = Parser.DBDeviceStringTableName;
            string[] colList = GetTableColumnNames(con, tableName);
            ObservableCollection<string> langColNames = new ObservableCollection<string>();

            for (int i = 1; i < colList.Length; ++i) //skip the first col or "id"
            {
                langColNames.Add(colList[i]);
            }

            return langColNames;
        }

        /// <summary>
        /// Same loading rules as LoadSystemStrings: NULL text becomes "" and a duplicate id stops
        /// loading. SQLite matches table names without regard to case, so DeviceString here names
        /// the same table as devicestring and deviceString elsewhere.
        /// </summary>
        private static int LoadDeviceStrings(string columnName, SQLiteConnection con)
        {
            int ret = 0;

            SQLiteCommand cmd = null;

            try
            {

                string sqlCmd = string.Format("SELECT id, {0} FROM DeviceString", QuoteIdentifier(columnName));
                cmd = new SQLiteCommand(sqlCmd); 
                cmd.Connection = con;

                SQLiteDataReader rdr = cmd.ExecuteReader(); 

                while (rdr.Read())
                {
                    int stringID = rdr.GetInt32(0); 

                    object objVal = rdr.GetValue(1); 

                    string strVal = ""; 
                    if (objVal != DBNull.Value) 
                    {
                        strVal = (string)objVal; 
                    }

                    deviceStrings.Add(stringID, strVal);

                    ret++;
                }
            }
            catch (Exception)
            {
            }

            return ret;
        }

    }
}
