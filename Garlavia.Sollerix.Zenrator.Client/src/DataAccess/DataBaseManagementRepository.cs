/*
 * Creates a new SQLite database file at the given path and builds its schema by running a script
 * stored as a WPF application resource, inside one transaction. Errors are shown in a message box
 * and are not thrown, so the caller gets no sign of failure.
 */
using System;
using System.Data.SQLite;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using System.Windows;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    public class DataBaseManagementRepository
    {
        #region PublicMethods
        public static void CreateProject(string path)
        {
            SQLiteConnection con = null;
            try
            {
                SQLiteConnectionStringBuilder builder = new SQLiteConnectionStringBuilder(GlobalSettings.Instance.DefaultConnectionString);
                // Only the data source is replaced, so the other options of the default connection
                // string still apply to the new file.
                builder.DataSource = path;
                con = new SQLiteConnection(builder.ConnectionString);
                con.Open();
                using (SQLiteTransaction trans = con.BeginTransaction())
                {
                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        // The whole script runs as a single command; if the resource key is
                        // missing, FindResource throws and the catch below reports it.
                        cmd.CommandText = Application.Current.FindResource("CreateDatabaseScript") as string;
                        cmd.ExecuteNonQuery();
                    }
                    trans.Commit();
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
                }
            }

        }
        #endregion 
    }
}
