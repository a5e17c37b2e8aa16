/*
 * Reads and writes per-parameter stability-check settings in one of two SQLite tables, chosen by
 * the depthProfile flag: tDepthProfileStabilityCheck when it is true, tRealtimeStabilityCheck when
 * it is false. GetStabilityCheck turns the first matching row into a StabilityCheck, or returns
 * null. SaveStabilityCheck first calls DoesStabilityCheckExist, which uses a connection of its
 * own, and then runs either an UPDATE or an INSERT in a transaction. Each method opens and closes
 * its own connection from the global default connection string, and shows exceptions in a message
 * box instead of passing them on.
 */
using System;
using System.Data.SQLite;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    public class StabilityCheckRepository
    {
        #region PublicMethods
        /// <summary>
        /// Returns null when no row matches and also when any step fails, so callers must handle
        /// null. For example, paramID 7 with depthProfile true reads the
        /// tDepthProfileStabilityCheck row whose ParameterID is 7.
        /// </summary>
        public static StabilityCheck GetStabilityCheck(ushort paramID, bool depthProfile)
        { 
            StabilityCheck retSC = null;
            SQLiteDataReader reader = null;
            SQLiteConnection con = null;
            SQLiteCommand cmd = null;
            string sql = string.Empty;

            try
            {
                //create connection and open
                string connectionString = GlobalSettings.Instance.DefaultConnectionString;
                con = new SQLiteConnection(connectionString);
                con.Open();

                if (depthProfile)
                {
                    sql = "SELECT MaxDelta, Samples, Units, Enabled, UsePercent FROM tDepthProfileStabilityCheck WHERE ParameterID=" + paramID;
                }
                else
                {
                    sql = "SELECT MaxDelta, Samples, Units, Enabled, UsePercent FROM tRealtimeStabilityCheck WHERE ParameterID=" + paramID;
                }
                cmd = new SQLiteCommand(sql);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                // Only the first row is used, even if several rows share the ParameterID.
                if (reader.Read())
                {
                    // These are direct unboxing casts, so the reader must return exactly double,
                    // int, string and bool for these columns. Any other boxed type, or a NULL,
                    // throws InvalidCastException, which the catch turns into a message box and a
                    // null result.
                    retSC = StabilityCheck.CreateStabilityCheck(paramID, (double)reader["MaxDelta"], (int)reader["Samples"], (string)reader["Units"],
                        (bool)reader["Enabled"], (bool)reader["UsePercent"]);
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // The reader is closed before its connection. The finally block runs both after
                // success and after a caught error.
                if (reader != null)
                {
                    reader.Close();
                }
                if (con != null && con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
           
            return retSC;
        }

        /// <summary>
        /// Saves the settings keyed on ParameterID: the existing row is updated, or a new one is
        /// inserted, in the table that depthProfile selects.
        /// </summary>
        public static void SaveStabilityCheck(StabilityCheck stabilityCheck, bool depthProfile)
        {
            SQLiteConnection con = null;
            try
            {
                //create connection and open
                string connectionString = GlobalSettings.Instance.DefaultConnectionString;
                con = new SQLiteConnection(connectionString);
                con.Open();

                string sql = string.Empty;

                // The existence check opens a second connection and finishes before this
                // connection starts its transaction. If that check fails, it shows its own message
                // and returns false, which leads into the INSERT branch.
                if (DoesStabilityCheckExist(stabilityCheck.ParameterID,depthProfile))
                {
                    using (SQLiteTransaction trans = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            if (depthProfile)
                            {
                                // ParameterID is written into the SQL text directly. The five ?
                                // placeholders are filled by position from the parameters added
                                // below.
                                sql = "UPDATE tDepthProfileStabilityCheck Set MaxDelta = ?, Samples = ?, Units = ?, Enabled = ?, UsePercent = ? WHERE ParameterID=" + stabilityCheck.ParameterID;
                            }
                            else
                            {
                                sql = "UPDATE tRealtimeStabilityCheck Set MaxDelta = ?, Samples = ?, Units = ?, Enabled = ?, UsePercent = ? WHERE ParameterID=" + stabilityCheck.ParameterID;
                            }
                            cmd.CommandText = sql;

                            SQLiteParameter maxDelta = cmd.CreateParameter();
                            SQLiteParameter samples = cmd.CreateParameter();
                            SQLiteParameter units = cmd.CreateParameter();
                            SQLiteParameter enabled = cmd.CreateParameter();
                            SQLiteParameter usePercent = cmd.CreateParameter();

                            // The placeholders are unnamed, so the Add order must match the SET
                            // list: MaxDelta, Samples, Units, Enabled, UsePercent. The values can
                            // be set after Add because they are read only when the command
                            // executes.
                            cmd.Parameters.Add(maxDelta);
                            cmd.Parameters.Add(samples);
                            cmd.Parameters.Add(units);
                            cmd.Parameters.Add(enabled);
                            cmd.Parameters.Add(usePercent);

                            maxDelta.Value = stabilityCheck.MaxDelta;
                            samples.Value = stabilityCheck.Samples;
                            units.Value = stabilityCheck.Units;
                            enabled.Value = stabilityCheck.Enabled;
                            usePercent.Value = stabilityCheck.UsePercent;

                            cmd.ExecuteNonQuery();
                        }
                        // Commit is reached only if ExecuteNonQuery did not throw. Otherwise the
                        // using block disposes the uncommitted transaction, which rolls it back.
                        trans.Commit();
                    }
                }
                else
                {
                    using (SQLiteTransaction trans = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            if (depthProfile)
                            {
                                // Six placeholders here, with ParameterID first, so this path
                                // binds one more value than the UPDATE path.
                                sql = "INSERT INTO tDepthProfileStabilityCheck (ParameterID, MaxDelta, Samples, Units, Enabled, UsePercent) VALUES (?,?,?,?,?,?)";
                            }
                            else
                            {
                                sql = "INSERT INTO tRealtimeStabilityCheck (ParameterID, MaxDelta, Samples, Units, Enabled, UsePercent) VALUES (?,?,?,?,?,?)";
                            }
                            cmd.CommandText = sql;

                            SQLiteParameter paramID = cmd.CreateParameter();
                            SQLiteParameter maxDelta = cmd.CreateParameter();
                            SQLiteParameter samples = cmd.CreateParameter();
                            SQLiteParameter units = cmd.CreateParameter();
                            SQLiteParameter enabled = cmd.CreateParameter();
                            SQLiteParameter usePercent = cmd.CreateParameter();

                            // The Add order follows the column list: ParameterID, MaxDelta,
                            // Samples, Units, Enabled, UsePercent.
                            cmd.Parameters.Add(paramID);
                            cmd.Parameters.Add(maxDelta);
                            cmd.Parameters.Add(samples);
                            cmd.Parameters.Add(units);
                            cmd.Parameters.Add(enabled);
                            cmd.Parameters.Add(usePercent);

                            paramID.Value = stabilityCheck.ParameterID;
                            maxDelta.Value = stabilityCheck.MaxDelta;
                            samples.Value = stabilityCheck.Samples;
                            units.Value = stabilityCheck.Units;
                            enabled.Value = stabilityCheck.Enabled;
                            usePercent.Value = stabilityCheck.UsePercent;

                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in either branch only shows the message, and the method returns
                // normally.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (con != null && con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
        }
        #endregion 

        #region PrivateMethods
        /// <summary>
        /// Method to check if stability check already exists
        /// </summary>
        /// <param name="parameterID"></param>
        /// <param name="depthProfile"></param>
        /// <returns>bool true if stability check already exists</returns>
        private static bool DoesStabilityCheckExist(long parameterID, bool depthProfile)
        {
            object objVal = null;
            SQLiteConnection con = null;
            SQLiteCommand cmd = null;
            bool exists = false;
            try
            {
                //create connection and open
                string connectionString = GlobalSettings.Instance.DefaultConnectionString;
                con = new SQLiteConnection(connectionString);
                con.Open();

                cmd = new SQLiteCommand();
                if (depthProfile)
                {
                    // Selecting one column is enough here because only the presence of a row
                    // matters.
                    cmd.CommandText = "SELECT MaxDelta FROM tDepthProfileStabilityCheck WHERE ParameterID=@key";
                }
                else
                {
                    cmd.CommandText = "SELECT MaxDelta FROM tRealtimeStabilityCheck WHERE ParameterID=@key";
                }
                cmd.Parameters.Add("@key", System.Data.DbType.Int64).Value = parameterID;
                cmd.Connection = con;
                // ExecuteScalar returns null when no row matches. A row whose MaxDelta is NULL
                // comes back as DBNull.Value, not null, so that row still counts as existing.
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
                // After an error, exists keeps its initial false.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (con != null && con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                }
            }
            return exists;
        }
        #endregion
    }
}
