/*
 * Nine features that can be protected, from LogFileEdit to SensorSettings, numbered 0 to 8.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public enum ProtectedFeatureEnum
    {
        LogFileEdit,
        CalibrationIntervals,
        StabilityCheck,
        CalibrationType,
        FirmwareUpdate,
        MaintenanceIntervals,
        SensorCalibration,
        DeleteLogFiles,
        SensorSettings
    }
}
