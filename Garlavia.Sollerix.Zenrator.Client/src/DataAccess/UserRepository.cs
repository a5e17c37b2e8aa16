/*
 * Keeps an in-memory list of users, loaded from the tUsers table and sorted by name, and keeps it
 * in step with the database as users are added, renamed or deleted. The constructor stores the
 * connection string and loads the list once. AddUser and DeleteUser run their SQL first, then
 * change the list and raise UserAdded or UserDeleted. EditUser writes the new name but leaves the
 * list unchanged; UpdateUsers reloads the list. Each call opens its own connection, database
 * errors appear in a message box, and duplicate names are reported through a blocking popup.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Carries the user just stored, whose ID has already been set from the new database row.
    /// </summary>
    public class UserAddedEventArgs : EventArgs
    {
        public UserAddedEventArgs(User newUser)
        {
            NewUser = newUser;
        }

        public User NewUser
        {
            get;
            private set;
        }
    }
    /// <summary>
    /// Carries only the ID that was passed to DeleteUser.
    /// </summary>
    public class UserDeletedEventArgs : EventArgs
    {
        public UserDeletedEventArgs(long userID)
        {
            UserID = userID;
        }

        public long UserID
        {
            get;
            private set;
        }
    }

    public class UserRepository
    {
         #region Fields
         /// <summary>
         /// Filled by LoadUsers and sorted with UserComparer. GetUsers hands out copies, so outside
         /// code cannot change this list directly.
         /// </summary>
         private List<User> _users; 
         readonly string _cnnString;
         #endregion

         #region Constructors
         
         public UserRepository(string conString)
         {
             _cnnString = conString;
             // Loading runs during construction, so a bad connection string shows a message box
             // here and leaves the list empty.
             _users = LoadUsers();
         } 
         #endregion

         #region Events
         public event EventHandler<UserAddedEventArgs> UserAdded;
         public event EventHandler<UserDeletedEventArgs> UserDeleted;
         #endregion
         
         #region public methods

         public void AddUser(User user)
        {
            if (user == null)
                throw new ArgumentNullException("user");

            // A user is refused if the list already holds an equal User (by Contains) or any user
            // with the same UserNameLower value.
            if (!_users.Contains(user) && !_users.Exists(x => x.UserNameLower.Equals(user.UserNameLower)))
            {
                SQLiteConnection con = null;
                try
                {
                    //create connection and open
                    string connectionString = _cnnString;
                    con = new SQLiteConnection(connectionString);
                    con.Open();

                    using (SQLiteTransaction trans = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            string sql = "INSERT INTO tUsers (username) VALUES (?)";
                            cmd.CommandText = sql;
                            SQLiteParameter userName = cmd.CreateParameter();
                            cmd.Parameters.Add(userName);
                            userName.Value = user.UserName; 
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                    // The new row ID is read on the same connection after the commit, because
                    // last_insert_rowid is tracked per connection.
                    user.ID = GetLastInsert(con);

                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // Returning here keeps a failed insert out of the list and skips UserAdded.
                    return;
                }
                finally
                {
                    if (con != null && con.State == System.Data.ConnectionState.Open)
                    {
                        con.Close();
                    }
                }
                // The user is appended at the end, so the list stays out of name order until
                // UpdateUsers reloads it.
                _users.Add(user);
                if (UserAdded != null)
                    UserAdded(this, new UserAddedEventArgs(user));
            }
            else
            {
                // Duplicate names are reported through a popup, not the message box used for
                // database errors.
                string error_str = string.Format(UIStrings.UserID_UserIDAlreadyExists, user.UserName);
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Information, "", error_str);
            }
        }

         public bool EditUser(User user)
         {
             bool result = false;
             if (user == null)
                 throw new ArgumentNullException("user");

             // This match on UserName is exact and case-sensitive, unlike the UserNameLower check
             // in AddUser.
             if (!_users.Exists(x => x.UserName.Equals(user.UserName)))
             {
                 SQLiteConnection con = null;
                 try
                 {
                     //create connection and open
                     string connectionString = _cnnString;
                     con = new SQLiteConnection(connectionString);
                     con.Open();

                     using (SQLiteTransaction trans = con.BeginTransaction())
                     {
                         using (SQLiteCommand cmd = con.CreateCommand())
                         {
                             // The row is chosen by user.ID, so the user must carry an ID from
                             // LoadUsers or AddUser. An ID that matches no row changes nothing,
                             // and the method still returns true.
                             string sql = "UPDATE tUsers Set username=? WHERE ID=" + user.ID;
                             cmd.CommandText = sql;
                             SQLiteParameter userName = cmd.CreateParameter();
                             cmd.Parameters.Add(userName);
                             userName.Value = user.UserName;
                             cmd.ExecuteNonQuery();
                         }
                         trans.Commit();
                     }
                     // True means only that the statement ran. The cached list is not touched, so
                     // call UpdateUsers before GetUsers shows the new name.
                     result = true;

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
             else
             {
                 string error_str = string.Format(UIStrings.UserID_UserIDAlreadyExists, user.UserName);
                 MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Information, "", error_str);
             }
             return result;
         }

         /// <summary>
         /// Deletes the row first, then removes the first cached user with that ID, searching from
         /// the end, and finally raises UserDeleted.
         /// </summary>
         public void DeleteUser(long userID)
         {
             SQLiteConnection con = null;
             SQLiteCommand cmd = null;

             try
             {
                 //create connection and open
                 string connectionString = _cnnString;
                 con = new SQLiteConnection(connectionString);
                 con.Open();

                 //delete the user in database
                 string sql = "DELETE FROM tUsers WHERE ID=" + userID;
                 cmd = new SQLiteCommand(sql);
                 cmd.Connection = con;
                 cmd.ExecuteNonQuery();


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


             //delete the user in memory
             if (_users != null && _users.Count > 0)
             {
                 // Searching backwards keeps the indexes valid for RemoveAt; the break stops the
                 // loop after one removal.
                 for (int i = _users.Count - 1; i >= 0; i--)
                 {
                     if (_users[i].ID == userID)
                     {
                         _users.RemoveAt(i);
                         break;
                     }
                 }
             }

             // The event carries the ID that was passed in.
             if (UserDeleted != null)
                 UserDeleted(this, new UserDeletedEventArgs(userID));
         }

         public bool ContainsUser(User user)
         {
             if (user == null)
                 throw new ArgumentNullException("user");
             return _users.Contains(user);
         }

         /// <summary>
         /// Matches on UserName alone, exact and case-sensitive, and ignores the ID. ContainsUser
         /// instead relies on User's own equality.
         /// </summary>
         public bool ContainsUserNoID(User user)
         {
             bool ret = false;
             if (user == null)
                 throw new ArgumentNullException("user");
             foreach (User us in _users)
             {
                 if(us.UserName==user.UserName)
                 {
                     return true;
                 }
             }
             return ret;
         }

        public List<User> GetUsers()
        {
            // A new list holding the same User objects: callers can add or remove entries without
            // touching the cache, but changes made to a User are shared with it.
            return new List<User>(_users);
        }
        #endregion

        #region private methods

        public void UpdateUsers()
        {
            _users.Clear();
            // A new list object replaces the old one, so copies already returned by GetUsers stay
            // as they were.
            _users = LoadUsers();
        }

        private List<User> LoadUsers()
        {
            SQLiteDataReader reader = null;
            SQLiteConnection con = null;
            SQLiteCommand cmd = null;
            List<User> retList = new List<User>();

            try
            {
                //create connection and open
                string connectionString = _cnnString;
                con = new SQLiteConnection(connectionString);
                con.Open();

                string sql = "SELECT id, username FROM tUsers ORDER BY username";
                cmd = new SQLiteCommand(sql);
                cmd.Connection = con;
                reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    // The id must come back as a 64-bit integer and the username as a string. A
                    // NULL username fails the cast, and only the rows read before it are returned.
                    retList.Add(User.CreateUser((long)reader["id"], (string)reader["username"]));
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
            // Sorting again with UserComparer gives case-insensitive name order, whatever order
            // the SQL ORDER BY produced.
            UserComparer comparer = new UserComparer();
            retList.Sort(comparer);
            return retList;
        }
        
        private static long GetLastInsert(SQLiteConnection con)
        {
            SQLiteCommand cmd = null;
            long insertedID=0;
        
            try
            {
                cmd = con.CreateCommand();

                cmd.CommandText = "select last_insert_rowid();";
                cmd.CommandType = System.Data.CommandType.Text;
                // ExecuteScalar returns the rowid as a boxed 64-bit value, so the long cast fits.
                // On error 0 is returned, and AddUser assigns it as the user's ID.
                insertedID = (long)cmd.ExecuteScalar();

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

            return insertedID;
        }
        #endregion
     }
}
