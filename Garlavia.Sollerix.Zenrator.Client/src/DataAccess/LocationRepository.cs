/*
 * Keeps the stored locations in a list sorted by name, loaded from SQLite at construction or by
 * UpdateLocations. Adds, edits and deletes are written straight to the database, one connection
 * per call. Names are kept unique ignoring case through LocationNameLower, and add and edit refuse
 * a clash with an information popup instead of writing. Add and delete raise LocationAdded and
 * LocationDeleted after the list has changed; edit raises no event and touches no list entry.
 * Database errors are shown in a message box, not thrown.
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
    /// Event arguments carrying the location that was added.
    /// </summary>
    public class LocationAddedEventArgs : EventArgs
    {
        public LocationAddedEventArgs(Location newLocation)
        {
            NewLocation = newLocation;
        }

        public Location NewLocation { get; private set; }
    }

    /// <summary>
    /// Event arguments carrying the ID of the location that was deleted.
    /// </summary>
    public class LocationDeletedEventArgs : EventArgs
    {
        public LocationDeletedEventArgs(long locationID)
        {
            LocationID = locationID;
        }

        public long LocationID { get; private set; }
    }

    /// <summary>
    /// The locations of table tLocations, held in memory and written through to the database.
    /// </summary>
    public class LocationRepository
    {
        /// <summary>
        /// Not readonly because UpdateLocations swaps in a freshly loaded list. Copies handed out
        /// earlier by GetLocations keep the old entries.
        /// </summary>
        private List<Location> _locations;
        readonly string _cnnString;

        public LocationRepository(string conString)
        {
            _cnnString = conString;
            // A failed load shows the error and keeps the rows read before it, sorted.
            _locations = LoadLocations();
        }

        /// <summary>
        /// Raised only after a successful insert, once the location is in the list.
        /// </summary>
        public event EventHandler<LocationAddedEventArgs> LocationAdded;
        /// <summary>
        /// Raised on every delete call, including one whose statement failed or matched no row.
        /// </summary>
        public event EventHandler<LocationDeletedEventArgs> LocationDeleted;

        /// <summary>
        /// Adds a new location unless one of the same name (ignoring case) is held already.
        /// </summary>
        public void AddLocation(Location location)
        {
            if (location == null)
                throw new ArgumentNullException("location");

            // Covers both the same object and any held location whose lower-cased name matches.
            // For example, adding 'North Pier' when 'north pier' is held shows the popup and
            // writes nothing.
            if (!_locations.Contains(location) && !_locations.Exists(x => x.LocationNameLower == location.LocationNameLower))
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
                            // Parameters bind positionally in the column order of this INSERT.
                            cmd.CommandText = "INSERT INTO tLocations (LocationName, Detail, Latitude, Longitude) VALUES (?,?,?,?)";
                            cmd.Parameters.Add(new SQLiteParameter { Value = location.LocationName });
                            cmd.Parameters.Add(new SQLiteParameter { Value = location.Detail });
                            cmd.Parameters.Add(new SQLiteParameter { Value = location.Latitude });
                            cmd.Parameters.Add(new SQLiteParameter { Value = location.Longitude });
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                    // Read on the same connection after the commit. EditLocation and
                    // DeleteLocation later match rows by this ID.
                    location.ID = con.LastInsertRowId;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // Returning here skips both the list add and the LocationAdded event.
                    return;
                }
                finally
                {
                    if (con != null && con.State == System.Data.ConnectionState.Open)
                        con.Close();
                }
                _locations.Add(location);
                // Subscribers run after the list add, so a GetLocations call from a handler
                // already includes the new location.
                if (LocationAdded != null)
                    LocationAdded(this, new LocationAddedEventArgs(location));
            }
            else
            {
                string error_str = string.Format(UIStrings.LocationID_LocationIDAlreadyExists, location.LocationName);
                // The popup has an empty title and blocks until dismissed.
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Information, "", error_str);
            }
        }

        /// <summary>
        /// Saves the name and detail of an location held already (found by ID), unless another
        /// location has that name. Returns whether it was saved.
        /// </summary>
        public bool EditLocation(Location location)
        {
            bool result = false;
            if (location == null)
                throw new ArgumentNullException("location");

            // Excluding the location's own ID lets it keep its name or change only its case. For
            // example, renaming ID 4 from 'Dock' to 'DOCK' passes, while taking the name held by
            // ID 7 is refused.
            if (!_locations.Exists(x => x.ID != location.ID && x.LocationNameLower == location.LocationNameLower))
            {
                SQLiteConnection con = null;
                try
                {
                    con = new SQLiteConnection(_cnnString);
                    con.Open();
                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        // Latitude and longitude are written as well as name and detail. An ID not
                        // in the table updates no row, yet the method still returns true.
                        cmd.CommandText = "UPDATE tLocations SET LocationName=?, Detail=?, Latitude=?, Longitude=? WHERE ID=?";
                        cmd.Parameters.Add(new SQLiteParameter { Value = location.LocationName });
                        cmd.Parameters.Add(new SQLiteParameter { Value = location.Detail });
                        cmd.Parameters.Add(new SQLiteParameter { Value = location.Latitude });
                        cmd.Parameters.Add(new SQLiteParameter { Value = location.Longitude });
                        cmd.Parameters.Add(new SQLiteParameter { Value = location.ID });
                        cmd.ExecuteNonQuery();
                    }
                    // Set only when the statement ran without throwing. A database error leaves
                    // the result false after the message box.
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
                string error_str = string.Format(UIStrings.LocationID_LocationIDAlreadyExists, location.LocationName);
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Information, "", error_str);
            }
            // False on a name clash or a database error; true otherwise.
            return result;
        }

        public void DeleteLocation(long locationID)
        {
            SQLiteConnection con = null;
            try
            {
                con = new SQLiteConnection(_cnnString);
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    cmd.CommandText = "DELETE FROM tLocations WHERE ID=?";
                    cmd.Parameters.Add(new SQLiteParameter { Value = locationID });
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

            // Runs after the catch too, so the list drops the location and the event fires even
            // when the database call showed an error.
            _locations.RemoveAll(x => x.ID == locationID);
            if (LocationDeleted != null)
                LocationDeleted(this, new LocationDeletedEventArgs(locationID));
        }

        public bool ContainsLocation(Location location)
        {
            if (location == null)
                throw new ArgumentNullException("location");
            return _locations.Contains(location);
        }

        public List<Location> GetLocations()
        {
            // Copies the list; the Location objects inside are shared with the repository.
            return new List<Location>(_locations);
        }

        public void UpdateLocations()
        {
            // Replaces the held list with a fresh read. No events are raised for rows that
            // appeared or vanished.
            _locations = LoadLocations();
        }

        private List<Location> LoadLocations()
        {
            SQLiteConnection con = null;
            SQLiteDataReader reader = null;
            List<Location> retList = new List<Location>();
            try
            {
                con = new SQLiteConnection(_cnnString);
                con.Open();
                SQLiteCommand cmd = new SQLiteCommand("SELECT ID, LocationName, Detail, Latitude, Longitude FROM tLocations", con);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // A NULL Detail, Latitude or Longitude becomes null through the as casts. ID
                    // and name are cast directly, so a NULL name throws and ends the load with the
                    // rows read so far.
                    retList.Add(Location.CreateLocation((long)reader["ID"], (string)reader["LocationName"], reader["Detail"] as string,
                        reader["Latitude"] as double?, reader["Longitude"] as double?));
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
            // Runs even after a failed read and sorts by current culture ignoring case. This
            // matches the case-insensitive name rule used by add and edit.
            retList.Sort((x, y) => string.Compare(x.LocationName, y.LocationName, StringComparison.CurrentCultureIgnoreCase));
            return retList;
        }
    }
}
