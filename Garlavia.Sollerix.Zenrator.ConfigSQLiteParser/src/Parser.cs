/*
 * Public entry point over the SQLite configuration database. The constructor builds a connection
 * string from a configured directory, then loads the chosen language's system and device strings
 * into the static caches in Strings. Most other methods open a fresh connection, hand it to a
 * static helper (Parameter, Services, Setup, Strings and others), then close it, so no connection
 * is held between calls. The full parameter list is the one piece of per-instance state, read
 * lazily and then cached. Because the string caches are static, loading another language from any
 * Parser instance changes the strings every instance returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SQLite;
using Garlavia.Sollerix.Zenrator.Config.Util;
using Garlavia.Sollerix.Zenrator.Common;
using System.Collections.ObjectModel;

namespace Garlavia.Sollerix.Zenrator.ConfigSQLiteParser
{
    public class Parser
    {
        public const ushort DBLanaguagesEnumID = 376;
        /// <summary>
        /// Table whose columns after the first are treated as language columns;
        /// Strings.GetLanguageColNames reads its schema.
        /// </summary>
        public const string DBDeviceStringTableName = "devicestring";
        
        /// <summary>
        /// Language column chosen in loadStringsFromDB; the per-call lookups for status, diagnostic
        /// and family-name strings query this column each time.
        /// </summary>
        private string _dBLangColName;

        /// <summary>
        /// Built once in the constructor and used by every OpenDBConnection call.
        /// </summary>
        private string _cnnString;

        //The parsed configuration file turned into data structures.  If the configuration file
        //is recalled then must simply call GetAllParams() to re-initialize this.
        private List<TParameter> _allParametersInConfigFile;

        /// <summary>
        /// Constructor initilializes the parser for the configuration database and loads
        /// the strings of the specified language column.
        /// </summary>
        /// <param name="dbLangCol"></param>
        public Parser(int dbLangCol)
        {
            // CnnStringRetreiver supplies the directory, and a fixed database file name is
            // appended after a backslash. Persist journal mode is a standard SQLite mode that
            // keeps the journal file between transactions instead of deleting it.
            string dataSource = CnnStringRetreiver.GetKeyValue("SondeConfig");
            _cnnString = string.Format("data source=\"{0}\\HCFF.db\"; Journal Mode = Persist;", dataSource);

            // Strings must be loaded before GetSystemString or GetDeviceString are used, because
            // those two read only the caches.
            loadStringsFromDB(dbLangCol);
        }

        /// <summary>
        /// Exposes a means of obtaining a list of all parameters defined in the configuration file being read.
        /// </summary>
        public List<TParameter> AllParametersInConfigFile
        {
            get
            {
                // The first access runs the whole parameter query. Later accesses return the same
                // list object, so later database changes are not seen through this instance.
                if (_allParametersInConfigFile == null)
                {
                    _allParametersInConfigFile = GetAllParams();
                }

                return _allParametersInConfigFile;
            }
        }


        /// <summary>
        /// Public so the language can be switched after construction. dbLangCol indexes the
        /// devicestring columns after id, so 0 picks the second table column. An index beyond the
        /// column count throws from the collection indexer.
        /// </summary>
        public void loadStringsFromDB(int dbLangCol)
        {
            SQLiteConnection con = OpenDBConnection();
            ObservableCollection<string> colNames = Strings.GetLanguageColNames(con);
            _dBLangColName = colNames[dbLangCol]; 
            Strings.LoadStrings(_dBLangColName, con);
            CloseDBConnection(con);
        }

        /// <summary>
        /// Searches the cached list for the first entry whose parameterID matches. On a miss, param
        /// is left as passed and false is returned.
        /// </summary>
        public bool GetParameter(ushort paramID, ref TParameter param)
        {
            IEnumerable<TParameter> matching = AllParametersInConfigFile.Where((p) => { return p.parameterID == paramID; });

            if (matching.Count() > 0)
            {
                param = matching.First();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Served from the static cache filled by LoadStrings, with no database access.
        /// </summary>
        public string GetSystemString(ushort stringID)
        {
            string retString = Strings.GetSystemString(stringID);

            return retString;
        }

        public string GetDeviceString(ushort stringID)
        {
            string retString = Strings.GetDeviceString(stringID);

            return retString;
        }

        /// <summary>
        /// Unlike the cached lookups, this status text is queried fresh in the language column
        /// picked by loadStringsFromDB. An empty string means no match.
        /// </summary>
        public string GetResponseStatusString(byte respStatus)
        {
            SQLiteConnection con = OpenDBConnection();

            string retString = Strings.GetResponseStatusString(respStatus, _dBLangColName, con);

            CloseDBConnection(con);

            return retString;
        }

        public string GetComponentStatusString(byte compStatusBit)
        {
            SQLiteConnection con = OpenDBConnection();

            string retString = Strings.GetComponentStatusString(compStatusBit, _dBLangColName, con);

            CloseDBConnection(con);

            return retString;
        }

        public string GetDiagCodeString(byte diagCode)
        {
            SQLiteConnection con = OpenDBConnection();

            string retString = Strings.GetDiagCodeString(diagCode, _dBLangColName, con);

            CloseDBConnection(con);

            return retString;
        }

        /// <summary>
        /// Same per-call pattern as the status lookups: family name in the loaded language, or an
        /// empty string when the family has no name.
        /// </summary>
        public string GetDeviceFamilyNameString(byte devFamily)
        {
                SQLiteConnection con = OpenDBConnection();

                string retString = Strings.GetDeviceFamilyName(devFamily, _dBLangColName, con);

                CloseDBConnection(con);

                return retString;
        }

        /// <summary>
        /// Opens its own connection for a single enumeration lookup by index.
        /// </summary>
        public TEnumeration GetEnum(ushort enumerationIndex)
        {
            SQLiteConnection con = OpenDBConnection();
            TEnumeration retEnum = Enum.GetEnum(enumerationIndex, con);
            CloseDBConnection(con);

            return retEnum;
        }

        /// <summary>
        /// langCol is passed as given rather than taken from _dBLangColName, so any language column
        /// can be read whatever language is loaded.
        /// </summary>
        public ObservableCollection<string> GetLanguageStrings(ushort enumID, string langCol)
        {
            SQLiteConnection con = OpenDBConnection();
            ObservableCollection<string> collection = Strings.LoadLanguageStringsEnum(enumID, langCol, con); 
            CloseDBConnection(con);

            return collection;
        }

        /// <summary>
        /// Returns an empty list when the component cannot be resolved.
        /// </summary>
        public List<TParameter> GetParamsOfComponent(byte devFamily, byte devModel, byte compNumber)
        {
            SQLiteConnection con = OpenDBConnection();
            List<TParameter> paramList = Parameter.GetParametersOfComponent(devFamily, devModel, compNumber, con);
            CloseDBConnection(con);
            return paramList;
        }

        /// <summary>
        /// services is overwritten only when the component resolves, and then becomes null if the
        /// component has no service rows. Otherwise the caller's array stays as passed.
        /// </summary>
        public void RetServicesOfComponent(byte devFamily, byte devModel, byte compNumber, ref TService[] services)
        {
            SQLiteConnection con = OpenDBConnection();
            Services.RetServicesOfComponent(devFamily, devModel, compNumber, con, ref services);
            CloseDBConnection(con);
        }


        public void RetScheduledServicesOfComponent(byte devFamily, byte devModel, byte compNumber, ref TService[] services)   
        {
        }

        /// <summary>
        /// Same rule as services: setups is replaced only for a known component, and becomes null
        /// when that component has no setup rows.
        /// </summary>
        public void RetSetupsOfComponent(byte devFamily, byte devModel, byte compNumber, 
                                        ref TSetup[] setups)
        {
            SQLiteConnection con = OpenDBConnection();
            Setup.RetSetupsOfComponent(devFamily, devModel, compNumber, con, ref setups);
            CloseDBConnection(con);
        }


        /// <summary>
        /// Same open, delegate, close pattern; how the ref array is filled is decided by the helper
        /// it calls.
        /// </summary>
        public void RetSetupsPredefinedOfComponent(byte devFamily, byte devModel, byte compNumber,
                                                  ref TComponentSetupPredefined[] compSetupsPredefined)
        {
            SQLiteConnection con = OpenDBConnection();
            SetupPredefined.RetSetupPredefinesOfComponent(devFamily, devModel, compNumber, con, ref compSetupsPredefined);
            CloseDBConnection(con);
        }

        public void RetCalibrationsOfComponent(byte devFamily, byte devModel, byte compNumber,
                                        ref TCalib[] calibrations)
        {
            SQLiteConnection con = OpenDBConnection();
            Calibration.RetCalibrationsOfComponent(devFamily, devModel, compNumber, con, ref calibrations);
            CloseDBConnection(con);
        }

        /// <summary>
        /// Retrieves the device configuration from the config file, if none are defined the 
        /// device will have all configuration entries as null.
        /// </summary>
        /// <param name="devFamily"></param>
        /// <param name="devModel"></param>
        /// <param name="device"></param>
        public void GetDeviceConfiguration(byte devFamily, byte devModel, ref TDevice device)
        {
            SQLiteConnection con = OpenDBConnection();
            Device.GetDeviceConfiguration(devFamily, devModel, con, ref device);
            CloseDBConnection(con);
        }

        /// <summary>
        /// Returns a list of all parameters as defined in the configuration file.
        /// NOTE: the instance property "AllParametersInConfigFile" keeps a copy of
        /// the list returned so ensure that this methods refreshes it first before
        /// using.
        /// </summary>
        /// <returns></returns>
        private List<TParameter> GetAllParams()
        {
            // The connection stays open until Parameter.GetAllParameters has finished its nested
            // range queries on it.
            SQLiteConnection con = OpenDBConnection();
            List<TParameter> paramList = Parameter.GetAllParameters(con);
            CloseDBConnection(con);

            return paramList;
        }

        /// <summary>
        /// Returns the connection even if Open threw. Callers may then get an unopened connection,
        /// or null when construction itself failed. Queries on it then throw inside the helpers,
        /// whose catch blocks turn that into empty or null results.
        /// </summary>
        private SQLiteConnection OpenDBConnection()
        {
            SQLiteConnection con = null;

            try
            {
                con = new SQLiteConnection(_cnnString);
                con.Open();
            }
            catch (SQLiteException) 
            {

            }
            catch (Exception ) 
            {
            }

            return con;
        }

        /// <summary>
        /// Only an open connection is closed; null or already closed connections are ignored.
        /// </summary>
        private void CloseDBConnection(SQLiteConnection con)
        {
            if (con != null)
            {
                if (con.State == System.Data.ConnectionState.Open)
                {
                    con.Close();
                    con = null;
                }
            }
        }

    } //EOF Parser
}
