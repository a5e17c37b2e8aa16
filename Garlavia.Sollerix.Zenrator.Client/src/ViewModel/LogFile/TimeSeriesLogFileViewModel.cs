/*
 * Time-series display of a log file: the base is built in non-depth-profile mode, the table
 * parameters and sorted graph parameters are loaded, and then Initialize runs.
 */
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.Model;
using Garlavia.Sollerix.Zenrator.Client.DataAccess;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.HLFFParser;
using System.Windows;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    public class TimeSeriesLogFileViewModel : LogFileDisplayViewModel
    {
        public TimeSeriesLogFileViewModel(string logFile) : base(logFile, false)
        {
            // Both lists are assigned before Initialize, so Initialize can use them.
            ParameterTableList = GetTableParameters();
            ParameterGraphList = CustomSort(GetGraphParameters());
            Initialize();
        }
    }
} 
