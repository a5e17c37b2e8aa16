/*
 * Unit for calibration dates: Hours is 0 and Days is 1.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Sonde
{
    public enum CalibrationDateTypeEnum
    {
        Hours,
        Days
    }
}
