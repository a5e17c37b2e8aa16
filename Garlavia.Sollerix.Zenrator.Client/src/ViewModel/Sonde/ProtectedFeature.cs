/*
 * Pairs a feature identifier with a display label taken from the UI strings and a protection flag,
 * and lets lists of these entries sort by that label. Outside code can only create entries through
 * the static factory, which converts the integer id to the enum and picks the label. CompareTo
 * then orders entries by label alone.
 */
using System;

namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public class ProtectedFeature : IComparable<ProtectedFeature>
    {
        /// <summary>
        /// The integer is cast to the enum without checking that it is defined, so an unknown id
        /// keeps its raw value in ID.
        /// </summary>
        public static ProtectedFeature CreateProtectedFeature(int id, bool isProtected)
        {
            string Name = "";
            switch ((ProtectedFeatureEnum)id)
            {
                case ProtectedFeatureEnum.LogFileEdit:
                    Name = ConfigFile.UIStrings.Settings_LogFileEdit;
                    break;
                case ProtectedFeatureEnum.CalibrationIntervals:
                    Name = ConfigFile.UIStrings.Settings_CalibrationIntervals;
                    break;
                case ProtectedFeatureEnum.StabilityCheck:
                    Name = ConfigFile.UIStrings.Settings_StabilityCheck;
                    break;
                case ProtectedFeatureEnum.CalibrationType:
                    Name = ConfigFile.UIStrings.Settings_CalibrationType;
                    break;
                case ProtectedFeatureEnum.FirmwareUpdate:
                    Name = ConfigFile.UIStrings.Settings_FirmwareUpdate;
                    break;
                case ProtectedFeatureEnum.MaintenanceIntervals:
                    Name = ConfigFile.UIStrings.Settings_MaintenanceIntervals;
                    break;
                case ProtectedFeatureEnum.SensorCalibration:
                    Name = ConfigFile.UIStrings.Settings_SensorCalibration;
                    break;
                case ProtectedFeatureEnum.DeleteLogFiles:
                    Name = ConfigFile.UIStrings.Settings_DeleteLogFiles;
                    break;
                case ProtectedFeatureEnum.SensorSettings:
                    Name = ConfigFile.UIStrings.Settings_SensorSettings;
                    break;
                // Any id not matched above, for example 99, gets the log-file-edit label, so two
                // entries can show the same name.
                default:
                    Name = ConfigFile.UIStrings.Settings_LogFileEdit;
                    break;
            }
            return new ProtectedFeature() { ID = (ProtectedFeatureEnum)id, Name = Name, IsProtected = isProtected };
        }

        /// <summary>
        /// Being protected keeps outside callers from bypassing the factory.
        /// </summary>
        protected ProtectedFeature() { }

        public ProtectedFeatureEnum ID { get; set; }
        public String Name { get; set; }
        public Boolean IsProtected { get; set; }

        public int CompareTo(ProtectedFeature protectedFeature)
        {
            // Culture-sensitive comparison, in which a null Name sorts before any non-null name.
            return String.Compare(this.Name, protectedFeature.Name);
        }
    }
}
