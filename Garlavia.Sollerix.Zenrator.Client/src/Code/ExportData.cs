/*
 * Turns logged parameter data into rows keyed by timestamp, either for a display grid or to export
 * a log file as tab-delimited text (Unicode, or an ASCII legacy layout) or as an Excel workbook.
 * ExportLogFile asks the user for a target and then calls ExportLogToFile or ExportLogToFileXlsx.
 * Each of those opens a LogFileParser, writes the log header block from it when metadata is
 * wanted, and then calls ProcessAllLogData or ProcessAllLogDataXlsx. Those methods take the value
 * rows from GlobalSettings.Instance.ExportParameters through DataPointList, build a header from a
 * sample row and write one line per row. The parser must be opened before any getter is read and
 * closed afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Excel = Microsoft.Office.Interop.Excel;
using System.Windows.Forms;

using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using Garlavia.Sollerix.Zenrator.Common;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.HEPI;


namespace Garlavia.Sollerix.Zenrator.Client.Code
{
    /// <summary>
    /// Class containing logic for various data exporting and data retrieval for exporting methods
    /// </summary>
    public static class ExportData
    {
        /// <summary>
        /// File extensions passed to Utility.GetUniqueFileName. The Hydras choice is also written
        /// with the .csv extension.
        /// </summary>
        private const string CsvExt = ".csv";
        private const string XlsxExt = ".xlsx";
        /// <summary>
        /// Settings key under which the last export directory is stored. It is read back to set the
        /// save dialog's starting folder.
        /// </summary>
        private const string ExportLogFilePath = "ExportLogFilePath";
        /// <summary>
        /// Number of secondary interval condition slots written to the header block. Slots beyond
        /// the log's own check count are written as none. The byte type keeps the loop comparisons
        /// in byte.
        /// </summary>
        private const byte MAX_NUMBER_OF_CONDITIONS = 4;
        /// <summary>
        /// Enumeration ids passed to ConfigParser.GetEnum for the device status and diagnostic code
        /// legend rows of the header block.
        /// </summary>
        private const ushort DeviceStatusesEnumId = 135;
        private const ushort DiagnosticCodesEnumId = 45;
        /// <summary>
        /// Parameter id that marks the notes column. A parameter with this id gets one notes column
        /// and no status column, and it is passed over when the per component metadata columns are
        /// built.
        /// </summary>
        private const ushort NotesParameterId = 0;
        
        /// <summary>
        /// Prepares the datapoint list so that it can be easily displayed in a tabular format (with either the log file or live DB as the datasource)
        /// </summary>
        /// <param name="parameters">An observable collection of ParameterViewModels to be prepared for display in a tabular format grin</param>
        /// <returns>The datapoints from the log file formatted for display in a tebular grid</returns>
        public static ObservableCollection<List<DataPoint>> DisplayDataPointList(ObservableCollection<ParameterViewModel> parameters)
        {
            // Display mode pads a row with blank stable points before a note, so the note lands at
            // a fixed position. The export writers call DataPointList with true instead.
            bool isExport = false;
            return DataPointList(parameters, isExport);
        }

        /// <summary>
        /// This method is used for exporting a log file from the history screen to a csv or xlsx file
        /// </summary>
        public static void ExportLogFile(string logFile, bool excludeMetadata = false)
        {
            // The filter string defines the dialog entries. The chosen entry's 1-based FilterIndex
            // is later cast to Utility.LogfileExportFilterIndex to pick CSV, Hydras or XLSX
            // output.
            SaveFileDialog d = new SaveFileDialog();
            // set up the filter string
            d.Filter = Utility.LOG_FILE_EXPORT_FILTER_STRING;
             
             // Used only to reach stored settings: it reads the last export directory here and
             // saves the chosen directory after a confirmed dialog.
             OpenOrSaveFileViewModel ofvm = new OpenOrSaveFileViewModel(UIStrings.FileSaveAs_SaveAs, UIStrings.Common_Save, false);
            
            // See if a log file directory has been set previously
            d.FileName = Path.GetFileNameWithoutExtension(logFile);
            // The file actually written is not the chosen path itself. Its name comes from
            // Utility.GetUniqueFileName, built from the chosen directory, the base name and the
            // format extension.
            d.OverwritePrompt = false;

            string dir;

            // A stored directory becomes the starting folder only if it still exists on disk.
            // Otherwise the dialog keeps its own default.
            if(ofvm.SettingExists(ExportLogFilePath))
            {
                dir = ofvm.GetSettingFromDB(ExportLogFilePath);
                if (Directory.Exists(dir))
                {
                    d.InitialDirectory = dir;
                }
            }

            // Nothing is written and no setting is saved unless the user confirms with OK.
            DialogResult result = d.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                // The two flags map the filter choice onto the writers. XLSX clears isCsv. Hydras
                // keeps isCsv and sets isHydras. Any other index, including an unrecognised one,
                // counts as plain CSV.
                bool isCsv = true;
                bool isHydras = false;
                string chosenFileName = d.FileName;
                string fileName = Path.GetFileName(chosenFileName);
                string exportDirectory = Path.GetDirectoryName(chosenFileName);
                string fileWithoutExtension = Path.GetFileNameWithoutExtension(chosenFileName);
                var filterIdx = (Utility.LogfileExportFilterIndex)d.FilterIndex;
                if (filterIdx == Utility.LogfileExportFilterIndex.XlsxIndex)
                {
                    isCsv = false;
                }
                else if (filterIdx == Utility.LogfileExportFilterIndex.HydrasIndex) 
                {
                    isHydras = true;
                }

                // The default case keeps the file name exactly as typed in the dialog, extension
                // included. The listed formats get their fixed extension instead, and Hydras
                // shares .csv.
                switch ((Utility.LogfileExportFilterIndex)d.FilterIndex)
                {
                    default:
                        break;
                    case Utility.LogfileExportFilterIndex.CsvIndex:
                    case Utility.LogfileExportFilterIndex.HydrasIndex:
                        fileName = Utility.GetUniqueFileName(exportDirectory, fileWithoutExtension, CsvExt);
                        break;
                    case Utility.LogfileExportFilterIndex.XlsxIndex:
                        fileName = Utility.GetUniqueFileName(exportDirectory, fileWithoutExtension, XlsxExt);
                        break;
                }
                
                if (isCsv)
                {
                    // The fourth argument is the Unicode flag. Plain CSV is therefore written as
                    // UTF-16 and the Hydras choice as ASCII. Inside ExportLogToFile, ASCII also
                    // selects the legacy date and time layout.
                    ExportLogToFile(logFile, System.IO.Path.Combine(exportDirectory, fileName), excludeMetadata, !isHydras);
                }
                else
                {
                    // The XLSX writer takes no encoding flag; the workbook is produced through
                    // Excel automation.
                    ExportLogToFileXlsx(logFile, System.IO.Path.Combine(exportDirectory, fileName), excludeMetadata);
                }

               
                // save the export log from dir path in db
                ofvm.SaveSettingToDB(ExportLogFilePath, exportDirectory);
            }
           
           
        }

        /// <summary>
        /// Prepares the datapoint list so that it can be easily displayed in a tabular format (with either the log file or live DB as the datasource) or exported as a csv or xlsx file
        /// </summary>
        /// <param name="parameters">An observable collection of ParameterViewModels to be prepared for display or export</param>
        /// <param name="isExport">True if we are exporting.  In which case we do not include "identical" rows because we want to keep clients from manipulating the file.
        ///         False if we are just displaying the data.  In this case we would want the identical rows to build a more detailed/robust "chart".  It allows the view model to more easily bind to a grid control</param>
        /// <returns>The datapoints from the log file formatted for display in a tebular grid</returns>
        private static ObservableCollection<List<DataPoint>> DataPointList(ObservableCollection<ParameterViewModel> parameters, bool isExport)
        {
            // Stays null when parameters is null, so callers receive null rather than an empty
            // collection in that case.
            ObservableCollection<List<DataPoint>> theList = null;
            if (parameters != null)
            {
                theList = new ObservableCollection<List<DataPoint>>();
                // Any exception raised while building rows is logged, and the rows completed so
                // far are returned. Callers can therefore receive a partial table.
                try
                {
                    // Holds one entry per parameter, in parameter order. The column position of
                    // each parameter in every output row follows this order.
                    List<ObservableCollection<DataPoint>> masterList = new List<ObservableCollection<DataPoint>>();

                    // grab all of the data for each parameter and format its string representation, then store them all in a master list in preparation of 
                    // merging them into columns.
                    foreach (ParameterViewModel param in parameters)
                    {
                        // Ranges are filled from the configuration file before
                        // FormatDataPointValues runs. That method only writes display strings when
                        // the parameter has an active range.
                        EnsureRangeDataAvailable(param);
                        FormatDataPointValues(param);
                        masterList.Add(param.AllDataPoints);
                    }

                    // create the pivot and then reference the sorted list of timestamps to process the data from each parameters original array of datapoints
                    SortedDictionary<DateTime, byte> pivot = CreatePivot(masterList);
                    // These are each list's first and last timestamps. They assume every list is
                    // in ascending time order, and they let a key outside a list's span be handled
                    // without reading past the list's end.
                    List<DateTime> minDates = CreateMinMaxDateInfo(masterList, true);
                    List<DateTime> maxDates = CreateMinMaxDateInfo(masterList, false);
                    
                    // One read cursor per list. Cursors only ever move forward, so each list is
                    // scanned once across the whole pivot.
                    int[] indexAry = new int[masterList.Count];
                    for (int i = 0; i < masterList.Count; i++ )
                    {
                        indexAry[i] = 0;
                    }
                    // Walks the timestamps in ascending order. Each timestamp produces one row: a
                    // timestamp-only point first, then entries from each list in order. Example:
                    // lists at times {1,2} and {2,3} give rows 1, 2 and 3. On row 1 the second
                    // list adds a placeholder because 1 is before its first time. On row 3 the
                    // first list adds a 0xff placeholder because its cursor has passed its end.
                    foreach(var dt in pivot)
                    {
                        DateTime key = dt.Key;
                        DataPoint timeDataPoint = DataPoint.CreateDataPoint(key);
                        List<DataPoint> lineList = new List<DataPoint>();
                        lineList.Add(timeDataPoint);
                        for(int i=0; i<masterList.Count; i++)
                        {
                            ObservableCollection<DataPoint> list = masterList[i];
                            // Inside this list's time span the cursor point is compared with the
                            // key. Equal means a point for this row. Earlier means the cursor lags
                            // behind and must catch up. Later or null means the list has no point
                            // at this time.
                            if (key >= minDates[i] && key <= maxDates[i])
                            {
                                DataPoint existDp = list[indexAry[i]];
                                if (existDp.TimeStamp != null && (DateTime)existDp.TimeStamp == key)
                                {
                                    // In export mode the matching point is taken as it is and the
                                    // cursor moves on by one.
                                    if (isExport)
                                    {
                                        lineList.Add(existDp);
                                        indexAry[i]++;
                                    }
                                    else // Not export, fill line as much as possible for display formatting
                                    {
                                        // For a note, the row is padded with blank stable points
                                        // until it holds masterList.Count entries, so the note
                                        // lands at index masterList.Count. Example: with three
                                        // lists and the notes list first, a row holding only the
                                        // timestamp gets two blanks before the note. Rows that are
                                        // already that long are not padded.
                                        if (existDp.IsNote)
                                        {
                                            while (lineList.Count < masterList.Count)
                                            {
                                                DataPoint temp = new DataPoint();
                                                temp.IsDepthProfileStable = true;
                                                temp.IsRealTimeStable = true;
                                                lineList.Add(temp);
                                            }  
                                        }
                                        lineList.Add(existDp);
                                        indexAry[i]++;
                                    }
                                }
                                else if ((existDp.TimeStamp != null && (DateTime)existDp.TimeStamp < key))
                                {
                                    // keep advancing until we get caught up
                                    while ((existDp.TimeStamp != null && (DateTime)existDp.TimeStamp < key))
                                    {
                                        // Because the key is no later than this list's last
                                        // timestamp, the catch-up stops at or before the last
                                        // element when the list is sorted. Points skipped here
                                        // never reach a row, such as a second point whose
                                        // timestamp was already used.
                                        indexAry[i]++;
                                        existDp = list[indexAry[i]];
                                    }
                                    // After catching up, only an exact match is added. If the
                                    // cursor stops on a later point, this list adds no entry and
                                    // the row is one entry shorter. The cursor moves past the
                                    // match only for NormalData points; any other packet type
                                    // stays under the cursor and is passed over by the next
                                    // catch-up.
                                    if (existDp.TimeStamp != null && (DateTime)existDp.TimeStamp == key)
                                    {
                                        lineList.Add(existDp);
                                        if (existDp.PacketType == PacketTypeEnum.NormalData)
                                        {
                                            indexAry[i]++;
                                        }
                                    }

                                }
                                else
                                {
                                    // The list has no point at this time. A blank placeholder of
                                    // packet type User keeps the column and copies the note flag
                                    // of the point under the cursor. It also borrows that point's
                                    // component info, so the header and metadata writers still see
                                    // the right component.
                                    DataPoint d = new DataPoint();  // cast missing timestamp in DataPoint 
                                    d.IsNote = false;
                                    d.IsRealTimeStable = true;
                                    d.DisplayValue = "";
                                    d.CompInfo = existDp.CompInfo;
                                    d.PacketType = PacketTypeEnum.User;
                                    lineList.Add(d);
                                    if (existDp.IsNote)
                                    {
                                        d.IsNote = true;
                                    }
                                }
                            }
                            else
                            {
                                // Outside this list's span the cursor is not moved. If the cursor
                                // still points into the list, a point stamped with exactly this
                                // key is reused. Otherwise a User placeholder borrows that point's
                                // component info.
                                int index = indexAry[i];
                                if (index < list.Count)
                                {
                                    DataPoint currDatapoint = list[index];
                                    if (currDatapoint.TimeStamp != null && (DateTime)currDatapoint.TimeStamp == key)
                                    {
                                        lineList.Add(currDatapoint);
                                    }
                                    else
                                    {
                                        DataPoint d = new DataPoint();  // cast missing timestamp in DataPoint 
                                        d.IsNote = false;
                                        d.IsRealTimeStable = true;
                                        d.DisplayValue = "";
                                        d.CompInfo = currDatapoint.CompInfo;
                                        d.PacketType = PacketTypeEnum.User;
                                        lineList.Add(d);
                                        if (currDatapoint.IsNote)
                                        {
                                            d.IsNote = true;
                                        }
                                    }
                                }
                                else
                                {
      
                                    // The cursor has passed the list's end. The placeholder gets a
                                    // fresh ComponentInfo with device family 0xff, which the
                                    // header writers label as an external dependency and the
                                    // metadata writers skip. Its note flag comes from the list's
                                    // last point.
                                    DataPoint lastObervation = new DataPoint();  // cast missing timestamp in DataPoint 
                                    lastObervation.IsNote = false;
                                    lastObervation.IsRealTimeStable = true;
                                    lastObervation.DisplayValue = "";
                                    lastObervation.CompInfo = new ComponentInfo();
                                    lastObervation.CompInfo.DeviceFamily = 0xff;
                                    lastObervation.PacketType = PacketTypeEnum.User;
                                    if (list[list.Count - 1].IsNote)
                                    {
                                        lastObervation.IsNote = true;
                                    }
                                    lineList.Add(lastObervation);
                                }
                            }
                        }
                        theList.Add(lineList);
                    }
                }
                catch(Exception e)
                {
                    // Only the message is logged, not the stack trace, and no exception reaches
                    // the caller.
                    GlobalSettings.Instance.ClientLogger.Error(e.Message);
                }
            }
            return theList;   
        }
        
        /// <summary>
        /// Updates each of the data value strings to be formatted based on the active range.
        /// </summary>
        /// <param name="param"></param>
        private static void FormatDataPointValues(ParameterViewModel param)
        {
            // it will format itself because of the property ref
            // Set the Current Live Value to trigger the DP views to reformat themselves.
           
            foreach (DataPoint dp in param.AllDataPoints)
            {
                // Each point's value is pushed through the parameter's LiveValue, so
                // LiveValueString, read right after, reflects that value. The parameter is left
                // holding the last point's value. Notes and timestamp points keep their
                // DisplayValue, and nothing is rewritten when there is no active range.
                param.LiveValue = (float)dp.Value;
                if (param.ActiveRange != null && !dp.IsNote && !dp.IsTimeStamp)
                {
                    dp.DisplayValue = param.LiveValueString;
                }
            }

        }
  
        /// <summary>
        /// The ranges do not get populated by the datapoints sent by the logger.  We need these filter settings to be populated.  As a consequence, the following clause addresses this deficiency.
        /// </summary>
        /// <param name="param"></param>
        private static void EnsureRangeDataAvailable(ParameterViewModel param)
        {
            // Runs only when Ranges is null. The configuration file parameters are searched in
            // order, and the first one with the same ID supplies Ranges. With no match Ranges
            // stays null, so the lookup repeats on the next call, each time with a new repository.
            if (param.Ranges == null)
            {
                ParameterRepository parameterRepository = new ParameterRepository();
                List<Parameter> parameters = parameterRepository.GetFilteredParametersInConfigFile();
                foreach (Parameter p in parameters)
                {
                    if (p.ID == param.ID)
                    {
                        param.Ranges = p.Ranges;
                        break;
                    }
                }
            }
        }



        /// <summary>
        /// Creates a SortedDictionary keyed by timestamp of the sorted set of unique timestamps appearing in the passed array of tables
        /// </summary>
        private static SortedDictionary<DateTime, byte> CreatePivot(List<ObservableCollection<DataPoint>> list)
        {
            // The dictionary is used as a sorted set of timestamps: every value is 0 and only the
            // keys are read. Null lists and null timestamps are skipped, and a repeated time
            // appears once. Example: lists at 10:00, 10:05 and at 10:05, 10:10 give the keys
            // 10:00, 10:05 and 10:10.
            SortedDictionary<DateTime, byte> newList = null;
            if (list != null)
            {
                newList = new SortedDictionary<DateTime, byte>();
                foreach (ObservableCollection<DataPoint> l in list)
                {
                    if (l != null)
                    {
                        for (int i = 0; i < l.Count; i++)
                        {
                            DateTime? ts = l[i].TimeStamp;
                            if (ts != null && !newList.ContainsKey((DateTime)ts))
                            {
                                newList.Add((DateTime)ts, 0);
                            }
                        }
                    }
                }
            }

            return newList;
        }

        /// <summary>
        /// Returns each list's first timestamp (Minimum true) or last timestamp, relying on
        /// ascending order rather than searching. An empty list yields DateTime(1,1,1) for both, so
        /// every real key falls outside its span.
        /// </summary>
        private static List<DateTime> CreateMinMaxDateInfo(List<ObservableCollection<DataPoint>> l, bool Minimum)
        {
            List<DateTime> minDates = new List<DateTime>();
            foreach(var master in l)
            {
                if(master!= null)
                {
                    if(master.Count > 0)
                    {
                        if(Minimum)
                        {
                            minDates.Add((DateTime)master[0].TimeStamp);
                        }
                        else
                        {
                            minDates.Add((DateTime)master[master.Count-1].TimeStamp);
                        }

                    }
                    else
                    {
                        minDates.Add(new DateTime(1, 1, 1));
                    }
                }
            }
            return minDates;
        }


        /// <summary>
        /// Exports an HLF file to an XLSX file with pivoted columns
        /// </summary>
        /// <param name="logFile">hlf file full path</param>
        /// <param name="fileName">xlsx file full path</param>
        private static void ExportLogToFileXlsx(string logFile, string fileName, bool excludeMetadata = false)
        {
            // The empty handler below catches every exception raised during the export.
            // ExportLogFile therefore continues and still saves the chosen directory.
            try
            {
                UIServices.SetBusyState();

                // Excel is started through COM automation. The new workbook's first sheet becomes
                // the data sheet, with row 1 and column 1 frozen so the header row and time column
                // stay visible while scrolling.
                Excel.Application excelApp = new Excel.Application();
                Excel.Workbook excelWorkBook = excelApp.Workbooks.Add(Type.Missing);

                Excel.Worksheet worksheet = excelWorkBook.Worksheets[1];
                worksheet.Application.ActiveWindow.SplitRow = 1;
                worksheet.Application.ActiveWindow.SplitColumn = 1;
                worksheet.Application.ActiveWindow.FreezePanes = true;

                // Worksheets.Add inserts a sheet and makes it active, so the freeze settings that
                // follow apply to this new sheet. ProcessAllLogDataXlsx names it the information
                // sheet and fills it with per-row status and component metadata.
                Excel.Worksheet informationws = excelWorkBook.Worksheets.Add();
                informationws.Application.ActiveWindow.SplitRow = 1;
                informationws.Application.ActiveWindow.SplitColumn = 1;
                informationws.Application.ActiveWindow.FreezePanes = true;
                // This last sheet receives the log header details from ProcessLogTagXlsx and is
                // not frozen. When metadata is excluded it is still created but left empty.
                Excel.Worksheet metadataWs = excelWorkBook.Worksheets.Add();  // make the second sheet the metadata sheet

                // The parser must be opened before any getter is called. Here it supplies the
                // header details and check info; the data rows come from
                // GlobalSettings.Instance.ExportParameters.
                LogFileParser logParser = new LogFileParser();                         // create parser
                logParser.OpenLogFile(logFile);
                logParser.GetHepiVersion();

                if (!excludeMetadata)
                {
                    ProcessLogTagXlsx(metadataWs, logParser);
                }

                // Mind the argument order. informationws is passed as the metadata sheet for the
                // per-row status columns, while metadataWs has already taken the log header block.
                ProcessAllLogDataXlsx(worksheet, informationws, logParser, excludeMetadata);


                // Saves to the full path built by ExportLogFile. Every other argument is left at
                // Excel's default except the access mode.
                excelWorkBook.SaveAs(fileName, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value,
                        Excel.XlSaveAsAccessMode.xlNoChange, Missing.Value, Missing.Value,
                        Missing.Value, Missing.Value, Missing.Value);

                excelWorkBook.Close(Missing.Value, Missing.Value, Missing.Value);

                logParser.CloseLogFile();
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// Exports an HLF file to a CSV file
        /// </summary>
        /// <param name="logFile">hlf file full path</param>
        /// <param name="fileName">csv file full path</param>
        private static void ExportLogToFile(string logFile, string fileName, bool excludeMetadata = false, bool isUnicode = true)
        {
            try
            {
                UIServices.SetBusyState();

                TextWriter tw;
                // A StreamWriter with append false replaces any existing file. Unicode is UTF-16
                // little endian. The ASCII choice, used for the Hydras format, turns characters
                // outside ASCII into question marks.
                if (isUnicode)
                {
                    tw = new StreamWriter(fileName, false, System.Text.Encoding.Unicode);
                }
                else
                {
                    tw = new StreamWriter(fileName, false, System.Text.Encoding.ASCII);
                }
                LogFileParser logParser = new LogFileParser();                         // create parser
                logParser.OpenLogFile(logFile);
                logParser.GetHepiVersion();

                if (!excludeMetadata)
                {
                    // The header block goes first and ends with an empty line. That line separates
                    // it from the column header row written by ProcessAllLogData.
                    ProcessLogTag(tw, logParser);
                }
                // The inverted Unicode flag doubles as the Hydras layout switch, so ASCII output
                // always uses the split date and time columns.
                ProcessAllLogData(tw, logParser, excludeMetadata, !isUnicode);

                logParser.CloseLogFile();
                tw.Close();
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Dumps log tag to csv TextWriter stream
        /// </summary>
        private static void ProcessLogTag(TextWriter tw, LogFileParser logParser)
        {
            // Each line is a tab-separated label and value, with labels taken from UIStrings. The
            // .hlf extension is appended to the log name here.
            tw.WriteLine("{0}\t{1}.hlf", UIStrings.Logging_FileName, logParser.GetLogName());
            tw.WriteLine("{0}\t{1}", UIStrings.Overview_Name, logParser.GetSystemName());
            tw.WriteLine("{0}\t{1}", UIStrings.Sensors_SerialNumber, logParser.GetSerialNumber());
            tw.WriteLine("{0}\t{1}", UIStrings.Logging_Version, Utility.getVersion());

            tw.WriteLine("{0} {1}\t{2}", UIStrings.Logging_User, UIStrings.Overview_Name, logParser.GetUserID());
            tw.WriteLine("{0} {1}\t{2}", UIStrings.Logging_Office, UIStrings.Overview_Name, logParser.GetOfficeName());
            tw.WriteLine("{0} {1}\t{2}", UIStrings.Logging_Office, UIStrings.Common_Detail, logParser.GetOfficeDetail());
            tw.WriteLine("{0} {1}\t{2}", UIStrings.Logging_Location, UIStrings.Overview_Name, logParser.GetLocationName());
            tw.WriteLine("{0} {1}\t{2}", UIStrings.Logging_Location, UIStrings.Common_Detail, logParser.GetLocationDetail());
            tw.WriteLine("{0}\t{1}", UIStrings.DateRangeView_StartDate, logParser.GetLogStartTime());
            tw.WriteLine("{0}\t{1}", UIStrings.DateRangeView_EndDate, logParser.GetLogStopTime());
            tw.WriteLine("{0} (UTC)\t{1}", UIStrings.LogFileExport_TimeZone, logParser.GetFormattedGMTOffset());
            tw.WriteLine("{0} ({1})\t{2}", UIStrings.Logging_SensorWarmUpTime, UIStrings.Common_Seconds, logParser.GetWarmUpTime());
            tw.WriteLine("{0} ({1})\t{2}", UIStrings.Logging_PrimaryInterval, UIStrings.Common_Seconds, logParser.GetPrimaryInterval());
            // A secondary interval of zero is written as the disabled text instead of a number.
            uint uInterval = logParser.GetSecondaryInterval();
            if (uInterval > 0)
            {
                tw.WriteLine("{0} ({1})\t{2}",
                    UIStrings.Logging_SecondaryInterval, UIStrings.Common_Seconds, uInterval);
            }
            else
            {
                tw.WriteLine("{0} ({1})\t{2}",
                            UIStrings.Logging_SecondaryInterval, UIStrings.Common_Seconds, UIStrings.Common_Disabled);
            }
            // The count line is followed by four condition slots. Example: with two checks, slots
            // 0 and 1 come from ProcessCheck and slots 2 and 3 read none. A slot whose check info
            // cannot be read writes no line at all.
            Byte byteCheckCount = logParser.GetNumberOfChecks();
            tw.WriteLine("{0} {1}\t{2}",
                UIStrings.Logging_SecondaryInterval, UIStrings.LogFileExport_Condition, byteCheckCount);
            for (byte i = 0; i < (byte)MAX_NUMBER_OF_CONDITIONS; i++)
            {
                if (i < byteCheckCount)
                {
                    ProcessCheck(tw, logParser, i);
                }
                else
                {
                    tw.WriteLine("{0} {1} {2}\t{3}",
                        UIStrings.Logging_SecondaryInterval, UIStrings.LogFileExport_Condition, i, UIStrings.Common_None);
                }
            }

            // Legend of the device status bits. Each enumeration value is a bit position and is
            // written as its power of two, matching the numbers GetStatusBitCodes emits; for
            // example, value 3 is written as 8.
            TEnumeration tEnum;
            tEnum = GlobalSettings.Instance.ConfigParser.GetEnum(DeviceStatusesEnumId);
            for (int i = 0; i < tEnum.noOfItems; i++)
            {
                tw.WriteLine("{0} {1}\t{2}\t\"{3}\"",
                    UIStrings.Common_Device, UIStrings.StatusPanel_Status,
                    Math.Pow(2, tEnum.values[i]), tEnum.strings[i]);
            }
            // Diagnostic code legend. Values are written as stored, with the descriptions quoted.
            tEnum = GlobalSettings.Instance.ConfigParser.GetEnum(DiagnosticCodesEnumId);
            for (int i = 0; i < tEnum.noOfItems; i++)
            {
                tw.WriteLine("{0}\t{1}\t\"{2}\"",
                         UIStrings.Common_DiagnosticCode,
                         tEnum.values[i], tEnum.strings[i]);
            }

            // Blank line that ends the header block.
            tw.WriteLine();
        }
        /// <summary>
        /// Dumps log tag to Excel Worksheet
        /// </summary>
        private static int ProcessLogTagXlsx(Excel.Worksheet sheet, LogFileParser logParser)
        {
            // row is the next free row. Each pair writes its label in column 1 and its value in
            // column 2, and the post-increment on the value cell moves to the next row, so each
            // item takes one row.
            int row = 1;
            sheet.Name = UIStrings.Logging_LogDetails;
            sheet.Cells[row, 1] = UIStrings.Logging_FileName;
            sheet.Cells[row++, 2] = logParser.GetLogName();
            sheet.Cells[row, 1] = UIStrings.Overview_Name;
            sheet.Cells[row++, 2] = logParser.GetSystemName();
            sheet.Cells[row, 1] = UIStrings.Sensors_SerialNumber;
            sheet.Cells[row++, 2] = logParser.GetSerialNumber();
            sheet.Cells[row, 1] = UIStrings.Logging_Version;
            sheet.Cells[row++, 2] = Utility.getVersion();

            sheet.Cells[row, 1] = String.Format("{0} {1}", UIStrings.Logging_User, UIStrings.Overview_Name);
            sheet.Cells[row++, 2] = logParser.GetUserID();
            sheet.Cells[row, 1] = String.Format("{0} {1}", UIStrings.Logging_Office, UIStrings.Overview_Name);
            sheet.Cells[row++, 2] = logParser.GetOfficeName();
            sheet.Cells[row, 1] = String.Format("{0} {1}", UIStrings.Logging_Office, UIStrings.Common_Detail);
            sheet.Cells[row++, 2] = logParser.GetOfficeDetail();
            sheet.Cells[row, 1] = String.Format("{0} {1}", UIStrings.Logging_Location, UIStrings.Overview_Name);
            sheet.Cells[row++, 2] = logParser.GetLocationName();
            sheet.Cells[row, 1] = String.Format("{0} {1}", UIStrings.Logging_Location, UIStrings.Common_Detail);
            sheet.Cells[row++, 2] = logParser.GetLocationDetail();
            sheet.Cells[row, 1] = UIStrings.DateRangeView_StartDate;
            sheet.Cells[row++, 2] = logParser.GetLogStartTime();
            sheet.Cells[row, 1] = UIStrings.DateRangeView_EndDate;
            sheet.Cells[row++, 2] = logParser.GetLogStopTime();
            sheet.Cells[row, 1] = String.Format("{0} (UTC)", UIStrings.LogFileExport_TimeZone);
            sheet.Cells[row++, 2] = logParser.GetFormattedGMTOffset();
            sheet.Cells[row, 1] = String.Format("{0} ({1})", UIStrings.Logging_SensorWarmUpTime, UIStrings.Common_Seconds);
            sheet.Cells[row++, 2] = logParser.GetWarmUpTime();
            sheet.Cells[row, 1] = String.Format("{0} ({1})", UIStrings.Logging_PrimaryInterval, UIStrings.Common_Seconds);
            sheet.Cells[row++, 2] = logParser.GetPrimaryInterval();
            uint uInterval = logParser.GetSecondaryInterval();
            if (uInterval > 0)
            {
                sheet.Cells[row, 1] = String.Format("{0} ({1})", UIStrings.Logging_SecondaryInterval, UIStrings.Common_Seconds);
                sheet.Cells[row++, 2] = uInterval;
            }
            else
            {
                sheet.Cells[row, 1] = String.Format("{0} ({1})", UIStrings.Logging_SecondaryInterval, UIStrings.Common_Seconds);
                sheet.Cells[row++, 2] = UIStrings.Common_Disabled;
            }
            // As in the text header, four condition slots follow. ProcessCheckXlsx advances row
            // through its ref parameter only when it writes a line.
            Byte byteCheckCount = logParser.GetNumberOfChecks();
            sheet.Cells[row, 1] = String.Format("{0} {1}", UIStrings.Logging_SecondaryInterval, UIStrings.LogFileExport_Condition);
            sheet.Cells[row++, 2] = byteCheckCount;
            for (byte i = 0; i < (byte)MAX_NUMBER_OF_CONDITIONS; i++)
            {
                if (i < byteCheckCount)
                {
                    ProcessCheckXlsx(sheet, logParser, i, ref row);
                }
                else
                {
                    sheet.Cells[row, 1] = String.Format("{0} {1} {2}", UIStrings.Logging_SecondaryInterval, UIStrings.LogFileExport_Condition, i);
                    sheet.Cells[row++, 2] = UIStrings.Common_None;
                }
            }

            // The device status legend uses three columns: the label, the bit's power of two as
            // text, and the description.
            TEnumeration tEnum;
            tEnum = GlobalSettings.Instance.ConfigParser.GetEnum(DeviceStatusesEnumId);
            for (int i = 0; i < tEnum.noOfItems; i++)
            {
                sheet.Cells[row, 1] = String.Format("{0} {1}", UIStrings.Common_Device, UIStrings.StatusPanel_Status);
                sheet.Cells[row, 2] = String.Format("{0}", Math.Pow(2, tEnum.values[i]));
                sheet.Cells[row++, 3] = tEnum.strings[i];
            }
            tEnum = GlobalSettings.Instance.ConfigParser.GetEnum(DiagnosticCodesEnumId);
            for (int i = 0; i < tEnum.noOfItems; i++)
            {
                sheet.Cells[row, 1] = UIStrings.Common_DiagnosticCode;
                sheet.Cells[row, 2] = tEnum.values[i];
                sheet.Cells[row++, 3] = tEnum.strings[i];
            }

            // Returns the row after one blank row, where further content could start.
            row++;

            return row;
        }


        /// <summary>
        /// Dumps 1 single check of the logging condition to csv TextWriter stream
        /// </summary>
        private static void ProcessCheck(TextWriter tw, LogFileParser logParser, Byte checkNum)
        {
            UInt16 param_id = 0;
            Single lowerLimit = 0;	// open interval: (lowerLimit, upperLimit)
            Single upperLimit = 0;
            UInt16 test = 0;

            // When GetCheckInfo returns false, nothing is written for this slot.
            if (logParser.GetCheckInfo(checkNum, ref param_id, ref lowerLimit, ref upperLimit, ref test) == true)
            {
                // show condition info
                TriggerTypeEnum t = (TriggerTypeEnum)test;
                // A new ParameterViewModel for the check's parameter id supplies the name and
                // units for the description.
                ParameterViewModel pv = new ParameterViewModel(param_id);
                String s;
                // Single comparisons use lowerLimit only, while Between and Outside use both
                // limits. Any other trigger value is printed by its enum text, numeric when
                // undefined, with both limits. Example: GreaterThan on Temp with lowerLimit 5 and
                // units C gives Temp > 5 C.
                switch (t)
                {
                    case TriggerTypeEnum.GreaterThan:
                        s = String.Format("{0} {1} {2}", pv.Name, ">", lowerLimit);
                        break;
                    case TriggerTypeEnum.LessThan:
                        s = String.Format("{0} {1} {2}", pv.Name, "<", lowerLimit);
                        break;
                    case TriggerTypeEnum.GreaterThanOrEqualTo:
                        s = String.Format("{0} {1} {2}", pv.Name, ">=", lowerLimit);
                        break;
                    case TriggerTypeEnum.LessThanOrEqualTo:
                        s = String.Format("{0} {1} {2}", pv.Name, "<=", lowerLimit);
                        break;
                    case TriggerTypeEnum.Between:
                        s = String.Format("{0} {1} {2} - {3}", pv.Name, UIStrings.Logging_Between, lowerLimit, upperLimit);
                        break;
                    case TriggerTypeEnum.Outside:
                        s = String.Format("{0} {1} {2} - {3}", pv.Name, UIStrings.Logging_Outside, lowerLimit, upperLimit);
                        break;
                    default:
                        s = String.Format("{0} {1} {2} - {3}", pv.Name, t, lowerLimit, upperLimit);
                        break;
                }
                s += " " + pv.Units;
                // The slot label carries the zero-based check number.
                tw.WriteLine("{0} {1} {2}\t{3}",
                            UIStrings.Logging_SecondaryInterval, UIStrings.LogFileExport_Condition, checkNum, s);
            }
        }

        /// <summary>
        /// Dumps 1 single check of the logging condition to Excel Worksheet
        /// </summary>
        private static void ProcessCheckXlsx(Excel.Worksheet metadataWs, LogFileParser logParser, Byte checkNum, ref int rowNum)
        {
            UInt16 param_id = 0;
            Single lowerLimit = 0;	// open interval: (lowerLimit, upperLimit)
            Single upperLimit = 0;
            UInt16 test = 0;

            // When the check info cannot be read, nothing is written and rowNum is left unchanged,
            // so no empty row appears for that slot.
            if (logParser.GetCheckInfo(checkNum, ref param_id, ref lowerLimit, ref upperLimit, ref test) == true)
            {
                // show condition info
                TriggerTypeEnum t = (TriggerTypeEnum)test;
                ParameterViewModel pv = new ParameterViewModel(param_id);
                String s;
                // Follows the same description rules as ProcessCheck, so both export formats show
                // identical condition text.
                switch (t)
                {
                    case TriggerTypeEnum.GreaterThan:
                        s = String.Format("{0} {1} {2}", pv.Name, ">", lowerLimit);
                        break;
                    case TriggerTypeEnum.LessThan:
                        s = String.Format("{0} {1} {2}", pv.Name, "<", lowerLimit);
                        break;
                    case TriggerTypeEnum.GreaterThanOrEqualTo:
                        s = String.Format("{0} {1} {2}", pv.Name, ">=", lowerLimit);
                        break;
                    case TriggerTypeEnum.LessThanOrEqualTo:
                        s = String.Format("{0} {1} {2}", pv.Name, "<=", lowerLimit);
                        break;
                    case TriggerTypeEnum.Between:
                        s = String.Format("{0} {1} {2} - {3}", pv.Name, UIStrings.Logging_Between, lowerLimit, upperLimit);
                        break;
                    case TriggerTypeEnum.Outside:
                        s = String.Format("{0} {1} {2} - {3}", pv.Name, UIStrings.Logging_Outside, lowerLimit, upperLimit);
                        break;
                    default:
                        s = String.Format("{0} {1} {2} - {3}", pv.Name, t, lowerLimit, upperLimit);
                        break;
                }
                s += " " + pv.Units;

                
                // Label in column 1, description in column 2; rowNum advances once for the caller.
                metadataWs.Cells[rowNum, 1] = String.Format("{0} {1} {2}", UIStrings.Logging_SecondaryInterval, UIStrings.LogFileExport_Condition, checkNum);
                metadataWs.Cells[rowNum++, 2] = s;
            }
        }



        /// <summary>
        /// Finds the device definition by family and model and returns its display name from the
        /// configuration string table. Callers only pass points whose family is not 0xff.
        /// </summary>
        private static string GetComponentName(DataPoint dataPoint)
        {
            TDevice tDevice = UIDevices.GetDevice(dataPoint.CompInfo.DeviceFamily,
                                                  dataPoint.CompInfo.DeviceModel);
            return GlobalSettings.Instance.ConfigParser.GetDeviceString(tDevice.nameStringIndex);
        }

        /// <summary>
        /// Dumps all the data from log file to csv TextWriter stream
        /// </summary>
        private static void ProcessAllLogData(TextWriter tw, LogFileParser logParser, bool excludeMetadata = false, bool isHydrasFormat = false)
        {
            ObservableCollection<List<DataPoint>> dataPointList;
          
            // The export parameter list is copied into a fresh collection in its current order.
            // That order fixes the column order of the header and of every row.
            ObservableCollection<ParameterViewModel> exportParams = new ObservableCollection<ParameterViewModel>();
            
            foreach (var param in GlobalSettings.Instance.ExportParameters)
            {
                exportParams.Add(param);
            }
            
            bool isExport = true;
            // Rows are built in export mode from the export parameters' own data points.
            dataPointList = new ObservableCollection<List<DataPoint>>(DataPointList(exportParams, isExport));

            // With no export parameters, neither the header row nor any data row is written.
            if (exportParams.Count > 0)
            {
                string componentName;
                String headerRow = "";
                // The Hydras header has separate date and time columns to match
                // WriteDataLineLegacy; the other layout has one combined column. The information
                // column holds each row's packet type.
                if (isHydrasFormat)
                {
                     headerRow = String.Format("{0}\t{1}\t{2}", UIStrings.Common_Date, UIStrings.Common_Time, UIStrings.LogFileExport_Information);
                }
                else
                {
                     headerRow = String.Format("{0}\t{1}", UIStrings.LogFileExport_DateAndTime, UIStrings.LogFileExport_Information);
                }
                    
                // The header needs each parameter's component info. It is taken from the first row
                // holding at least exportParams.Count entries, because rows can be shorter when a
                // list had no match at that time. Counting from index 1 skips the timestamp entry.
                List<DataPoint> dummy = dataPointList.ElementAt(0);
                int i = 1;
                while (dummy.Count < exportParams.Count)
                {
                    dummy = dataPointList.ElementAt(i++);
                }
                i = 1;
                
                // Header pass in parameter order. The notes parameter takes one column; every
                // other parameter takes a value column and, with metadata, a status column. i
                // still advances for notes so it stays aligned with the row entries.
                foreach (var p in exportParams)
                {
                    if(p.ID == NotesParameterId)
                    {
                        headerRow += String.Format("\t{0}", UIStrings.GridColumnName_Notes);
                        i++;
                    }
                    else
                    {
                        DataPoint dp = dummy.ElementAt(i++);
                        if (dp != null && dp.CompInfo != null)
                        {
                            // Family 0xff marks a placeholder with no known device. It is labelled
                            // as an external dependency instead of looking up a device name.
                            if (dp.CompInfo.DeviceFamily != 0xff)
                            {
                                componentName = GetComponentName(dp);
                            }
                            else
                            {
                                componentName = UIStrings.LogFileExport_ExternalDependency;
                            }
                            headerRow += String.Format("\t{0} {1} ({2})", p.Name, p.Units, componentName);
                            if (!excludeMetadata)
                            {
                            headerRow += String.Format("\t{0} {1} {2} {3} ({4})", p.Name, p.Units, UIStrings.Common_Device, UIStrings.StatusPanel_Status , componentName);
                            }
                        }
                    }
                }

                // Second pass, adding five columns per distinct component name: serial number,
                // firmware version, manufacture date, device status and diagnostic code. These
                // match the five fields the row writers append per component. Placeholders with
                // family 0xff add none.
                i = 1;
                if (!excludeMetadata)
                {
                    List<String> serialNumberList = new List<String>();
                    foreach (var p in exportParams)
                    {
                        if(p.ID != NotesParameterId)
                        {
                            DataPoint dp = dummy.ElementAt(i++);
                            if (dp != null && dp.CompInfo != null)
                            {
                                if (dp.CompInfo.DeviceFamily != 0xff)
                                {
                                    componentName = GetComponentName(dp);
                                    if(!serialNumberList.Contains(componentName))
                                    {
                                        serialNumberList.Add(componentName);
                                        headerRow += String.Format("\t{0} {1}", componentName, UIStrings.Sensors_SerialNumber);
                                        headerRow += String.Format("\t{0} {1} {2}", componentName, UIStrings.Sensors_Firmware, UIStrings.Settings_Version);
                                        headerRow += String.Format("\t{0} {1}", componentName, UIStrings.Sensors_ManufactureDate);
                                        headerRow += String.Format("\t{0} {1} {2}", componentName, UIStrings.Common_Device, UIStrings.StatusPanel_Status);
                                        headerRow += String.Format("\t{0} {1}", componentName, UIStrings.Common_DiagnosticCode);
                                    }
                                }
                            }
                        }
                        else
                        {
                            i++;
                        }
                    }

                }
                // The header row is flushed before any data row is written.
                tw.WriteLine(headerRow);
                tw.Flush();
                foreach (var dpList in dataPointList)
                {
                    // Hydras output uses the legacy row writer, which writes unquoted fields with
                    // separate date and time.
                    if (isHydrasFormat)
                    {
                        WriteDataLineLegacy(tw, dpList, excludeMetadata); 
                    }
                    else
                    {
                        WriteDataLine(tw, dpList, excludeMetadata);
                    }
                    
                }
            }
        }


        /// <summary>
        /// Dumps all the data from log file to Excel Worksheet
        /// </summary>
        private static void ProcessAllLogDataXlsx(Excel.Worksheet dataWs, Excel.Worksheet metadataWs, LogFileParser logParser, bool excludeMetadata = false)
        {
           
            // metadataWs here is the sheet ExportLogToFileXlsx created as informationws. It gets
            // the per-row status and component columns, while the data sheet gets the values.
            metadataWs.Name = UIStrings.LogFileExport_Information;
            dataWs.Name = UIStrings.ViewOptionsPopup_Data;
            ObservableCollection<List<DataPoint>> dataPointList;

            ObservableCollection<ParameterViewModel> exportParams = new ObservableCollection<ParameterViewModel>();
            
            foreach (var param in GlobalSettings.Instance.ExportParameters)
            {
                exportParams.Add(param);
            }
            
            bool isExport = true;
            dataPointList = new ObservableCollection<List<DataPoint>>(DataPointList(exportParams, isExport));

            // Data columns start at 3, after the time and information columns. Metadata columns
            // start at 1, where the time column goes when metadata is included. Both counters end
            // one past the last header column and are then used as the row array widths.
            int dataColumn = 3;
            int metadataColumn = 1;  // The 1st column is where the headers should be, the 2nd columns are for the data
            if (exportParams.Count > 0)
            {
                // Column 1 gets a date format. Row 1 and column 2 get the text format "@", so
                // header labels and packet type names stay text.
                dataWs.Columns[1].NumberFormat = String.Format("M/dd/yyyy HH:MM:SS");
                dataWs.Rows[1].NumberFormat = "@";
                dataWs.Cells[1, 1].Value = UIStrings.LogFileExport_DateAndTime;
                
                dataWs.Columns[2].NumberFormat = "@";
                dataWs.Cells[1, 2].Value = UIStrings.LogFileExport_Information;

                string componentName;

                // Same sample row search as in the text export, used to get the component info for
                // each column.
                List<DataPoint> dummy = dataPointList.ElementAt(0);
                int i = 1;
                while (dummy.Count < exportParams.Count)
                {
                    dummy = dataPointList.ElementAt(i++);
                }
                i = 1;
                if (!excludeMetadata)
                {
                    // Only append the column headers for the timestamp in notes for metadata sheet only if the client wants metadata
                    metadataWs.Columns[1].NumberFormat = String.Format("M/dd/yyyy HH:MM:SS");
                    metadataWs.Cells[1, metadataColumn++].Value = UIStrings.LogFileExport_DateAndTime;
                   
                }
                // Notes get a single data column and nothing on the metadata sheet. Other
                // parameters get a value column and, with metadata, a status column. Each is
                // labelled by component name, or by the external dependency text for family 0xff.
                foreach (var p in exportParams)
                {
                    if (p.ID != NotesParameterId)
                    {
                        DataPoint dp = dummy.ElementAt(i++);
                        if (dp != null && dp.CompInfo != null)
                        {
                            if (dp.CompInfo.DeviceFamily != 0xff)
                            {
                                componentName = GetComponentName(dp);
                            }
                            else
                            {
                                componentName = UIStrings.LogFileExport_ExternalDependency;
                            }
                            dataWs.Cells[1, dataColumn].Value = string.Format("{0} {1} ({2})", p.Name, p.Units, componentName);
                            dataColumn++;
                            if (!excludeMetadata)
                            {
                                metadataWs.Cells[1, metadataColumn++].Value = string.Format("{0} {1} {2} {3} ({4})", p.Name, p.Units, UIStrings.Common_Device, UIStrings.StatusPanel_Status, componentName);
                            }
                        }
                    }
                    else
                    {
                        dataWs.Cells[1, dataColumn].Value = string.Format("{0}", UIStrings.GridColumnName_Notes);
                        dataColumn++;
                        i++;
                    }
                }
                i = 1;
                // Adds five metadata columns per distinct component. The serial number and
                // firmware version columns are text formatted so Excel keeps them as written
                // instead of converting them to numbers.
                if (!excludeMetadata)
                {
                    List<String> serialNumberList = new List<String>();
                    foreach (var p in exportParams)
                    {
                        if(p.ID != NotesParameterId)
                        {
                            DataPoint dp = dummy.ElementAt(i++);
                            if (dp != null && dp.CompInfo != null)
                            {
                                if (dp.CompInfo.DeviceFamily != 0xff)
                                {
                                    componentName = GetComponentName(dp);
                                    if(!serialNumberList.Contains(componentName))
                                    {
                                        serialNumberList.Add(componentName);
                                        metadataWs.Columns[metadataColumn].NumberFormat = "@";

                                        metadataWs.Cells[1, metadataColumn++].Value = string.Format("{0} {1}", componentName, UIStrings.Sensors_SerialNumber);
                                        metadataWs.Columns[metadataColumn].NumberFormat = "@";
                                        metadataWs.Cells[1, metadataColumn++].Value = string.Format("{0} {1} {2}", componentName, UIStrings.Sensors_Firmware, UIStrings.Settings_Version);
                                        metadataWs.Cells[1, metadataColumn++].Value = string.Format("{0} {1}", componentName, UIStrings.Sensors_ManufactureDate);
                                        metadataWs.Cells[1, metadataColumn++].Value = string.Format("{0} {1} {2}", componentName, UIStrings.Common_Device, UIStrings.StatusPanel_Status);
                                        metadataWs.Cells[1, metadataColumn++].Value = string.Format("{0} {1}", componentName, UIStrings.Common_DiagnosticCode);
                                    }
                                }
                            }
                        }
                        else
                        {
                            i++;
                        }
                    }

                }
                // Data rows start under the header in row 2. Each pivot row takes the same row
                // index on both sheets.
                int rowIndex = 2;
                foreach (var dpList in dataPointList)
                {
                    WriteDataLineXlsx(dataWs, metadataWs, rowIndex++, dpList, dataColumn, metadataColumn, excludeMetadata);
                }
            }
        }
        /// <summary>
        /// Write data portion of csv day packet to TextWriter
        /// </summary>
        private static void WriteDataLine(TextWriter tw, List<DataPoint> ldp, bool excludeMetadata = false)
        {
            // A row needs its timestamp entry and at least one more. It is written only if some
            // entry has non-empty display text, so rows holding only blanks and placeholders are
            // dropped.
            bool recordOkToWrite = false;
            if (ldp != null && ldp.Count > 1)
            {
                String line = String.Empty;

                // H gives the 24-hour value without a leading zero, so nine in the morning reads
                // 9:05:00.
                line += String.Format("{0:yyyy/MM/dd H:mm:ss}", ldp[0].TimeStamp);

                if (ldp[1] != null)
                {
                    // The information field is the packet type of the first data entry only.
                    line += String.Format("\t{0}", ldp[1].PacketType);

                    int i;
                    for (i = 1; i < ldp.Count; i++)
                    {
                        if (ldp[i] != null)
                        {
                            // An entry with text writes either the quoted note text or the quoted
                            // raw Value, not the range-formatted DisplayValue. With metadata it
                            // also writes its status codes.
                            if (!String.IsNullOrEmpty(ldp[i].DisplayValue))
                            {
                                if (ldp[i].IsNote)
                                {
                                    line += String.Format("\t\"{0}\"", ldp[i].DisplayValue);
                                }
                                else
                                {
                                    line += String.Format("\t\"{0}\"", ldp[i].Value);
                                    if (!excludeMetadata)
                                    {
                                        line += String.Format("\t{0}", GetStatusBitCodes(ldp[i].Status));
                                    }
                                }
                                recordOkToWrite = true;
                            }
                            else
                            {
                                // Blank entry: one empty value field, plus an empty status field
                                // for non-notes when metadata is included. This mirrors the
                                // header, where notes have no status column.
                                line += String.Format("\t");
                                
                                if (!excludeMetadata)
                                {
                                    if (!ldp[i].IsNote)
                                    {
                                        line += String.Format("\t");
                                    }
                                   
                                }
                            }
                        }
                        else
                        {
                            // A null entry gets an empty value field and, with metadata, an empty
                            // status field.
                            line += String.Format("\t");
                            if (!excludeMetadata)
                            {
                                line += String.Format("\t");
                            }
                        }
                    }

                    // serial numbers
                    List<String> serialNumberList = new List<String>();
                    // Metadata section. Each NormalData entry with a real component adds its
                    // serial number, firmware version, manufacture date, status codes and
                    // diagnostic code once per key of serial number, family and model. For
                    // example, serial A12, family 3 and model 7 give the key A1237. An empty
                    // serial number is never treated as a repeat.
                    for (i = 1; i < ldp.Count; i++)
                    {
                        if (ldp[i] != null && !excludeMetadata)
                        {
                            if (ldp[i].PacketType == PacketTypeEnum.NormalData)
                            {
                                ComponentInfo tCompInfo = ldp[i].CompInfo;
                                if (tCompInfo.DeviceFamily != 0xff)
                                {
                                    String newSerialNumber = tCompInfo.SerialNumber + tCompInfo.DeviceFamily + tCompInfo.DeviceModel;
                                    if (tCompInfo.SerialNumber == "" || !serialNumberList.Contains(newSerialNumber))
                                    {
                                        line += String.Format("\t\"SN:{0}\"\t\"V{1}.{2}\"\t{3}\t\"{4}\"\t{5}",
                                            tCompInfo.SerialNumber,
                                            tCompInfo.FirmwareMajor, tCompInfo.FirmwareMinor,
                                            tCompInfo.ManufactureDate, GetStatusBitCodes(tCompInfo.DeviceStatus), tCompInfo.DiagCode);

                                        serialNumberList.Add(newSerialNumber);

                                    }
                                }
                            }
                            else
                            {
                                // A non-NormalData entry that is not a note keeps its place with
                                // five empty fields.
                                if (!ldp[i].IsNote)
                                {
                                    line += "\t\t\t\t\t";
                                }

                            }
                        }
                        else
                        {
                            line += "\t\t\t\t\t";
                        }
                    }
                }

                if (recordOkToWrite)
                {
                    // Flushing after each line keeps the file current while the remaining rows are
                    // built.
                    tw.WriteLine(line);
                    tw.Flush();
                }

            }
        }

        /// <summary>
        /// Write data portion of csv day packet to TextWriter
        /// </summary>
        private static void WriteDataLineLegacy(TextWriter tw, List<DataPoint> ldp, bool excludeMetadata = false)
        {
            // Same layout rules as WriteDataLine, except that date and time are separate fields
            // and values, notes and metadata are written without quotes.
            bool recordOkToWrite = false;
            if (ldp != null && ldp.Count > 1)
            {
                String line = String.Empty;

                // Date as day/month/year and time on a two-digit 24-hour clock, in two
                // tab-separated fields matching the Hydras header.
                line += String.Format("{0:dd/MM/yyyy}\t{1:HH:mm:ss}", ldp[0].TimeStamp, ldp[0].TimeStamp);

                if (ldp[1] != null)
                {
                    line += String.Format("\t{0}", ldp[1].PacketType);

                    int i;
                    for (i = 1; i < ldp.Count; i++)
                    {
                        if (ldp[i] != null)
                        {
                            if (!String.IsNullOrEmpty(ldp[i].DisplayValue))
                            {
                                if (ldp[i].IsNote)
                                {
                                    line += String.Format("\t{0}", ldp[i].DisplayValue);
                                }
                                else
                                {
                                    line += String.Format("\t{0}", ldp[i].Value);
                                    if (!excludeMetadata)
                                    {
                                        line += String.Format("\t{0}", GetStatusBitCodes(ldp[i].Status));
                                    }
                                }
                                recordOkToWrite = true;
                            }
                            else
                            {
                                line += String.Format("\t");

                                if (!excludeMetadata)
                                {
                                    if (!ldp[i].IsNote)
                                    {
                                        line += String.Format("\t");
                                    }

                                }
                            }
                        }
                        else
                        {
                            line += String.Format("\t");
                            if (!excludeMetadata)
                            {
                                line += String.Format("\t");
                            }
                        }
                    }

                    // serial numbers
                    List<String> serialNumberList = new List<String>();
                    for (i = 1; i < ldp.Count; i++)
                    {
                        if (ldp[i] != null && !excludeMetadata)
                        {
                            if (ldp[i].PacketType == PacketTypeEnum.NormalData)
                            {
                                ComponentInfo tCompInfo = ldp[i].CompInfo;
                                // Here the 0xff check sits in the same condition, so a placeholder
                                // component adds nothing, as in WriteDataLine.
                                String newSerialNumber = tCompInfo.SerialNumber + tCompInfo.DeviceFamily + tCompInfo.DeviceModel;
                                if (tCompInfo.DeviceFamily != 0xff && (tCompInfo.SerialNumber == "" || !serialNumberList.Contains(newSerialNumber)))
                                {
                                    line += String.Format("\tSN:{0}\tV{1}.{2}\t{3}\t{4}\t{5}",
                                        tCompInfo.SerialNumber,
                                        tCompInfo.FirmwareMajor, tCompInfo.FirmwareMinor,
                                        tCompInfo.ManufactureDate, GetStatusBitCodes(tCompInfo.DeviceStatus), tCompInfo.DiagCode);

                                    serialNumberList.Add(newSerialNumber);

                                }
                            }
                            else
                            {
                                if (!ldp[i].IsNote)
                                {
                                    line += "\t\t\t\t\t";
                                }

                            }
                        }
                        else
                        {
                            line += "\t\t\t\t\t";
                        }
                    }
                }

                if (recordOkToWrite)
                {
                    tw.WriteLine(line);
                    tw.Flush();
                }

            }
        }

        /// <summary>
        /// Write data portion of a day packet to the data and metadata worksheets
        /// </summary>
        private static void WriteDataLineXlsx(Excel.Worksheet dataWs, Excel.Worksheet metadataWs,int rowIndex, List<DataPoint> ldp, int dataWidth, int metadataWidth, bool excludeMetadata = false)
        {
            // Each row is assembled in a one-row object array per sheet and written with a single
            // Value2 assignment, so Excel is called once per sheet instead of once per cell. The
            // widths come from the header counters of ProcessAllLogDataXlsx.
            bool recordOkToWrite = false;
            int currentDataWidth = 0;
            int currentMetadataWidth = 0;
            object[,] allDataCol = new object[1,dataWidth];
            object[,] allMetadataCol = new object[1, metadataWidth];
            // A cell is skipped by advancing the index without assigning it, which leaves a null
            // element and therefore an empty cell.
            if (ldp != null && ldp.Count > 1)
            {
                allDataCol[0, currentDataWidth++] = String.Format("{0:yyyy/MM/dd H:mm:ss}", ldp[0].TimeStamp);
               
                if (ldp[1] != null)
                {
                    allDataCol[0, currentDataWidth++] = String.Format("{0}", ldp[1].PacketType);
                    
                    int i;
                    if (!excludeMetadata)
                    {
                        // The metadata sheet's first column holds the timestamp, matching its date
                        // and time header.
                        allMetadataCol[0, currentMetadataWidth++] = String.Format("{0:yyyy/MM/dd H:mm:ss}", ldp[0].TimeStamp); 
                    }
                    for (i = 1; i < ldp.Count; i++)
                    {
                        if (ldp[i] != null)
                        {
                            if (!String.IsNullOrEmpty(ldp[i].DisplayValue))
                            {
                                if (ldp[i].IsNote)
                                {
                                    allDataCol[0, currentDataWidth++] = ldp[i].DisplayValue;
                                }
                                else
                                {
                                    // We dont add a data column if the value is empty, we want it to be blank.  Not 0.0 as a value
                                    if (ldp[i].Value == null)
                                    {
                                        allDataCol[0, currentDataWidth++] = String.Format("");
                                    }
                                    else
                                    {
                                        allDataCol[0, currentDataWidth++] = ldp[i].Value;
                                    }

                                    if (!excludeMetadata)
                                    {
                                        // One status cell per non-note value, in the same order as
                                        // the status headers.
                                        allMetadataCol[0, currentMetadataWidth++] = GetStatusBitCodes(ldp[i].Status);
                                  

                                    }
                                }
                                recordOkToWrite = true;
                            }
                            else
                            {
                                // Blank entry: the value cell stays empty, and a non-note also
                                // leaves its status cell empty.
                                currentDataWidth++;
                                if (!excludeMetadata)
                                {
                                    if (!ldp[i].IsNote)
                                    {
                                        currentMetadataWidth++;
                                    }

                                }
                            }
                        }
                        else
                        {
                            currentDataWidth++;
                            if (!excludeMetadata)
                            {
                                currentMetadataWidth++;
                            }
                        }
                    }

                    // serial numbers
                    List<String> serialNumberList = new List<String>();
                    // Five metadata cells per component key, as in the text writers. Firmware is
                    // written as major.minor without a prefix.
                    for (i = 1; i < ldp.Count; i++)
                    {
                        if (ldp[i] != null && !excludeMetadata)
                        {
                            if (ldp[i].PacketType == PacketTypeEnum.NormalData)
                            {
                                ComponentInfo tCompInfo = ldp[i].CompInfo;
                                String newSerialNumber = tCompInfo.SerialNumber + tCompInfo.DeviceFamily + tCompInfo.DeviceModel;
                                if (tCompInfo.DeviceFamily != 0xff && (tCompInfo.SerialNumber == "" || !serialNumberList.Contains(newSerialNumber)))
                                {
                                    allMetadataCol[0, currentMetadataWidth++] = String.Format("{0}", tCompInfo.SerialNumber);
                                    allMetadataCol[0, currentMetadataWidth++] = String.Format("{0}.{1}", tCompInfo.FirmwareMajor, tCompInfo.FirmwareMinor);
                                    allMetadataCol[0, currentMetadataWidth++] = String.Format("{0}", tCompInfo.ManufactureDate);
                                    allMetadataCol[0, currentMetadataWidth++] = String.Format("{0}", GetStatusBitCodes(tCompInfo.DeviceStatus));
                                    allMetadataCol[0, currentMetadataWidth++] = String.Format("{0}", tCompInfo.DiagCode);

                                    serialNumberList.Add(newSerialNumber);

                                }
                            }
                            else
                            {
                                if (!ldp[i].IsNote)
                                {
                                    // A non-NormalData entry that is not a note leaves five empty
                                    // metadata cells.
                                    currentMetadataWidth += 5;
                                }

                            }
                        }
                        else
                        {
                            currentDataWidth += 5;
                        }
                    }
                }

                // A row with no display text is not written, so its sheet row stays empty.
                if (recordOkToWrite)
                {
                    // The target range starts at column 1 of rowIndex and is resized to the array
                    // width, so array element k lands in column k+1.
                    Excel.Range r = dataWs.Cells[rowIndex, 1];
                    r = r.Resize[1, allDataCol.GetLength(1)];
                    r.Value2 = allDataCol;

                    
                    r = metadataWs.Cells[rowIndex, 1];
                    r = r.Resize[1, allMetadataCol.GetLength(1)];
                    r.Value2 = allMetadataCol;
                }

            }
        }

        /// <summary>
        /// Convert single byte presenstation of bit field into delimited string combinations
        /// </summary>
        /// <param name="status"></param>
        private static String GetStatusBitCodes(byte status)
        {
            // Lists the set bits of status as their power-of-two values, from the highest bit
            // down, joined by semicolons. For example, 0x05 gives 4;1 and 0x80 gives 128. Zero
            // yields 0, because power2Value still holds its initial value in that case.
            String codes = String.Empty;

            byte power2Value = 0;
            if (status != 0)
            {
                for (int i = 7; i >= 0; i--)
                {
                    power2Value = (byte)Math.Pow(2, i);
                    if ((status & power2Value) != 0)
                    {

                        if (codes.Length == 0)
                        {
                            codes += (power2Value);
                        }
                        else
                        {
                            codes += (";" + power2Value);
                        }
                    }
                }
            }
            else
            {
                codes += (power2Value);
            }
            return codes;
        }
        /// <summary>
        /// Creates a list of ParameterViewModel from a table of parameters and their associated data
        /// </summary>
        private static ObservableCollection<ParameterViewModel> CreateParametersFromTable(Hashtable paramsAndData)
        {
            // Each key must be a boxed UInt16 and each value a List<TDataPoint>, or the casts
            // throw. Both branches build a ParameterViewModel the same way, and key 0 is the notes
            // parameter. The result follows the Hashtable's enumeration order, not key order.
            ObservableCollection<ParameterViewModel> parameters = new ObservableCollection<ParameterViewModel>();
            foreach (UInt16 paramId in paramsAndData.Keys)
            {
                if (paramId > 0)
                {
                    ParameterViewModel param = new ParameterViewModel(paramId);
                    param.CreateAllDataPoints((List<TDataPoint>)paramsAndData[paramId]);
                    parameters.Add(param);
                }
                else // Notes
                {

                    ParameterViewModel param = new ParameterViewModel(paramId);
                    param.CreateAllDataPoints((List<TDataPoint>)paramsAndData[paramId]);
                    parameters.Add(param);

                }
            }

            return parameters;
        }
    }
}
