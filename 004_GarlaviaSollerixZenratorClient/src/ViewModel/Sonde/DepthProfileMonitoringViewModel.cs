using System;
using System.Collections.Generic;
using System.Windows;
using Garlavia.Sollerix.Zenrator.Client.ConfigFile;
using Garlavia.Sollerix.Zenrator.Client.Settings;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.Common;
using Garlavia.Sollerix.Zenrator.Client.ViewModel.LogFile;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    /// <summary>
    /// Live readings of a depth profile (DepthProfileMonitoringView). In automatic mode a row is
    /// captured each time the depth reading has moved one depth increment from the last capture.
    /// </summary>
    public class DepthProfileMonitoringViewModel : MonitoringViewModel
    {
        private float? _lastCapturedDepth;

        public DepthProfileMonitoringViewModel(DepthProfileSettingsViewModel settings)
            : base(GlobalSettings.Instance.MonitoringLogger, settings)
        {
            DisplayName = UIStrings.Monitoring_DepthProfile;
            DepthProfileSettings = settings;
            IsAutoScaleDepth = settings.IsAutoDepth;
            ManualDepth = settings.ManualDepth ?? 0;
            DisplayView = LogFileDisplayViewModel.DisplayViewEnum.SplitView;

            GridColWidth = new GridLength(1, GridUnitType.Star);
            GraphColWidth = new GridLength(1, GridUnitType.Star);
            PrevGridColWidth = GridColWidth;
            PrevGraphColWidth = GraphColWidth;
            GridMinColWidth = 40;
            GraphMinColWidth = 180;

            DataCleared += (s, e) => _lastCapturedDepth = null;
            ResetDepthSensor();
        }

        public DepthProfileSettingsViewModel DepthProfileSettings { get; private set; }

        /// <summary>
        /// The depth parameter in the profile's units (null when the sonde has no depth sensor).
        /// </summary>
        public ParameterViewModel DepthSensorParameter { get; private set; }

        /// <summary>
        /// Position of the depth parameter among the captured columns (-1 when there is none).
        /// </summary>
        public int DepthSensorCapturedIdx { get; private set; }

        public GridLength GridColWidth { get; set; }

        public GridLength GraphColWidth { get; set; }

        public GridLength PrevGridColWidth { get; set; }

        public GridLength PrevGraphColWidth { get; set; }

        public double GridMinColWidth { get; set; }

        public double GraphMinColWidth { get; set; }

        /// <summary>
        /// Looks the depth parameter up again among the captured columns.
        /// </summary>
        public void ResetDepthSensor()
        {
            long depthId = DepthProfileSettings.Units == DepthProfileSettingsViewModel.EDepthUnits.Feet ? Code.Utility.DEPTH_F : Code.Utility.DEPTH_M;
            List<ParameterViewModel> columns = DataCaptureVM.CapturedColumns();
            DepthSensorCapturedIdx = -1;
            DepthSensorParameter = null;
            for (int i = 0; i < columns.Count; i++)
            {
                if (columns[i].ID == depthId || (DepthSensorParameter == null && Code.Utility.IsParamDepth(columns[i].ID)))
                {
                    DepthSensorCapturedIdx = i;
                    DepthSensorParameter = columns[i];
                }
            }
        }

        /// <summary>
        /// Automatic capture: each displayed reading whose depth lies at least one increment past
        /// the last captured depth (in the profile's direction) is captured.
        /// </summary>
        protected override void HandleDataChange()
        {
            if (!DepthProfileSettings.IsAutomatic || DepthSensorParameter == null || DepthSensorParameter.LatestDataPoint == null
                || !DepthSensorParameter.LatestDataPoint.Value.HasValue)
            {
                return;
            }
            float depth = DepthSensorParameter.LatestDataPoint.Value.Value;
            float moved = _lastCapturedDepth.HasValue ? depth - _lastCapturedDepth.Value : float.MaxValue;
            if (!DepthProfileSettings.IsTopToBottom && _lastCapturedDepth.HasValue)
            {
                moved = -moved;
            }
            if (moved >= DepthProfileSettings.DepthIncrement)
            {
                int before = DataCaptureVM.CapturedDataArray.Count;
                DataCaptureVM.CaptureData(false);
                if (DataCaptureVM.CapturedDataArray.Count > before)
                {
                    _lastCapturedDepth = depth;
                }
            }
        }
    }
}
