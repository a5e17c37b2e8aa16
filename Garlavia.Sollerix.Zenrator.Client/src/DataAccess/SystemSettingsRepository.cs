using System;
using System.Data.SQLite;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Code;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Settings are text values in tSystemSettings, looked up by Key.
    /// </summary>
    public class SystemSettingsRepository
    {
        #region PublicMethods
        public static string GetKeyValue(string key)
        {
            object objVal = null;
            SQLiteConnection con = null;
            SQLiteCommand cmd = null;
            // The result is an empty string for a missing key, a NULL value, an empty stored value
            // or a failed query, so callers cannot tell these apart.
            string retVal = string.Empty;
            
            try
            {
                //create connection and open
                string connectionString = GlobalSettings.Instance.DefaultConnectionString;
                con = new SQLiteConnection(connectionString);
                con.Open();

                string sql = "SELECT Value FROM tSystemSettings WHERE Key=@key";
                cmd = new SQLiteCommand(sql);
                cmd.Parameters.Add("@key", System.Data.DbType.String).Value = key;
                cmd.Connection = con;

                objVal = cmd.ExecuteScalar();
                if (objVal == null)
                {
                    retVal = string.Empty;
                }
                else
                {
                    retVal = objVal.ToString();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (con != null && con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                    con.Dispose();
                    cmd.Dispose();
                    //SQLite.cs in the sample code uses PooledConnection.cs provided by the System.Data.Sqlite
                    //here: http://sf.net/p/sqlite-dotnet2/source/HEAD/tree/trunk/System.Data.SQLite/ , and the connection
                    //pooling means that when you call Dispose it doesn't close since it is being pooled, so you have to call GC.
                    GC.Collect();
                }
            }
            return retVal;
        }

        /// <summary>
        /// Method to check if key already exists
        /// </summary>
        /// <param name="key"></param>
        /// <returns>bool true if key already exists</returns>
        public static bool DoesKeyExist(string key)
        {
            object objVal = null;
            SQLiteConnection con = null;
            SQLiteCommand cmd = null;
            // exists starts true, so a failed query reports the key as existing.
            bool exists = true;
            try
            {
                //create connection and open
                string connectionString = GlobalSettings.Instance.DefaultConnectionString;
                con = new SQLiteConnection(connectionString);
                con.Open();

                cmd = new SQLiteCommand();
                cmd.CommandText = "SELECT Value FROM tSystemSettings WHERE Key=@key";
                cmd.Parameters.Add("@key", System.Data.DbType.String).Value = key;
                cmd.Connection = con;
                objVal = cmd.ExecuteScalar();
                if (objVal == null)
                {
                    exists = false;
                }
                else
                {
                    exists = true;
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (con != null && con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                    con.Dispose();
                    cmd.Dispose();
                    //SQLite.cs in the sample code uses PooledConnection.cs provided by the System.Data.Sqlite
                    //here: http://sf.net/p/sqlite-dotnet2/source/HEAD/tree/trunk/System.Data.SQLite/ , and the connection
                    //pooling means that when you call Dispose it doesn't close since it is being pooled, so you have to call GC.
                    GC.Collect();
                }
            }
            return exists;
        }

        public static bool GetBoolValue(string key)
        {
            // A missing key gives false. Any stored text other than "True" or "False"
            // (case-insensitive) makes bool.Parse throw, and so does the empty string GetKeyValue
            // returns on error.
            return DoesKeyExist(key) && bool.Parse(GetKeyValue(key));
        }

        /// <summary>
        /// val is returned unchanged whether or not the save succeeded.
        /// </summary>
        public static object SaveKeyValPair(string key, object val)
        {

            SQLiteDataReader reader = null;
            SQLiteConnection con = null;
            try
            {
                //create connection and open
                string connectionString = GlobalSettings.Instance.DefaultConnectionString;
                con = new SQLiteConnection(connectionString);
                con.Open();

                string sql = string.Empty;

                // DoesKeyExist opens a separate connection. If it fails, it reports true and an
                // UPDATE is attempted, which changes nothing for a missing key.
                if (DoesKeyExist(key))
                {
                    using (SQLiteTransaction trans = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            // Value comes before Key here, while the INSERT below binds Key before
                            // Value. The Add order follows each statement.
                            sql = "UPDATE tSystemSettings Set Value = ? WHERE Key = ?";
                            cmd.CommandText = sql;

                            SQLiteParameter valParameter = cmd.CreateParameter();
                            SQLiteParameter keyParameter = cmd.CreateParameter();
                            
                            cmd.Parameters.Add(valParameter);
                            cmd.Parameters.Add(keyParameter);
                            
                            valParameter.Value = val is bool ? val.ToString() : val; // a bool is kept as "True"/"False", which GetBoolValue reads
                            keyParameter.Value = key;
                            
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                }
                else
                {
                    using (SQLiteTransaction trans = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            sql = "INSERT INTO tSystemSettings (Key, Value) VALUES (?,?)";
                            cmd.CommandText = sql;

                            SQLiteParameter keyParameter = cmd.CreateParameter();
                            SQLiteParameter valParameter = cmd.CreateParameter();

                            cmd.Parameters.Add(keyParameter);
                            cmd.Parameters.Add(valParameter);

                            keyParameter.Value = key;
                            valParameter.Value = val is bool ? val.ToString() : val; // a bool is kept as "True"/"False", which GetBoolValue reads

                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (con != null && con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
            return val;
        }

        /// <summary>
        /// Once a password is stored, only a non-empty string whose hash matches passes. With none
        /// stored, only the empty string passes: "" gives true and "abc" gives false. A null
        /// password is always refused.
        /// </summary>
        public static bool ValidatePassword(string password)
        {
            //If password is null do not allow login
            if (password == null)
            {
                return false;
            }
            //Check if password is stored in database
            else if (DoesKeyExist("Password"))
            {
                //password exists in database check if password provided is valid
                if (String.IsNullOrEmpty(password))
                {
                    return false; //return if password is empty
                }
                else
                {
                    string savedPassword = GetKeyValue("Password");
                    // The stored value is the output of Utility.HashString, written by
                    // ChangePassword, and it is compared as text with ordinal equality.
                    if (savedPassword == Utility.HashString(password))
                        return true;
                    else
                        return false;
                }
            }
            else //no password found in database check if password provided is valid
            {
                if (String.IsNullOrEmpty(password))
                {
                    return true; //return true if password is empty
                }
                else
                {
                    return false;
                }
            }
        }

        public static void ChangePassword(string password)
        {
            // An empty password is ignored silently, so this method never clears a stored
            // password.
            if(String.IsNullOrEmpty(password))
            {
                return; // can not save empty password
            }
            else
            {
                SaveKeyValPair("Password", Utility.HashString(password));
            }
        }
        #endregion
    }
}
