/*
 * Records, for each parameter group, whether it is shown in a grid and in a graph, using one of
 * two SQLite tables chosen by the depthProfile flag: the time-series table when false and the
 * depth-profile table when true. Each row holds ParameterGroup plus a Grid flag and a Graph flag.
 * Every method opens its own connection from the default connection string in GlobalSettings and
 * closes it in finally, so calls share no connection or transaction. Errors are shown in a message
 * box and swallowed, so callers never see an exception. AddToTable and AddToGraph insert a row
 * with both flags off when the group is missing, then switch on one flag.
 */
using System;
using System.Data.SQLite;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    public class DisplayedParametersRepository
    {
        #region Public functions

        /// <summary>
        /// True only when a row for paramGroup has Grid set, since ExecuteScalar returns null when
        /// the query finds no row. If opening or querying throws, the message is shown and the
        /// initial value true is returned.
        /// </summary>
        public static bool ShowOnTable(UInt16 paramGroup, bool depthProfile)
        {
            Object result = null;
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            bool show = true;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                comm = new SQLiteCommand();
                if (!depthProfile)
                    comm.CommandText = "SELECT ParameterGroup FROM tDisplayedTimeSeriesParameters WHERE ParameterGroup=@paramGroup AND Grid=@grid";
                else
                    comm.CommandText = "SELECT ParameterGroup FROM tDisplayedDepthProfileParameters WHERE ParameterGroup=@paramGroup AND Grid=@grid";
                // Parameters are bound by name, so the group number and flag reach SQLite as
                // values rather than as text inside the query.
                comm.Parameters.Add("@paramGroup", System.Data.DbType.UInt16).Value = paramGroup;
                comm.Parameters.Add("@grid", System.Data.DbType.Boolean).Value = true;
                comm.Connection = conn;
                result = comm.ExecuteScalar();
                if (result == null)
                    show = false;
                else
                    show = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Closes only a connection that reached Open; if the constructor throws, conn
                // stays null and nothing is closed.
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
            return show;
        }

        /// <summary>
        /// The same lookup as ShowOnTable but on the Graph column; it also returns true when an
        /// exception is caught.
        /// </summary>
        public static bool ShowOnGraph(UInt16 paramGroup, bool depthProfile)
        {
            Object result = null;
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            bool show = true;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                comm = new SQLiteCommand();
                if (!depthProfile)
                    comm.CommandText = "SELECT ParameterGroup FROM tDisplayedTimeSeriesParameters WHERE ParameterGroup=@paramGroup AND Graph=@graph";
                else
                    comm.CommandText = "SELECT ParameterGroup FROM tDisplayedDepthProfileParameters WHERE ParameterGroup=@paramGroup AND Graph=@graph";
                comm.Parameters.Add("@paramGroup", System.Data.DbType.UInt16).Value = paramGroup;
                comm.Parameters.Add("@graph", System.Data.DbType.Boolean).Value = true;
                comm.Connection = conn;
                result = comm.ExecuteScalar();
                if (result == null)
                    show = false;
                else
                    show = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
            return show;
        }

        /// <summary>
        /// Turns Grid off on every row of the chosen table without deleting any rows, so later
        /// AddToTable calls find those groups present and only update them.
        /// </summary>
        public static void ClearTable(bool depthProfile)
        {
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                String commandText;
                if (!depthProfile)
                    commandText = "UPDATE tDisplayedTimeSeriesParameters Set Grid=0";
                else
                    commandText = "UPDATE tDisplayedDepthProfileParameters Set Grid=0";

                comm = new SQLiteCommand(commandText);
                comm.Connection = conn;
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Graph counterpart of ClearTable; Grid values are left untouched.
        /// </summary>
        public static void ClearGraph(bool depthProfile)
        {
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                String commandText;
                if (!depthProfile)
                    commandText = "UPDATE tDisplayedTimeSeriesParameters Set Graph=0";
                else
                    commandText = "UPDATE tDisplayedDepthProfileParameters Set Graph=0";
                
                comm = new SQLiteCommand(commandText);
                comm.Connection = conn;
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// The order matters because SetOnTable is an UPDATE, which changes nothing when the row is
        /// missing, so the row must be inserted first. The check, insert and update run one after
        /// another on three separate connections. DoesParamGroupExist reports true after an error,
        /// and in that case no insert is tried.
        /// </summary>
        public static void AddToTable(UInt16 paramGroup, bool depthProfile)
        {
            if (!DoesParamGroupExist(paramGroup, depthProfile))
            {
                AddParameterGroup(paramGroup, depthProfile);
            }

            SetOnTable(paramGroup, true, depthProfile);
        }

        /// <summary>
        /// The same sequence as AddToTable but setting the Graph flag; a group first added here
        /// starts with Grid off.
        /// </summary>
        public static void AddToGraph(UInt16 paramGroup, bool depthProfile)
        {
            if (!DoesParamGroupExist(paramGroup, depthProfile))
            {
                AddParameterGroup(paramGroup, depthProfile);
            }

            SetOnGraph(paramGroup, true, depthProfile);
        }

        #endregion

        #region Private functions
        /// <summary>
        /// Inserts one row with both flags false, and the caller then turns one of them on.
        /// </summary>
        private static void AddParameterGroup(UInt16 paramGroup, bool depthProfile)
        {
            SQLiteConnection conn = null;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                // If ExecuteNonQuery throws, the transaction is disposed without Commit, so the
                // insert is rolled back before the catch shows the message.
                using (SQLiteTransaction transaction = conn.BeginTransaction())
                {
                    using (SQLiteCommand tagMatchCommand = conn.CreateCommand())
                    {
                        if (!depthProfile)
                            tagMatchCommand.CommandText = "INSERT INTO tDisplayedTimeSeriesParameters (ParameterGroup, Grid, Graph) VALUES (?,?,?)";
                        else
                            tagMatchCommand.CommandText = "INSERT INTO tDisplayedDepthProfileParameters (ParameterGroup, Grid, Graph) VALUES (?,?,?)";

                        // The ? placeholders are positional, so the order of the Add calls below
                        // must match the column order ParameterGroup, Grid, Graph.
                        SQLiteParameter paramGroupSqlParam = tagMatchCommand.CreateParameter();
                        SQLiteParameter gridSqlParameter = tagMatchCommand.CreateParameter();
                        SQLiteParameter graphSqlParameter = tagMatchCommand.CreateParameter();
                        tagMatchCommand.Parameters.Add(paramGroupSqlParam);
                        tagMatchCommand.Parameters.Add(gridSqlParameter);
                        tagMatchCommand.Parameters.Add(graphSqlParameter);

                        paramGroupSqlParam.Value = paramGroup;
                        gridSqlParameter.Value = false;
                        graphSqlParameter.Value = false;
                        tagMatchCommand.ExecuteNonQuery();
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Sets Grid to show on the group's row and changes no row when the group is absent. Within
        /// this class it is only called with true.
        /// </summary>
        private static void SetOnTable(UInt16 paramGroup, bool show, bool depthProfile)
        {
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                comm = new SQLiteCommand();
                if (!depthProfile)
                    comm.CommandText = "UPDATE tDisplayedTimeSeriesParameters Set Grid=@grid WHERE ParameterGroup=@paramGroup";
                else
                    comm.CommandText = "UPDATE tDisplayedDepthProfileParameters Set Grid=@grid WHERE ParameterGroup=@paramGroup";
                comm.Parameters.Add("@paramGroup", System.Data.DbType.UInt16).Value = paramGroup;
                comm.Parameters.Add("@grid", System.Data.DbType.Boolean).Value = show;
                comm.Connection = conn;
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Graph counterpart of SetOnTable; within this class it is also only called with true.
        /// </summary>
        private static void SetOnGraph(UInt16 paramGroup, bool show, bool depthProfile)
        {
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                comm = new SQLiteCommand();
                if (!depthProfile)
                    comm.CommandText = "UPDATE tDisplayedTimeSeriesParameters Set Graph=@graph WHERE ParameterGroup=@paramGroup";
                else
                    comm.CommandText = "UPDATE tDisplayedDepthProfileParameters Set Graph=@graph WHERE ParameterGroup=@paramGroup";
                comm.Parameters.Add("@paramGroup", System.Data.DbType.UInt16).Value = paramGroup;
                comm.Parameters.Add("@graph", System.Data.DbType.Boolean).Value = show;
                comm.Connection = conn;
                comm.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
        }

        /// <summary>
        /// Any row for the group counts, whatever its flags. Because exists starts as true, an
        /// exception makes the group look present.
        /// </summary>
        private static bool DoesParamGroupExist(UInt16 paramGroup, bool depthProfile)
        {
            Object result = null;
            SQLiteConnection conn = null;
            SQLiteCommand comm = null;
            bool exists = true;
            try
            {
                String connectionString = GlobalSettings.Instance.DefaultConnectionString;
                conn = new SQLiteConnection(connectionString);
                conn.Open();

                comm = new SQLiteCommand();
                if (!depthProfile)
                    comm.CommandText = "SELECT ParameterGroup FROM tDisplayedTimeSeriesParameters WHERE ParameterGroup=@paramGroup";
                else
                    comm.CommandText = "SELECT ParameterGroup FROM tDisplayedDepthProfileParameters WHERE ParameterGroup=@paramGroup";
                comm.Parameters.Add("@paramGroup", System.Data.DbType.UInt16).Value = paramGroup;
                comm.Connection = conn;
                result = comm.ExecuteScalar();
                if (result == null)
                    exists = false;
                else
                    exists = true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == System.Data.ConnectionState.Open)
                    conn.Close();
            }
            return exists;
        }
        #endregion
    }
}
