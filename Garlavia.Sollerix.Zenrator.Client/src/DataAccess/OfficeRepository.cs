/*
 * Keeps the rows of tOffices in an in-memory list that is sorted by name when loaded, and writes
 * each add, edit and delete through to SQLite. Names must be unique without regard to case,
 * checked against the list by OfficeNameLower before any write. Each database call opens and
 * closes its own connection. Errors are shown in a message box and are not rethrown. Add and
 * delete raise events that carry the new office or the removed ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Event arguments carrying the office that was added.
    /// </summary>
    public class OfficeAddedEventArgs : EventArgs
    {
        public OfficeAddedEventArgs(Office newOffice)
        {
            NewOffice = newOffice;
        }

        public Office NewOffice { get; private set; }
    }

    /// <summary>
    /// Event arguments carrying the ID of the office that was deleted.
    /// </summary>
    public class OfficeDeletedEventArgs : EventArgs
    {
        public OfficeDeletedEventArgs(long officeID)
        {
            OfficeID = officeID;
        }

        public long OfficeID { get; private set; }
    }

    /// <summary>
    /// The offices of table tOffices, held in memory and written through to the database.
    /// </summary>
    public class OfficeRepository
    {
        private List<Office> _offices;
        readonly string _cnnString;

        public OfficeRepository(string conString)
        {
            _cnnString = conString;
            _offices = LoadOffices();
        }

        public event EventHandler<OfficeAddedEventArgs> OfficeAdded;
        public event EventHandler<OfficeDeletedEventArgs> OfficeDeleted;

        /// <summary>
        /// Adds a new office unless one of the same name (ignoring case) is held already.
        /// </summary>
        public void AddOffice(Office office)
        {
            if (office == null)
                throw new ArgumentNullException("office");

            // A name that differs only in case counts as a duplicate, so "Main" is refused when
            // "MAIN" is already held.
            if (!_offices.Contains(office) && !_offices.Exists(x => x.OfficeNameLower == office.OfficeNameLower))
            {
                SQLiteConnection con = null;
                try
                {
                    con = new SQLiteConnection(_cnnString);
                    con.Open();
                    using (SQLiteTransaction trans = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            cmd.CommandText = "INSERT INTO tOffices (OfficeName, Detail) VALUES (?,?)";
                            cmd.Parameters.Add(new SQLiteParameter { Value = office.OfficeName });
                            cmd.Parameters.Add(new SQLiteParameter { Value = office.Detail });
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                    // LastInsertRowId is read on the same connection after the commit, which gives
                    // the ID just assigned to the new row.
                    office.ID = con.LastInsertRowId;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // On failure the office is not added to the list and no event is raised.
                    return;
                }
                finally
                {
                    if (con != null && con.State == System.Data.ConnectionState.Open)
                        con.Close();
                }
                // New offices are appended at the end, so the list is no longer in name order
                // until UpdateOffices reloads it.
                _offices.Add(office);
                if (OfficeAdded != null)
                    OfficeAdded(this, new OfficeAddedEventArgs(office));
            }
            else
            {
                string error_str = string.Format(UIStrings.OfficeID_OfficeIDAlreadyExists, office.OfficeName);
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Information, "", error_str);
            }
        }

        /// <summary>
        /// Saves the name and detail of an office held already (found by ID), unless another
        /// office has that name. Returns whether it was saved.
        /// </summary>
        public bool EditOffice(Office office)
        {
            bool result = false;
            if (office == null)
                throw new ArgumentNullException("office");

            // The office's own entry is excluded by its ID, so an office can keep its name or
            // change only the case of it.
            if (!_offices.Exists(x => x.ID != office.ID && x.OfficeNameLower == office.OfficeNameLower))
            {
                SQLiteConnection con = null;
                try
                {
                    con = new SQLiteConnection(_cnnString);
                    con.Open();
                    // This single update runs without a transaction. The in-memory list is not
                    // changed here.
                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        cmd.CommandText = "UPDATE tOffices SET OfficeName=?, Detail=? WHERE ID=?";
                        cmd.Parameters.Add(new SQLiteParameter { Value = office.OfficeName });
                        cmd.Parameters.Add(new SQLiteParameter { Value = office.Detail });
                        cmd.Parameters.Add(new SQLiteParameter { Value = office.ID });
                        cmd.ExecuteNonQuery();
                    }
                    result = true;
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
            else
            {
                string error_str = string.Format(UIStrings.OfficeID_OfficeIDAlreadyExists, office.OfficeName);
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Information, "", error_str);
            }
            // Returns false both when the name is taken and when the update throws.
            return result;
        }

        public void DeleteOffice(long officeID)
        {
            SQLiteConnection con = null;
            try
            {
                con = new SQLiteConnection(_cnnString);
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM tOffices WHERE ID=?";
                    cmd.Parameters.Add(new SQLiteParameter { Value = officeID });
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

            // The list entry is removed and the event is raised even if the database delete
            // failed, because the catch above only shows the error.
            _offices.RemoveAll(x => x.ID == officeID);
            if (OfficeDeleted != null)
                OfficeDeleted(this, new OfficeDeletedEventArgs(officeID));
        }

        public bool ContainsOffice(Office office)
        {
            if (office == null)
                throw new ArgumentNullException("office");
            return _offices.Contains(office);
        }

        public List<Office> GetOffices()
        {
            return new List<Office>(_offices);
        }

        /// <summary>
        /// Replaces the list with a fresh read from the database, which restores name order and
        /// drops anything that is not stored.
        /// </summary>
        public void UpdateOffices()
        {
            _offices = LoadOffices();
        }

        private List<Office> LoadOffices()
        {
            SQLiteConnection con = null;
            SQLiteDataReader reader = null;
            List<Office> retList = new List<Office>();
            try
            {
                con = new SQLiteConnection(_cnnString);
                con.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT ID, OfficeName, Detail FROM tOffices", con);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // Detail is read with "as string", so a NULL becomes null. OfficeName is cast
                    // directly, so a NULL name throws; the error is shown and the rows read so far
                    // are kept.
                    retList.Add(Office.CreateOffice((long)reader["ID"], (string)reader["OfficeName"], reader["Detail"] as string));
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
            // Sorting uses the current culture and ignores case, so "annex" comes before "Branch".
            retList.Sort((x, y) => string.Compare(x.OfficeName, y.OfficeName, StringComparison.CurrentCultureIgnoreCase));
            return retList;
        }
    }
}
