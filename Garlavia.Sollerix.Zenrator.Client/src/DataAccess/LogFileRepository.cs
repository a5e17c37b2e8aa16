using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.Settings;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// A log file that was opened before, as the start screen lists it.
    /// </summary>
    public class OpenedLogFileViewModel
    {
        public OpenedLogFileViewModel(string logPath, DateTime lastOpened)
        {
            LogPath = logPath;
            LastOpened = lastOpened;
        }

        public string LogPath { get; private set; }
        public DateTime LastOpened { get; private set; }
        public string FileName { get { return Path.GetFileName(LogPath); } }

        public override string ToString()
        {
            return FileName;
        }
    }

    /// <summary>
    /// The log files: the recently opened ones (table tRecentLogFiles of the client database) and
    /// the one set up on the connected device.
    /// </summary>
    public static class LogFileRepository
    {
        /// <summary>
        /// Records that the log file was opened now.
        /// </summary>
        public static void LogOpened(string path)
        {
            SQLiteConnection con = null;
            try
            {
                con = new SQLiteConnection(GlobalSettings.Instance.DefaultConnectionString);
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "INSERT OR REPLACE INTO tRecentLogFiles (FilePath, LastOpened) VALUES (?,?)";
                    cmd.Parameters.Add(new SQLiteParameter { Value = Path.GetFullPath(path) });
                    cmd.Parameters.Add(new SQLiteParameter { Value = DateTime.Now.Ticks });
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (con != null && con.State == System.Data.ConnectionState.Open)
                    con.Close();
            }
        }

        /// <summary>
        /// The most recently opened log files that still exist, newest first, at most count.
        /// </summary>
        public static IEnumerable<OpenedLogFileViewModel> GetRecentlyOpenedLogFiles(int count)
        {
            List<OpenedLogFileViewModel> retList = new List<OpenedLogFileViewModel>();
            SQLiteConnection con = null;
            SQLiteDataReader reader = null;
            try
            {
                con = new SQLiteConnection(GlobalSettings.Instance.DefaultConnectionString);
                con.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT FilePath, LastOpened FROM tRecentLogFiles ORDER BY LastOpened DESC", con);
                reader = cmd.ExecuteReader();
                while (reader.Read() && retList.Count < count)
                {
                    string path = (string)reader["FilePath"];
                    if (File.Exists(path))
                        retList.Add(new OpenedLogFileViewModel(path, new DateTime((long)reader["LastOpened"])));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (reader != null)
                    reader.Close();
                if (con != null && con.State == System.Data.ConnectionState.Open)
                    con.Close();
            }
            return retList;
        }

        /// <summary>
        /// The log set up on the connected device, with its details, or null when it has none.
        /// It is kept as GlobalSettings.CurrentLog.
        /// </summary>
        public static LogFile GetCurrentLogFile()
        {
            HEPICom hepiCom = GlobalSettings.Instance.HepiCom;
            if (hepiCom == null || !GlobalSettings.Instance.IsConnectedToDevice)
                return null;

            LogFile log = new LogFile();
            hepiCom.GetActiveLogStatus(ref log);
            if (log.Status == LogStatusEnum.None)
                log = null;
            else
                hepiCom.GetCurrentLogFileWithDetails(ref log);
            GlobalSettings.Instance.CurrentLog = log;
            return log;
        }
    }
}
