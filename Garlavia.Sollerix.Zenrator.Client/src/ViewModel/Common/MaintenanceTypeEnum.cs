/*
 * Interval units for maintenance: Days, Months or Years, numbered 0 to 2.
 */
namespace Garlavia.Sollerix.Zenrator.Client.ViewModel.Common
{
    public enum MaintenanceTypeEnum
    {
        Days,
        Months,
        Years
    } ;
}
