/*
 * Keeps an in-memory list of logging templates that mirrors the tables tLoggingTemplate and
 * tLoggingSecondaryIntervalTemplate, and writes each change through to SQLite. The constructor
 * fills the list once from the database, and the later add, delete and lookup calls work against
 * that list. Each database call opens its own connection and closes it in a finally block.
 * Database errors are shown in a message box and are not rethrown, so callers never see an
 * exception from them. AddTemplate writes the template row first and then its trigger rows,
 * because the triggers need the new row ID.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Windows;
using Garlavia.Sollerix.HEPI;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.ViewModel;

namespace Garlavia.Sollerix.Zenrator.Client.DataAccess
{
    /// <summary>
    /// Data Access layer class for LoggingTemplate related operations.
    /// Defines methods for DB operations for creating, deleting, editing LogFileTemplate.
    /// </summary>
    public class LoggingTemplateRepository
    {
        /// <summary>
        /// Filled once by the constructor and sorted then, and changed only by AddTemplate (which
        /// appends at the end) and DeleteTemplate, so later additions are not re-sorted.
        /// </summary>
        readonly List<LogFileTemplate> _templates;
        readonly string _cnnString;

        /// <summary>
        /// Constructor that takes db connection string as parameter, loads all available templates from the SQLite database.
        /// </summary>
        /// <param name="conString">
        /// SQLite database connection string.
        /// </param>
        public LoggingTemplateRepository(string conString)
        {
            _cnnString = conString;
            // If loading fails, the message box is shown and the list holds only the rows read
            // before the error, which may be none.
            _templates = LoadTemplates();
        }

        /// <summary>
        /// Event indicating when a new template was added.
        /// </summary>
        public event EventHandler<LoggingTemplateAddedEventArgs> TemplateAdded;

        /// <summary>
        /// Adds new template to the SQLite database.
        /// </summary>
        /// <param name="template">
        /// The new template to be added to the SQLIte DB.
        /// </param>
        public void AddTemplate(LogFileTemplate template)
        {
            if (template == null) throw new ArgumentNullException("template");

            // The name check uses string.Equals, so it is case-sensitive: "Daily" and "daily" can
            // both be added, unlike offices, which are compared in lower case.
            if (!_templates.Contains(template) && !_templates.Exists(x => x.TemplateName.Equals(template.TemplateName)))
            {
                SQLiteConnection con = null;
                try
                {
                    string cnnStr = _cnnString;
                    con = new SQLiteConnection(cnnStr);
                    con.Open();
                    // The template row is committed inside its own transaction; the trigger rows
                    // are written later in a separate transaction on a new connection.
                    using (SQLiteTransaction tr = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            if (template.Name == null)
                            {
                                // Name is written to the FileName column, and a null becomes an
                                // empty string before it is bound.
                                template.Name = "";
                            }
                            // The positional placeholders are bound in the order the parameters
                            // are added below, so the Add calls must keep the same order as the
                            // column list.
                            string qry = "INSERT INTO tLoggingTemplate (TemplateName, TimeSpan, SensorWarmupTime, PrimaryInterval, SecondaryInterval, UseSecondaryIntervalLogging, FileName, User, OfficeName, OfficeDetail, LocationName, LocationDetail) VALUES (?,?,?,?,?,?,?,?,?,?,?,?)";
                            cmd.CommandText = qry;

                            SQLiteParameter gname = cmd.CreateParameter();
                            SQLiteParameter gtimeSpan = cmd.CreateParameter();
                            SQLiteParameter gwarm = cmd.CreateParameter();
                            SQLiteParameter gpint = cmd.CreateParameter();
                            SQLiteParameter gsint = cmd.CreateParameter();
                            SQLiteParameter gusesint = cmd.CreateParameter();
                            SQLiteParameter ggroup = cmd.CreateParameter();
                            SQLiteParameter guser = cmd.CreateParameter();
                            SQLiteParameter goffice = cmd.CreateParameter();
                            SQLiteParameter goname = cmd.CreateParameter();
                            SQLiteParameter glocation = cmd.CreateParameter();
                            SQLiteParameter glname = cmd.CreateParameter();

                            cmd.Parameters.Add(gname);
                            cmd.Parameters.Add(gtimeSpan);
                            cmd.Parameters.Add(gwarm);
                            cmd.Parameters.Add(gpint);
                            cmd.Parameters.Add(gsint);
                            cmd.Parameters.Add(gusesint);
                            cmd.Parameters.Add(ggroup);
                            cmd.Parameters.Add(guser);
                            cmd.Parameters.Add(goffice);
                            cmd.Parameters.Add(goname);
                            cmd.Parameters.Add(glocation);
                            cmd.Parameters.Add(glname);

                            gname.Value = template.TemplateName;
                            // Only the length of the period is stored, as ticks. For example, a
                            // start of 08:00 and an end of 10:00 store 72,000,000,000 ticks (2 ×
                            // 36,000,000,000). LoadTemplates rebuilds the dates from this length.
                            gtimeSpan.Value = template.EndDate.Subtract(template.StartDate).Ticks;
                            gwarm.Value = template.WarmUpTime;
                            gpint.Value = template.PrimaryInterval;
                            gsint.Value = template.SecondaryInterval;
                            // The flag is true only when at least one secondary trigger is
                            // present; a null list or an empty list both store false.
                            if(template.SecondaryTriggers != null && template.SecondaryTriggers.Count > 0)
                                gusesint.Value = true;
                            else
                            {
                                gusesint.Value = false;
                            }
                            ggroup.Value = template.Name;
                            guser.Value = template.Username;
                            goffice.Value = template.OfficeName;
                            goname.Value = template.OfficeDetail;
                            glocation.Value = template.LocationName;
                            glname.Value = template.LocationDetail;

                            cmd.ExecuteNonQuery();
                        }
                        tr.Commit();
                    }
                    // This reads the new row ID on the same connection, after the commit. Trigger
                    // rows take this ID as their TemplateID.
                    template.ID = GetLastInsert(con);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    // On failure the method returns here, so no trigger rows are written, the
                    // template is not added to the list and no event is raised.
                    return;
                }
                finally
                {
                    if (con != null && con.State == System.Data.ConnectionState.Open)
                        con.Close();
                }

                //Add rows into tLoggingSecondaryIntervalTemplate if needed.
                AddSecondaryTriggers(template);
                // The template is added to the list only after AddSecondaryTriggers has run,
                // because that method writes nothing for a template that is already in the list.
                _templates.Add(template);
                // Subscribers are told of the template only after both inserts have been attempted
                // and the list has been updated.
                if (TemplateAdded != null) TemplateAdded(this, new LoggingTemplateAddedEventArgs(template));
            }
            else
            {
                string msg = string.Format(UIStrings.LogFileTemplate_TemplateExists, template.TemplateName);
                string title = UIStrings.Logging_Template;
                // A duplicate is reported in a blocking popup rather than as an exception, and
                // nothing is written.
                MainWindowViewModel.ShowBlockingPopupMessage(ViewModel.ExceptionTypes.Warning, title, msg);
            }
        }

        /// <summary>
        /// Method to add rows in tLoggingSecondaryIntervalTemplate based on if the parameter 'template' has any Secondary Triggers or not.
        /// </summary>
        /// <param name="template">
        /// The LogFile Template for which 'tLoggingSecondaryIntervalTemplate' has to be updated. Rows are only added while 'template' is not yet in the repository.
        /// </param>
        public void AddSecondaryTriggers(LogFileTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            // A template with no triggers returns here before any connection is opened.
            if (template.SecondaryTriggers == null || template.SecondaryTriggers.Count <= 0)
                return;

            // This check lets AddTemplate use the method before it adds the template to the list.
            // Calling it for a template that is already held does nothing.
            if (!_templates.Contains(template))
            {
                SQLiteConnection con = null;
                try
                {
                    string cnnStr = _cnnString;
                    con = new SQLiteConnection(cnnStr);
                    con.Open();
                    using (SQLiteTransaction tr = con.BeginTransaction())
                    {
                        using (SQLiteCommand cmd = con.CreateCommand())
                        {
                            string qry = "INSERT INTO tLoggingSecondaryIntervalTemplate (TemplateID, TriggerType, ParameterID, Val1, Val2) VALUES (?,?,?,?,?)";
                            cmd.CommandText = qry;

                            SQLiteParameter gTemplateID = cmd.CreateParameter();
                            SQLiteParameter gTriggerType = cmd.CreateParameter();
                            SQLiteParameter gparamID = cmd.CreateParameter();
                            SQLiteParameter gVal1 = cmd.CreateParameter();
                            SQLiteParameter gVal2 = cmd.CreateParameter();
                            cmd.Parameters.Add(gTemplateID);
                            cmd.Parameters.Add(gTriggerType);
                            cmd.Parameters.Add(gparamID);
                            cmd.Parameters.Add(gVal1);
                            cmd.Parameters.Add(gVal2);

                            // One command and one set of parameters are reused for every trigger:
                            // the values are rebound and the command is run once per trigger.
                            // Template.ID must already hold the row ID set by AddTemplate.
                            for (int i = 0; i < template.SecondaryTriggers.Count; i++)
                            {
                                gTemplateID.Value = template.ID;
                                gTriggerType.Value = template.SecondaryTriggers[i].TriggerType;
                                gparamID.Value = template.SecondaryTriggers[i].ParamID;
                                gVal1.Value = template.SecondaryTriggers[i].Val1;
                                gVal2.Value = template.SecondaryTriggers[i].Val2;

                                cmd.ExecuteNonQuery();
                            }
                            // All trigger rows commit together. If any insert throws, the
                            // transaction is disposed without a commit, so none of them are kept,
                            // and the error is shown.
                            tr.Commit();
                        }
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
        }

        /// <summary>
        /// Checks if the template exists in the database.
        /// </summary>
        /// <param name="template">
        /// LogFileTemplate to check for.
        /// </param>
        /// <returns>
        /// True is the template exists in the database.
        /// </returns>
        public bool ContainsTemplate(LogFileTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template");
            // This looks only at the in-memory list from load, AddTemplate and DeleteTemplate, and
            // does not query the database. The check uses LogFileTemplate's equality.
            return _templates.Contains(template);
        }

        /// <summary>
        /// Returns the template identified by the passed in 'ID'.
        /// </summary>
        /// <param name="ID">
        /// Unique identifier for the LogFileTemplate.
        /// </param>
        /// <returns>
        /// Returns the matching LogFileTemplate. If none matches, returns the last template searched, or a new empty template when there are none.
        /// </returns>
        public LogFileTemplate GetTemplateFromID(long ID)
        {
            LogFileTemplate template = new LogFileTemplate();
            // Each template is assigned to the result as the loop goes, and the loop stops at the
            // first match. With templates holding IDs 3 and 7, asking for 5 returns the template
            // with ID 7.
            for (int i = 0; i < _templates.Count; i++)
            {
                template = _templates[i];
                if (template.ID == ID)
                {
                    break;
                }
            }

            return template;
        }
        /// <summary>
        /// Gets all the available templates from the SQLiteDatabase.
        /// </summary>
        /// <returns>
        /// List of LogFileTemplates.
        /// </returns>
        public List<LogFileTemplate> GetTemplates()
        {
            // This returns a new list, so callers can add or remove items without changing the
            // repository, but the template objects inside are shared with it.
            return new List<LogFileTemplate>(_templates);
        }

        /// <summary>
        /// Reads every template row and loads the triggers for each row on the same open
        /// connection. The result is then sorted without regard to case, overriding the
        /// case-sensitive ORDER BY in the SQL.
        /// </summary>
        List<LogFileTemplate> LoadTemplates()
        {
            SQLiteDataReader results = null;
            SQLiteConnection con = null;
            SQLiteCommand cmd = null;
            var templates = new List<LogFileTemplate>();

            try
            {
                string cnnStr = _cnnString;
                con = new SQLiteConnection(cnnStr);
                con.Open();

                string qry = "SELECT ID, TemplateName, TimeSpan, SensorWarmupTime, PrimaryInterval, SecondaryInterval, UseSecondaryIntervalLogging, FileName, User, OfficeName, OfficeDetail, LocationName, LocationDetail";
                qry += " FROM tLoggingTemplate ";
                qry += " ORDER BY TemplateName";

                cmd = new SQLiteCommand(qry);
                cmd.Connection = con;
                results = cmd.ExecuteReader();
                while (results.Read())
                {
                    // Stored templates keep no dates. Each one is given a start one hour after the
                    // load time, and an end that adds the stored length; for example,
                    // 36,000,000,000 ticks gives an end one hour after the start.
                    DateTime startTime = DateTime.Now.AddHours(1);
                    DateTime endDate = startTime.Add(new TimeSpan((long)results["TimeSpan"]));

                    List<SecondaryTrigger> im;
                    // This runs while the outer reader is still open on the connection, and it
                    // returns an empty list if the query fails.
                    im = LoadSecondaryTriggers((long)results["ID"], con);
                    templates.Add(
                        LogFileTemplate.CreateLogFileTemplate(
                        (long)results["ID"],
                        (string)results["TemplateName"],
                        (string)results["FileName"],

                        startTime,
                        endDate,
                        (long)results["SensorWarmupTime"],
                        (long)results["PrimaryInterval"],
                        (long)results["SecondaryInterval"],
                        HandleNullValue(results["User"]),
                        HandleNullValue(results["OfficeName"]),
                        HandleNullValue(results["OfficeDetail"]),
                        HandleNullValue(results["LocationName"]),
                        HandleNullValue(results["LocationDetail"]),
                        LogStatusEnum.Scheduled,
                        im));
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (results != null)
                    results.Close();
                if (con != null && con.State == System.Data.ConnectionState.Open)
                    con.Close();
            }

            LogFileTemplateComparer compare = new LogFileTemplateComparer();
            // Sorting by upper-cased name means "alpha" sorts before "Beta", whereas the SQL ORDER
            // BY sorts by character code and puts "Beta" first.
            templates.Sort(compare);
            return templates;
        }

        /// <summary>
        /// The caller owns the connection and must keep it open; only this method's reader is
        /// closed here.
        /// </summary>
        List<SecondaryTrigger> LoadSecondaryTriggers(long id, SQLiteConnection con)
        {
            SQLiteDataReader results = null;
            SQLiteCommand cmd = null;
            var triggers = new List<SecondaryTrigger>();
            try
            {
                // The ID is a long, so appending it to the query text yields a plain number.
                string selstr = "SELECT TriggerType, ParameterID, Val1, Val2 FROM tLoggingSecondaryIntervalTemplate WHERE TemplateID=" + id;
                cmd = new SQLiteCommand(selstr);
                cmd.Connection = con;
                results = cmd.ExecuteReader();
                while (results.Read())
                {
                    triggers.Add(
                        SecondaryTrigger.CreateTrigger(
                        (long)results["ParameterID"],
                        (long)results["TriggerType"],
                        (double)results["Val1"],
                        (double)results["Val2"]));
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                if (results != null)
                    results.Close();
            }
            return triggers;
        }

        /// <summary>
        /// Only the TemplateName column is updated, for the row whose ID is template.ID. The
        /// in-memory list is not touched, so it keeps holding whatever objects it already had.
        /// </summary>
        public void EditTemplate(LogFileTemplate template)
        {
            if (template == null)
                throw new ArgumentNullException("template");

            SQLiteConnection con = null;
            try
            {
                string cnnStr = _cnnString;
                con = new SQLiteConnection(cnnStr);
                con.Open();
                using (SQLiteTransaction tr = con.BeginTransaction())
                {
                    using (SQLiteCommand cmd = con.CreateCommand())
                    {
                        string qry = "UPDATE tLoggingTemplate Set TemplateName=? WHERE ID=" + template.ID;
                        cmd.CommandText = qry;
                        SQLiteParameter templateName = cmd.CreateParameter();

                        cmd.Parameters.Add(templateName);

                        templateName.Value = template.TemplateName;

                        cmd.ExecuteNonQuery();
                    }
                    tr.Commit();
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
        /// Deletes the template row and then its trigger rows, running each statement on its own
        /// with no transaction around them.
        /// </summary>
        public void DeleteTemplate(long templateID)
        {
            SQLiteConnection con = null;
            SQLiteCommand cmd = null;
            try
            {
                string cnnStr = _cnnString;
                con = new SQLiteConnection(cnnStr);
                con.Open();

                string qry = "DELETE FROM tLoggingTemplate WHERE ID=" + templateID;
                cmd = new SQLiteCommand(qry);
                cmd.Connection = con;
                cmd.ExecuteNonQuery();

                qry = "DELETE FROM tLoggingSecondaryIntervalTemplate WHERE TemplateID=" + templateID;
                cmd = new SQLiteCommand(qry);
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
                    con.Close();
            }

            // The in-memory list is changed even if the database delete failed, because the catch
            // above only shows the error.
            for (int i = 0; i < _templates.Count; i++)
            {
                LogFile lf = _templates[i];
                if (lf.ID == templateID)
                {
                    _templates.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// last_insert_rowid() is tracked per connection, so the connection must be the one that
        /// ran the INSERT. The method returns 0 if the query fails.
        /// </summary>
        static long GetLastInsert(SQLiteConnection con)
        {
            SQLiteCommand cmd = null;
            long rowid = 0;
            try
            {
                cmd = con.CreateCommand();
                cmd.CommandText = "select last_insert_rowid();";
                cmd.CommandType = System.Data.CommandType.Text;
                rowid = (long)cmd.ExecuteScalar();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return rowid;
        }

        /// <summary>
        /// Turns a field into a string, giving an empty string for null; DBNull.Value also gives an
        /// empty string, since its ToString returns String.Empty.
        /// </summary>
        string HandleNullValue(object fld)
        {
            string rv = string.Empty;
            if (fld != null)
            {
                rv = fld.ToString();
            }
            return rv;

        }
    }

    #region Property Classes

    /// <summary>
    /// Custom comparer to sort LogFileTemplates alphabetically, ignoring case.
    /// </summary>
    public class LogFileTemplateComparer : IComparer<LogFileTemplate>
    {
        /// <summary>
        /// Null templates sort before any other template. The names are compared after ToUpper,
        /// using culture-sensitive string comparison.
        /// </summary>
        public int Compare(LogFileTemplate x, LogFileTemplate y)
        {
            if (x == null)
            {
                if (y == null) return 0;
                return -1;
            }
            if (y == null) return 1;
            return x.TemplateName.ToUpper().CompareTo(y.TemplateName.ToUpper());
        }
    }

    #endregion
}
