/*
 * Reads the id and Protected flag of each row in the SQLite table tProtectedFeatures when the
 * repository is built. It keeps two lists: every feature, sorted, and the ones flagged protected,
 * in read order. EditProtectedFeature writes one feature's flag back inside a transaction and
 * leaves both cached lists unchanged. Errors from either path appear in a message box and are not
 * thrown to the caller.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    public class ProtectedFeaturesRepository
    {

        private List<ProtectedFeature> _protectedFeatures;
        /// <summary>
        /// Holds every row read, including those with a false flag.
        /// </summary>
        private List<ProtectedFeature> _possibleProtectedFeatures;
        private readonly string _cnnString;

        public ProtectedFeaturesRepository(string conString)
        {
            _cnnString = conString;
            // Loading happens in the constructor, so both properties are filled as soon as it
            // returns.
            LoadProtectedFeatures();
        }

        public List<ProtectedFeature> ProtectedFeatures
        {
            get { return _protectedFeatures; }
        }

        public List<ProtectedFeature> PossibleProtectedFeatures
        {
            get { return _possibleProtectedFeatures; }
        }


        private void LoadProtectedFeatures()
        {
            SQLiteDataReader reader = null;
            SQLiteConnection conn = null;
            SQLiteCommand cmd = null;
            // Both lists are created before the try, so a failed load leaves them empty rather
            // than null.
            _possibleProtectedFeatures = new List<ProtectedFeature>();
            _protectedFeatures = new List<ProtectedFeature>();

            try
            {
                string cnnstr = _cnnString;
                conn = new SQLiteConnection(cnnstr);
                conn.Open();

                string sql = "SELECT id, Protected FROM tProtectedFeatures";

                cmd = new SQLiteCommand(sql);
                cmd.Connection = conn;

                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // The casts expect id to read as an int and Protected as a bool. A column of
                    // another type throws, the catch below handles it, and the lists keep only the
                    // rows already read.
                    var protectedFeature = ProtectedFeature.CreateProtectedFeature((int)reader["id"], (bool)reader["Protected"]);
                    _possibleProtectedFeatures.Add(protectedFeature);
                    if (protectedFeature.IsProtected)
                    {
                        _protectedFeatures.Add(protectedFeature);
                    }
                }
                // Only the full list is sorted, using ProtectedFeature's default ordering.
                _possibleProtectedFeatures.Sort();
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

                // The state check covers a connection that failed to open or was never created.
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        public void EditProtectedFeature(ProtectedFeature feature)
        {
            if (feature == null)
            {
                // A null feature is ignored without a message.
                return;
            }

            SQLiteConnection conn = null;

            try
            {
                string cnnstr = _cnnString;
                conn = new SQLiteConnection(cnnstr);
                conn.Open();
                using (SQLiteTransaction tran = conn.BeginTransaction())
                {
                    using (SQLiteCommand comm = conn.CreateCommand())
                    {
                        // The positional ? placeholders bind in the order the parameters are
                        // added: the flag first, then the id.
                        comm.CommandText = "UPDATE tProtectedFeatures Set Protected=? WHERE id=?";
                        SQLiteParameter param = comm.CreateParameter();
                        comm.Parameters.Add(param);
                        SQLiteParameter idParam = comm.CreateParameter();
                        comm.Parameters.Add(idParam);

                        param.Value = feature.IsProtected;
                        idParam.Value = (int)feature.ID;

                        comm.ExecuteNonQuery();

                    }
                    // If ExecuteNonQuery throws, this Commit is skipped, and disposing the
                    // transaction rolls back the update.
                    tran.Commit();
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (conn != null && conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
    }
}
