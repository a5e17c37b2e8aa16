/*
 * Depth-profile log view model that builds its table and graph parameter lists when constructed,
 * then finds the depth sensor among AllParameters on demand. DepthSensorExists scans once and
 * records the sensor's position and ID, and MaxDepth reads its data points through that recorded
 * position.
 */
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Service;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.View.LogFile;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using System;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile
{
    public class DepthProfileLogFileViewModel : LogFileDisplayViewModel
    {
        private bool? _depthSensorExists = null;

        /// <summary>
        /// Both parameter lists are assigned before Initialize runs, and the graph list goes
        /// through CustomSort first.
        /// </summary>
        public DepthProfileLogFileViewModel(string logFile)
            : base(logFile, true)
        {
            ParameterTableList = GetTableParameters();
            ParameterGraphList = CustomSort(GetGraphParameters());
            Initialize();
        }

        /// <summary>
        /// The first read scans AllParameters and caches the result, so later reads return it
        /// without rescanning, even if AllParameters changes. The first match wins, and
        /// DepthSensorIdx and DepthSensorParameterID are only set when a match is found.
        /// </summary>
        public bool DepthSensorExists
        {
            get
            {
                if (!_depthSensorExists.HasValue)
                {
                    // Setting false before the scan means a log with no matching category still
                    // caches a result.
                    _depthSensorExists = false;
                    int i = 0;

                    foreach (ParameterViewModel Sensor in AllParameters)
                    {
                        if (Sensor.Category == 13) //sensor category = 13 for depth profiler ( HL-604 )
                        {
                            _depthSensorExists = true;
                            DepthSensorIdx = i;
                            DepthSensorParameterID = Sensor.ID;
                            break;
                        }
                        i++;
                    }
                }
                return _depthSensorExists.Value;
            }
        }

        /// <summary>
        /// Position in AllParameters. It is only meaningful after DepthSensorExists has returned
        /// true.
        /// </summary>
        public int DepthSensorIdx { get; set; }
        public UInt16 DepthSensorParameterID { get; set; }

        /// <summary>
        /// Only the first and last data points are compared, not every point. For example, values
        /// 2.0, 9.5 and 7.0 give 7.0. The result is 0 when there is no sensor or the sensor has no
        /// points.
        /// </summary>
        public float MaxDepth
        {
            get
            {
                if (DepthSensorExists)
                {
                    float maxDepth = 0;

                    if (AllParameters[DepthSensorIdx].AllDataPoints != null && AllParameters[DepthSensorIdx].AllDataPoints.Count > 0)
                    {
                        int count = AllParameters[DepthSensorIdx].AllDataPoints.Count;
                        maxDepth = (float)AllParameters[DepthSensorIdx].AllDataPoints[0].Value;

                        if (AllParameters[DepthSensorIdx].AllDataPoints[count - 1].Value > maxDepth)
                        {
                            maxDepth = (float)AllParameters[DepthSensorIdx].AllDataPoints[count - 1].Value;
                        }
                    }

                    return maxDepth;
                }
                else
                {
                    return 0;
                }
            }
        }

    }
}
