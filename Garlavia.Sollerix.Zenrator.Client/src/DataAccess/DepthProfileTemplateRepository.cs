/*
 * Keeps the depth-profile templates in a list loaded from SQLite when the repository is built.
 * That list changes only after the matching database write has been tried. Each operation opens
 * its own connection from the stored connection string and closes it in finally. Database errors
 * are shown in a message box rather than thrown. Adding inserts inside a transaction and takes the
 * new row ID, deleting matches by ID, and readers get copies of the list.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// The depth-profile templates of table tDepthProfileTemplate, held in memory and written
    /// through to the database.
    /// </summary>
    public class DepthProfileTemplateRepository
    {
        /// <summary>
        /// Ordered by name as loaded. Added templates are appended at the end, so the order is
        /// alphabetical only until the first add.
        /// </summary>
        readonly List<DepthProfileTemplate> _templates;
        readonly string _cnnString;

        public DepthProfileTemplateRepository(string conString)
        {
            _cnnString = conString;
            // A failed load shows the error and keeps whatever rows were read before it, so
            // construction itself does not fail.
            _templates = LoadTemplates();
        }

        public List<DepthProfileTemplate> GetTemplates()
        {
            return new List<DepthProfileTemplate>(_templates);
        }

        public bool ContainsTemplate(DepthProfileTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            return _templates.Contains(template);
        }

        /// <summary>
        /// Adds a new template unless one of the same name is held already.
        /// </summary>
        public void AddTemplate(DepthProfileTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            // Names are compared with case-sensitive string.Equals, so 'Lake' is added even when
            // 'lake' is held.
            if (!_templates.Contains(template) && !_templates.Exists(x => x.TemplateName.Equals(template.TemplateName)))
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
                            cmd.CommandText = "INSERT INTO tDepthProfileTemplate (TemplateName, DepthIncrement, SurfaceMeasurement, BottomMeasurement, IsTopToBottom, IsAutomatic, IsAutoDepth, ManualDepth, UseStabilityCheck, UnitsIndex) VALUES (?,?,?,?,?,?,?,?,?,?)";
                            // Values bind positionally in the INSERT's column order. A new column
                            // needs both a new ? and an entry at the same place in this array.
                            foreach (object value in new object[] { template.TemplateName, template.DepthIncrement, template.SurfaceMeasurement,
                                template.BottomMeasurement, template.IsTopToBottom, template.IsAutomatic, template.IsAutoDepth, template.ManualDepth,
                                template.UseStabilityCheck, template.UnitsIndex })
                            {
                                cmd.Parameters.Add(new SQLiteParameter { Value = value });
                            }
                            cmd.ExecuteNonQuery();
                        }
                        trans.Commit();
                    }
                    // Read on the same connection right after the commit. This gives the ID that
                    // DeleteTemplate later matches on.
                    template.ID = con.LastInsertRowId;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // On a database error the template is not added to memory and its ID is not
                    // set.
                    return;
                }
                finally
                {
                    if (con != null && con.State == System.Data.ConnectionState.Open)
                        con.Close();
                }
                // Reached only when the insert and commit did not throw.
                _templates.Add(template);
            }
            else
            {
                string msg = string.Format(UIStrings.LogFileTemplate_TemplateExists, template.TemplateName);
                // The warning popup blocks until dismissed; nothing is written.
                MainWindowViewModel.ShowBlockingPopupMessage(ExceptionTypes.Warning, UIStrings.Monitoring_EditTemplate, msg);
            }
        }

        public void DeleteTemplate(long templateID)
        {
            SQLiteConnection con = null;
            try
            {
                con = new SQLiteConnection(_cnnString);
                con.Open();
                using (SQLiteCommand cmd = con.CreateCommand())
                {
                    // A single statement, so no transaction is opened. An unknown ID deletes no
                    // row and raises no error.
                    cmd.CommandText = "DELETE FROM tDepthProfileTemplate WHERE ID=?";
                    cmd.Parameters.Add(new SQLiteParameter { Value = templateID });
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
            // Runs after the catch too, so the in-memory list drops the template even when the
            // database call showed an error.
            _templates.RemoveAll(x => x.ID == templateID);
        }

        private List<DepthProfileTemplate> LoadTemplates()
        {
            SQLiteConnection con = null;
            SQLiteDataReader reader = null;
            List<DepthProfileTemplate> retList = new List<DepthProfileTemplate>();
            try
            {
                con = new SQLiteConnection(_cnnString);
                con.Open();
                // Sorting by name in SQL gives the list its initial order.
                SQLiteCommand cmd = new SQLiteCommand("SELECT ID, TemplateName, DepthIncrement, SurfaceMeasurement, BottomMeasurement, IsTopToBottom, IsAutomatic, IsAutoDepth, ManualDepth, UseStabilityCheck, UnitsIndex FROM tDepthProfileTemplate ORDER BY TemplateName", con);
                reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // DepthIncrement is read as double and narrowed to float. A NULL ManualDepth
                    // becomes a null int? through the as cast. The other direct casts throw on a
                    // different stored type, which ends the load at that row.
                    retList.Add(DepthProfileTemplate.CreateDepthProfileTemplate((long)reader["ID"], (string)reader["TemplateName"],
                        (float)(double)reader["DepthIncrement"], (int)reader["SurfaceMeasurement"], (int)reader["BottomMeasurement"],
                        (bool)reader["IsTopToBottom"], (bool)reader["IsAutomatic"], (bool)reader["IsAutoDepth"], reader["ManualDepth"] as int?,
                        (bool)reader["UseStabilityCheck"], (DepthProfileSettingsViewModel.EDepthUnits)(int)reader["UnitsIndex"]));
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
    }
}
